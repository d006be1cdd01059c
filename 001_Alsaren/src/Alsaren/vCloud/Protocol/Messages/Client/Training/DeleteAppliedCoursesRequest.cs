using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 删除课堂消息。
    /// </summary>
    internal class DeleteAppliedCoursesRequest : DictionaryMessage
    {
        /// <summary>
        /// 编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// DeleteAppliedCoursesRequest 构造方法。
        /// </summary>
        /// <param name="courseId">编号。</param>
        public DeleteAppliedCoursesRequest(string courseId)
            :base(TrainingTags.DeleteAppliedCoursesRequest)
        {
            // The only field is the course id, written under the CourseId tag.
            CourseId = courseId;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
        }

        /// <summary>
        /// Reached through Convert after the tag check; the CourseId element must be present.
        /// </summary>
        private DeleteAppliedCoursesRequest(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="DeleteAppliedCoursesRequest"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="DeleteAppliedCoursesRequest"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.DeleteAppliedCoursesRequest"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static DeleteAppliedCoursesRequest Convert(Message message)
        {
            // Only the tag is compared; the field is read in the constructor.
            return (message == null || message.Tag != TrainingTags.DeleteAppliedCoursesRequest ? null : new DeleteAppliedCoursesRequest(message));
        }

    }
}
