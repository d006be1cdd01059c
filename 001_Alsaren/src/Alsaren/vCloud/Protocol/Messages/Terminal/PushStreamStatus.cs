/*
 * Reports the push outcome for one channel: a StartPushStreamStatus and the ChannelDescription it
 * refers to, both sent as integers in a PushStreamStatus message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class PushStreamStatus : DictionaryMessage
    {
        public StartPushStreamStatus Status { get; }

        public ChannelDescription Description { get; }

        public PushStreamStatus(StartPushStreamStatus status, ChannelDescription description)
            : base(TerminalVideoTags.PushStreamStatus)
        {
            Status = status;
            Description = description;
            AddMessage(TerminalVideoTags.StartPushStreamStatus, new IntegerElement((int)Status));
            AddMessage(TerminalVideoTags.ChannelDescription, new IntegerElement((int)Description));
        }

        /// <summary>
        /// This decoding constructor is public and has no tag check; Convert adds the check, and
        /// StartPushStreamResult.Statuses goes through Convert.
        /// </summary>
        public PushStreamStatus(Message message) : base(message)
        {
            Status = (StartPushStreamStatus)GetElement<IntegerElement>(TerminalVideoTags.StartPushStreamStatus).Value;
            Description = (ChannelDescription)GetElement<IntegerElement>(TerminalVideoTags.ChannelDescription).Value;
        }

        /// <summary>
        /// Returns null for a non-matching tag, which lets StartPushStreamResult filter out foreign
        /// list entries.
        /// </summary>
        public static PushStreamStatus Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.PushStreamStatus)
            {
                return null;
            }
            return new PushStreamStatus(message);
        }
    }
}
