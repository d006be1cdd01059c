/*
 * Looks up a terminal by name. The name is sent under the TerminalName tag and read back by the
 * private constructor, which only Convert reaches after confirming the FindTerminalByNameRequest
 * tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class FindTerminalByNameRequest : DictionaryMessage
    {
        public string TerminalName { get; }

        public FindTerminalByNameRequest(string terminalName)
            : base(AssignTerminalTags.FindTerminalByNameRequest)
        {
            this.TerminalName = terminalName;
            this.AddMessage(AssignTerminalTags.TerminalName, new StringElement(terminalName));
        }

        private FindTerminalByNameRequest(Message message)
            : base(message)
        {
            this.TerminalName = this.GetElement<StringElement>(AssignTerminalTags.TerminalName).Value;
        }

        public static FindTerminalByNameRequest Convert(Message message)
        {
            // Returns null instead of throwing for other tags, so the caller must check the
            // result.
            return message.Tag != AssignTerminalTags.FindTerminalByNameRequest ? null : new FindTerminalByNameRequest(message);
        }
    }
}
