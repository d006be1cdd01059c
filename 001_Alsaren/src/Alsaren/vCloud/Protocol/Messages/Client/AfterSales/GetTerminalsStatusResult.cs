/*
 * Returns the status of several terminals. The sending constructor copies the array into
 * TerminalsStatus and appends each status message as a child of a new list element stored under
 * the TerminalsStatus tag. Receiving runs each child through TerminalStatusMessage.Convert, in
 * list order.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class GetTerminalsStatusResult : DictionaryMessage
    {
        public IReadOnlyList<TerminalStatusMessage> TerminalsStatus { get; }

        public GetTerminalsStatusResult(TerminalStatusMessage[] terminalsStatus)
            : base(AfterSalesTags.GetTerminalsStatusResult)
        {
            // This is a copy of the array, so later edits to the caller's array do not change this
            // list; the status messages themselves are shared.
            this.TerminalsStatus = (IReadOnlyList<TerminalStatusMessage>)new List<TerminalStatusMessage>((IEnumerable<TerminalStatusMessage>)terminalsStatus);
            ListElement element = new ListElement();
            foreach (TerminalStatusMessage terminalsStatu in terminalsStatus)
                element.AddMessage((Message)terminalsStatu);
            this.AddMessage(AfterSalesTags.TerminalsStatus, (IElement)element);
        }

        private GetTerminalsStatusResult(Message message)
            : base(message)
        {
            // An empty list element produces an empty TerminalsStatus.
            this.TerminalsStatus = (IReadOnlyList<TerminalStatusMessage>)new List<TerminalStatusMessage>((IEnumerable<TerminalStatusMessage>)Enumerable.ToArray<TerminalStatusMessage>(Enumerable.Select<Message, TerminalStatusMessage>((IEnumerable<Message>)this.GetElement<ListElement>(AfterSalesTags.TerminalsStatus).Value, new System.Func<Message, TerminalStatusMessage>(TerminalStatusMessage.Convert))));
        }

        public static GetTerminalsStatusResult Convert(Message message)
        {
            return message.Tag != AfterSalesTags.GetTerminalsStatusResult ? null : new GetTerminalsStatusResult(message);
        }
    }
}
