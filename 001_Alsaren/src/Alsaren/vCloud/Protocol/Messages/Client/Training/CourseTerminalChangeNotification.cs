using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂主播设备通道变更通知消息。
    /// </summary>
    internal class CourseTerminalChangeNotification : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 副播通道。
        /// </summary>
        public ChannelMessage DeputyChannel { get; }

        /// <summary>
        /// 直播课堂直播模式。
        /// </summary>
        public ChannelDescription CourseLiveMode { get; }

        /// <summary>
        /// CourseTerminalChangeNotification构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="deputyChannel">副播通道。</param>
        /// <param name="courseLiveMode">直播课堂直播模式。</param>
        public CourseTerminalChangeNotification(string courseId, ChannelMessage deputyChannel, ChannelDescription courseLiveMode)
            : base(TrainingTags.CourseTerminalChangeNotification)
        {
            // The structure matches CourseStartedNotification: an id, one nested channel and a
            // live mode.
            CourseId = courseId;
            DeputyChannel = deputyChannel;
            CourseLiveMode = courseLiveMode;
            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // The channel is nested under its own tag, and the decoder retrieves it with
            // TrainingTags.ChannelMessage.
            AddMessage(DeputyChannel);
            // The live mode is stored at the top level under the ChannelDescription tag,
            // separately from the nested channel's own description.
            AddMessage(TrainingTags.ChannelDescription, new IntegerElement((int)CourseLiveMode));
        }

        private CourseTerminalChangeNotification(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;
            // This is null if the nested message carries a different tag.
            DeputyChannel = ChannelMessage.Convert(GetMessage(TrainingTags.ChannelMessage));
            // The cast has no range check.
            CourseLiveMode = (ChannelDescription)GetElement<IntegerElement>(TrainingTags.ChannelDescription).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseTerminalChangeNotification"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="CourseTerminalChangeNotification"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.CourseTerminalChangeNotification"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static CourseTerminalChangeNotification Convert(Message message)
        {
            // The message is decoded only when the tag matches.
            return (message == null || message.Tag != TrainingTags.CourseTerminalChangeNotification ? null : new CourseTerminalChangeNotification(message));
        }
    }

}
