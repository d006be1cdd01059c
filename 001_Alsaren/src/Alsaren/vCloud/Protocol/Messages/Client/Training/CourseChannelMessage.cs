/*
 * Carries a course id with a main and a deputy channel, as a base whose protected constructors
 * take a message tag from derived types or rebuild from a received message. Parsing ignores list
 * position and picks each channel by its Description.
 */
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Training
{
    /// <summary>
    /// 直播课堂通道信息。
    /// </summary>
    internal class CourseChannelMessage : DictionaryMessage
    {
        /// <summary>
        /// 直播课堂编号。
        /// </summary>
        public string CourseId { get; }

        /// <summary>
        /// 命中通道信息。
        /// </summary>
        public ChannelMessage MainChannel { get; }

        /// <summary>
        /// 备份通道信息。
        /// </summary>
        public ChannelMessage DeputyChannel { get; }

        /// <summary>
        /// CourseChannelMessage构造方法。
        /// </summary>
        /// <param name="courseId">直播课堂编号。</param>
        /// <param name="mainChannel">命中通道信息。</param>
        /// <param name="deputyChannel">备份通道信息。</param>
        /// <param name="tag">消息标签。</param>
        protected CourseChannelMessage(string courseId, ChannelMessage mainChannel, ChannelMessage deputyChannel, MessageTag tag)
            : base(tag)
        {
            CourseId = courseId;
            MainChannel = mainChannel;
            DeputyChannel = deputyChannel;

            AddMessage(TrainingTags.CourseId, new StringElement(CourseId));
            // Both channels go into one list element in main-then-deputy order; the reader does
            // not rely on this order.
            var element = new ListElement();
            element.AddMessage(MainChannel);
            element.AddMessage(DeputyChannel);
            AddMessage(TrainingTags.Channels, element);
        }

        /// <summary>
        /// 将指定的 <paramref name="message"/> 转换为 <see cref="CourseChannelMessage"/> 实例。
        /// </summary>
        /// <param name="message">要转换的消息对象。</param>
        protected CourseChannelMessage(Message message)
            : base(message)
        {
            CourseId = GetElement<StringElement>(TrainingTags.CourseId).Value;

            // Each list entry must convert to a ChannelMessage, since item.Description is read
            // with no null check.
            foreach(var item in GetElement<ListElement>(TrainingTags.Channels).Value.Select(ChannelMessage.Convert).ToList())
            {
                // Channels are matched by Description, so a channel marked TerminalChannel lands
                // in DeputyChannel even if it was written first. One matching neither value leaves
                // its property null, and a later duplicate overwrites an earlier one.
                if (item.Description == ChannelDescription.DeskChannel)
                {
                    MainChannel = item;
                }
                if (item.Description == ChannelDescription.TerminalChannel)
                {
                    DeputyChannel = item;
                }
            }
        }
    }
}
