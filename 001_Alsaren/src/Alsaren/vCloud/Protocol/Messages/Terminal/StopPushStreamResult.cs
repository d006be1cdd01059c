/*
 * Stop-streaming result carrying only a terminal id, written to and read from a
 * StopPushStreamResult message.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Terminal
{
    public class StopPushStreamResult : DictionaryMessage
    {
        public string TerminalId { get; }

        public StopPushStreamResult(string terminalId)
            : base(TerminalVideoTags.StopPushStreamResult)
        {
            TerminalId = terminalId;
            AddMessage(TerminalVideoTags.TerminalId, new StringElement(TerminalId));
        }

        private StopPushStreamResult(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(TerminalVideoTags.TerminalId).Value;
        }

        /// <summary>
        /// Returns null when the tag differs, so callers can try several Convert methods in turn on
        /// one incoming message.
        /// </summary>
        public static StopPushStreamResult Convert(Message message)
        {
            if (message.Tag != TerminalVideoTags.StopPushStreamResult)
            {
                return null;
            }

            return new StopPushStreamResult(message);
        }
    }
}
