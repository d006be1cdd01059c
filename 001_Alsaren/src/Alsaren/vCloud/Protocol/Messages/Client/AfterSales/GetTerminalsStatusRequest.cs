/*
 * Sends terminal ids as a list element under the TerminalIds tag, each id a string child tagged
 * TerminalId. Receiving maps each child back to its string in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class GetTerminalsStatusRequest : DictionaryMessage
    {
        public IReadOnlyList<string> TerminalIds { get; }

        public GetTerminalsStatusRequest(string[] terminalIds)
            : base(AfterSalesTags.GetTerminalsStatusRequest)
        {
            // The List constructor copies the array, so later changes to the caller's array leave
            // TerminalIds alone; a null array throws here.
            this.TerminalIds = (IReadOnlyList<string>)new List<string>((IEnumerable<string>)terminalIds);
            ListElement element = new ListElement();
            foreach (string terminalId in terminalIds)
                element.AddMessage(AfterSalesTags.TerminalId, (IElement)new StringElement(terminalId));
            this.AddMessage(AfterSalesTags.TerminalIds, (IElement)element);
        }

        private GetTerminalsStatusRequest(Message message)
            : base(message)
        {
            // Each child's element is cast straight to StringElement, so a child of any other
            // element type throws InvalidCastException. An empty list yields an empty TerminalIds.
            this.TerminalIds = (IReadOnlyList<string>)new List<string>((IEnumerable<string>)Enumerable.ToArray<string>(Enumerable.Select<Message, string>((IEnumerable<Message>)this.GetElement<ListElement>(AfterSalesTags.TerminalIds).Value, new System.Func<Message, string>((Message x) => ((StringElement)x.Element).Value))));
        }

        public static GetTerminalsStatusRequest Convert(Message message)
        {
            return message.Tag != AfterSalesTags.GetTerminalsStatusRequest ? null : new GetTerminalsStatusRequest(message);
        }
    }
}
