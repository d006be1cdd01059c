using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂状态改变通知消息。
    /// </summary>
    internal class CourseStateChangedNotification : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 直播课堂状态。
        /// </summary>
        public CourseState State { get; }

        /// <summary>
        /// CourseStateChangedNotification构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="state">直播课堂状态。</param>
        public CourseStateChangedNotification(string courseId, CourseState state)
            : base(TrainingTags.CourseStateChangedNotification)
        {
            // The state is carried as its integer value.
            CourseId = courseId;
            State = state;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // The enum's numeric values are part of the wire format, so renumbering CourseState
            // breaks peers.
            AddMessage(TrainingTags.State, new IntegerElement((int)State));
        }

        /// <summary>
        /// Reached through Convert after the tag check; both elements must be present.
        /// </summary>
        private CourseStateChangedNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // The value is cast without a range check.
            State = (CourseState)GetElement<IntegerElement>(TrainingTags.State).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseStateChangedNotification"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseStateChangedNotification"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseStateChangedNotification"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static CourseStateChangedNotification Convert(Message message)
        {
            // Only the tag is compared.
            return (message == null || message.Tag != TrainingTags.CourseStateChangedNotification ? null : new CourseStateChangedNotification(message));
        }
    }

}
