using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂拉流启动通知消息。
    /// </summary>
    internal class CourseStartPullNotification : CourseChannelMessage
    {
        /// <summary>
        /// CourseStartPullNotification构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="mainChannel">命中通道信息。</param>
        /// <param name="deputyChannel">备份通道信息。</param>
        public CourseStartPullNotification(string courseId, ChannelMessage mainChannel, ChannelMessage deputyChannel)
            : base(courseId, mainChannel, deputyChannel, TrainingTags.CourseStartPullNotification)
        {
        }

        /// <summary>
        /// Public, so it can be called without the tag check in Convert; all field decoding happens
        /// in CourseChannelMessage.
        /// </summary>
        public CourseStartPullNotification(Message message)
            : base(message)
        {
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseStartPullNotification"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseStartPullNotification"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseStartPullNotification"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static new CourseStartPullNotification Convert(Message message)
        {
            // The new modifier hides any inherited Convert so that callers get the concrete type.
            // The body only checks for null and the tag.
            return (message == null || message.Tag != TrainingTags.CourseStartPullNotification ? null : new CourseStartPullNotification(message));
        }
    }

}
