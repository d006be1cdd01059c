using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 查询直播通道响应消息。
    /// </summary>
    internal class FindCourseChannelsResult : CourseChannelMessage
    {
        /// <summary>
        /// 直播课堂直播模式。
        /// </summary>
        public ChannelDescription CourseLiveMode { get; }

        /// <summary>
        /// FindCourseChannelsResult构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="mainChannel">命中通道信息。</param>
        /// <param name="deputyChannel">备份通道信息。</param>
        /// <param name="courseLiveMode">直播课堂直播模式。</param>
        public FindCourseChannelsResult(string courseId, ChannelMessage mainChannel, ChannelMessage deputyChannel, ChannelDescription courseLiveMode)
            :base(courseId,mainChannel, deputyChannel, TrainingTags.FindCourseChannelsResult)
        {        
            // The base constructor has already added the id and channel list, so the live mode is
            // appended after them.
            CourseLiveMode = courseLiveMode;
            // This uses the top-level ChannelDescription tag, which is separate from each nested
            // channel's own description.
            AddMessage(TrainingTags.ChannelDescription, new IntegerElement((int)CourseLiveMode));
        }

        /// <summary>
        /// The base constructor decodes the id and places the channels by their Description before
        /// the live mode is read here.
        /// </summary>
        private FindCourseChannelsResult(Message message)
            : base(message)
        {
            // The cast has no range check.
            CourseLiveMode = (ChannelDescription)GetElement<IntegerElement>(TrainingTags.ChannelDescription).Value;
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="FindCourseChannelsResult"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        /// <returns>由 <paramref name="message"/> 转换得到的 <see cref="FindCourseChannelsResult"/> 消息对象。
        /// 如果 <paramref name="message"/> 的 <see cref="Message.Tag"/> 属性
        /// 值不是 <see cref="TrainingTags.FindCourseChannelsResult"/>，或者 <paramref name="message"/> 参数的值为 <code>null</code>，则返回 <code>null</code>。</returns>
        public static FindCourseChannelsResult Convert(Message message)
        {
            // The message is decoded only when the tag matches.
            return (message == null || message.Tag != TrainingTags.FindCourseChannelsResult ? null : new FindCourseChannelsResult(message));
        }
    }

}
