/*
 * Carries a request for the owners of one terminal, with the terminal id written under TerminalId
 * and read back by the private constructor.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindTerminalOwnersRequest : DictionaryMessage
    {
        public string TerminalId { get; }
        public FindTerminalOwnersRequest(string terminalId)
            : base(AdminTags.FindTerminalOwnersRequest)
        {
            TerminalId = terminalId;
            AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
        }
        FindTerminalOwnersRequest(Message message)
            : base(message)
        {
            TerminalId = GetElement<StringElement>(AdminTags.TerminalId).Value;
        }
        public static FindTerminalOwnersRequest Convert(Message message)
        {
            // Returns null when the tag differs, so the private constructor never parses a message
            // of another type.
            if (message.Tag != AdminTags.FindTerminalOwnersRequest) return null;
            return new FindTerminalOwnersRequest(message);
        }
    }
}
