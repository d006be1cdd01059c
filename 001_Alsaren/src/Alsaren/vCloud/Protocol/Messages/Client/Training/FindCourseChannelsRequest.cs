using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 查询直播课堂通道请求消息。
    /// </summary>
    internal class FindCourseChannelsRequest : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 是否为教师账户。
        /// </summary>
        public bool IsTeacher { get; }

        /// <summary>
        /// FindCourseChannelsRequest构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="isTeacher">是否为教师账户。</param>
        public FindCourseChannelsRequest(string courseId, bool isTeacher)
            : base(TrainingTags.FindCourseChannelsRequest)
        {
            // IsTeacher is encoded as a BoolElement and decoded with the same element type.
            CourseId = courseId;
            IsTeacher = isTeacher;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // The reader uses GetElement with BoolElement, so changing the element type here
            // requires changing the decoder too.
            AddMessage(TrainingTags.IsTeacher, new BoolElement(IsTeacher));
        }

        /// <summary>
        /// Reached through Convert after the tag check; both elements must be present.
        /// </summary>
        private FindCourseChannelsRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            IsTeacher = GetElement<BoolElement>(TrainingTags.IsTeacher).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="FindCourseChannelsRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="FindCourseChannelsRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.FindCourseChannelsRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static FindCourseChannelsRequest Convert(Message message)
        {
            // Only the tag is compared.
            return (message == null || message.Tag != TrainingTags.FindCourseChannelsRequest ? null : new FindCourseChannelsRequest(message));
        }
    }

}
