using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 查询直播课堂成员请求消息。
    /// </summary>
    internal class FindCourseMembersRequest : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// FindCourseMembersRequest构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        public FindCourseMembersRequest(string courseId)
            :base(TrainingTags.FindCourseMembersRequest)
        {
            // The only field is the course id.
            CourseId = courseId;
            AddMessage(TrainingTags.CourseId, new StringElement (CourseId ));
        }

        /// <summary>
        /// Reached through Convert after the tag check; the CourseId element must be present.
        /// </summary>
        private FindCourseMembersRequest(Message message)
            :base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="FindCourseMembersRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="FindCourseMembersRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.FindCourseMembersRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static FindCourseMembersRequest Convert(Message message)
        {
            // Only the tag is compared.
            return (message == null || message.Tag != TrainingTags.FindCourseMembersRequest ? null : new FindCourseMembersRequest(message));
        }
    }

}
