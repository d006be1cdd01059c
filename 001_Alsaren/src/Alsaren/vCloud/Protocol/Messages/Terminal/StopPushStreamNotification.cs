/*
 * Stop-streaming notification carrying a terminal id and a user id, written to and read from a
 * StopPushStreamNotification message by tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class StopPushStreamNotification : DictionaryMessage
    {
        public string TerminalId { get; }

        public string UserId { get; }

        /// <summary>
        /// Both ids are written even when empty, so the decoder always finds the two elements it
        /// reads.
        /// </summary>
        public StopPushStreamNotification(string terminalId, string userId)
            : base(TerminalVideoTags.StopPushStreamNotification)
        {
            TerminalId = terminalId;
            UserId = userId;
            AddMessage(TerminalVideoTags.TerminalId, new StringElement(TerminalId));
            AddMessage(TerminalVideoTags.UserId, new StringElement(UserId));
        }

        /// <summary>
        /// Reads the same two tags that the public constructor writes.
        /// </summary>
        private StopPushStreamNotification(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(TerminalVideoTags.TerminalId).Value;
            UserId = GetElement<StringElement>(TerminalVideoTags.UserId).Value;
        }

        /// <summary>
        /// Any other tag yields null instead of an exception.
        /// </summary>
        public static StopPushStreamNotification Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.StopPushStreamNotification)
            {
                return null;
            }

            return new StopPushStreamNotification(message);
        }
    }
}
