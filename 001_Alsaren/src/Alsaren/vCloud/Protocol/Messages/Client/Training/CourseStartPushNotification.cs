using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂推流启动通知消息。
    /// </summary>
    internal class CourseStartPushNotification : CourseChannelMessage
    { 
        /// <summary>
        /// CourseStartPushNotification构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="mainChannel">命中通道信息。</param>
        /// <param name="deputyChannel">备份通道信息。</param>
        public CourseStartPushNotification(string courseId, ChannelMessage mainChannel, ChannelMessage deputyChannel)
            : base(courseId, mainChannel, deputyChannel, TrainingTags.CourseStartPushNotification)
        {
        }

        /// <summary>
        /// All field decoding, including placing channels by their Description, happens in the base
        /// constructor.
        /// </summary>
        private CourseStartPushNotification(Message message)
            : base(message)
        {
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseStartPushNotification"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseStartPushNotification"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseStartPushNotification"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static new CourseStartPushNotification Convert(Message message)
        {
            // The new modifier hides any inherited Convert so that callers get this concrete type.
            // The message is decoded only when the tag matches.
            return (message == null || message.Tag != TrainingTags.CourseStartPushNotification ? null : new CourseStartPushNotification(message));
        }
    }

}
