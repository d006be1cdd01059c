/*
 * Requests a single terminal by id under the FindTerminalRequest tag, with the id stored under
 * TerminalId.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindTerminalRequest : DictionaryMessage
    {
        public string TerminalId { get; }
        public FindTerminalRequest(string terminalId)
           : base(AdminTags.FindTerminalRequest)
        {
            TerminalId = terminalId;
            AddMessage(AdminTags.TerminalId, new StringElement(TerminalId));
        }
        /// <summary>
        /// Public, so it can run without Convert's tag check; a direct caller must ensure the tag
        /// matches.
        /// </summary>
        public FindTerminalRequest(Message message)
           : base(message)
        {
            TerminalId = GetElement<StringElement>(AdminTags.TerminalId).Value;
        }
        public static FindTerminalRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindTerminalRequest) return null;
            return new FindTerminalRequest(message);
        }
    }
}
