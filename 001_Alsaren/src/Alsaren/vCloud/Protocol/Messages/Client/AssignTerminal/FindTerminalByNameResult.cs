/*
 * Wraps one TerminalMessage as a nested child message rather than as a list. The sender adds the
 * terminal message itself, which carries the TerminalMessage tag from its own constructor, and the
 * receiver fetches the child by that tag and converts it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal
{
    internal class FindTerminalByNameResult : DictionaryMessage
    {
        public TerminalMessage Termianl { get; }

        public FindTerminalByNameResult(TerminalMessage termianl)
            : base(AssignTerminalTags.FindTerminalByNameResult)
        {
            this.Termianl = termianl;
            this.AddMessage((Message)termianl);
        }

        private FindTerminalByNameResult(Message message)
            : base(message)
        {
            this.Termianl = TerminalMessage.Convert(this.GetMessage(AssignTerminalTags.TerminalMessage));
        }

        public static FindTerminalByNameResult Convert(Message message)
        {
            return message.Tag != AssignTerminalTags.FindTerminalByNameResult ? null : new FindTerminalByNameResult(message);
        }
    }
}
