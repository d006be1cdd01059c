/*
 * Describes one video channel, namely its id, its URL and a ChannelDescription saying which kind
 * of channel it is, packed into a ChannelInformationMessage and read back by tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class ChannelInformationMessage : DictionaryMessage
    {
        public string ChannelId { get; }

        public string Url { get; }

        public ChannelDescription ChannelDescription { get; }

        /// <summary>
        /// ChannelDescription is stored as an integer, and StartPushStreamNotification later uses
        /// it to decide whether a decoded channel is the main one or the deputy one.
        /// </summary>
        public ChannelInformationMessage(string channelId, string url, ChannelDescription channelDescription) : base(TerminalVideoTags.ChannelInformationMessage)
        {
            ChannelId = channelId;
            Url = url;
            ChannelDescription = channelDescription;
            AddMessage(TerminalVideoTags.ChannelId, new StringElement(ChannelId));
            AddMessage(TerminalVideoTags.Url, new StringElement(Url));
            AddMessage(TerminalVideoTags.ChannelDescription, new IntegerElement((int)ChannelDescription));
        }

        private ChannelInformationMessage(Message message) : base(message)
        {
            ChannelId = GetElement<StringElement>(TerminalVideoTags.ChannelId).Value;
            Url = GetElement<StringElement>(TerminalVideoTags.Url).Value;
            ChannelDescription = (ChannelDescription)GetElement<IntegerElement>(TerminalVideoTags.ChannelDescription).Value;
        }

        /// <summary>
        /// Returns null for other tags, so callers that map over lists of messages receive null
        /// entries for them.
        /// </summary>
        public static ChannelInformationMessage Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.ChannelInformationMessage)
            {
                return null;
            }
            return new ChannelInformationMessage(message);
        }
    }
}
