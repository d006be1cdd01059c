using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂启动通知消息。
    /// </summary>
    internal class CourseStartedNotification : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 直播通道。
        /// </summary>
        public ChannelMessage Channel { get; }

        /// <summary>
        /// 直播课堂直播模式。
        /// </summary>
        public ChannelDescription CourseLiveMode { get; }

        /// <summary>
        /// CourseStartedNotification构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="channel">直播通道。</param>
        /// <param name="courseLiveMode">直播课堂直播模式。</param>
        public CourseStartedNotification(string courseId, ChannelMessage channel, ChannelDescription courseLiveMode)
            : base(TrainingTags.CourseStartedNotification)
        {
            // Properties are assigned first so that the encoded elements reflect the constructor
            // arguments.
            CourseId = courseId;
            Channel = channel;
            CourseLiveMode = courseLiveMode;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // The channel is nested under its own tag, and the decoder reads it back with
            // TrainingTags.ChannelMessage.
            AddMessage(Channel);
            // The live mode shares the ChannelDescription tag with the nested channel's field, but
            // it sits at this message's top level, so the two do not collide.
            AddMessage(TrainingTags.ChannelDescription, new IntegerElement((int)CourseLiveMode));
        }

        private CourseStartedNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // This is null if the nested message carries a different tag.
            Channel = ChannelMessage.Convert(GetMessage(TrainingTags.ChannelMessage));
            // The cast has no range check, so an unknown integer becomes an unnamed enum value.
            CourseLiveMode = (ChannelDescription)GetElement<IntegerElement>(TrainingTags.ChannelDescription).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseStartedNotification"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseStartedNotification"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseStartedNotification"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static CourseStartedNotification Convert(Message message)
        {
            // The message is decoded only when the tag matches.
            return (message == null || message.Tag != TrainingTags.CourseStartedNotification ? null : new CourseStartedNotification(message));
        }
    }

}
