/*
 * Holds the terminals returned for a user. Sending builds an empty list element, registers it
 * under the Terminals tag, and fills it through Add, which appends to that same element. Receiving
 * takes the list element back from the message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindTerminalsBySalesUserResult : DictionaryMessage
    {
        private readonly ListElement _terminals;

        /// <summary>
        /// Recomputed on every access: each child message goes through TerminalMessage.Convert into
        /// a new list, so a list taken earlier is not updated by later Add calls.
        /// </summary>
        public IReadOnlyList<TerminalMessage> EntityMessages => (IReadOnlyList<TerminalMessage>)Enumerable.ToList<TerminalMessage>(Enumerable.Select<Message, TerminalMessage>((IEnumerable<Message>)this._terminals.Value, new System.Func<Message, TerminalMessage>(TerminalMessage.Convert)));

        public FindTerminalsBySalesUserResult()
          : base(AfterSalesTags.FindTerminalsResult)
        {
            this._terminals = new ListElement();
            this.AddMessage(AfterSalesTags.Terminals, (IElement)this._terminals);
        }

        private FindTerminalsBySalesUserResult(Message message)
            : base(message)
        {
            this._terminals = this.GetElement<ListElement>(AfterSalesTags.Terminals);
        }

        public void Add(TerminalMessage terminalInfoMessage)
        {
            this._terminals.AddMessage((Message)terminalInfoMessage);
        }

        public static FindTerminalsBySalesUserResult Convert(Message message)
        {
            return message.Tag != AfterSalesTags.FindTerminalsResult ? null : new FindTerminalsBySalesUserResult(message);
        }
    }
}
