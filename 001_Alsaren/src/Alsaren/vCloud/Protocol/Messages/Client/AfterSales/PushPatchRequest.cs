/*
 * Pairs one patch id with a list of terminal ids under the PushPatchRequest tag. The patch id is a
 * string element, and each terminal id becomes a TerminalId entry in one ListElement stored under
 * TerminalIds.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class PushPatchRequest : DictionaryMessage
    {
        public string PatchId { get; }
        public IReadOnlyList<string> TerminalIds { get; }

        public PushPatchRequest(string patchId, string[] terminalIds)
            : base(AfterSalesTags.PushPatchRequest)
        {
            PatchId = patchId;
            AddMessage(AfterSalesTags.PatchId, new StringElement(patchId));
            // The property gets its own list copy, so later changes to the caller's array do not
            // alter TerminalIds. A null array throws ArgumentNullException here, after the PatchId
            // element has been added.
            TerminalIds = new List<string>(terminalIds);

            var terminalListElement = new ListElement();
            foreach (var id in terminalIds)
            {
                terminalListElement.AddMessage(AfterSalesTags.TerminalId, new StringElement(id));
            }
            AddMessage(AfterSalesTags.TerminalIds, terminalListElement);
        }

        public PushPatchRequest(Message message)
            : base(message)
        {
            PatchId = GetElement<StringElement>(AfterSalesTags.PatchId).Value;
            // Each list entry's Element is cast to StringElement, so an entry holding another
            // element type throws InvalidCastException.
            TerminalIds = new List<string>(GetElement<ListElement>(AfterSalesTags.TerminalIds).Value
                .Select(x => ((StringElement) x.Element).Value).ToArray());
        }

        public static PushPatchRequest Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.PushPatchRequest)
            {
                return null;
            }


            return new PushPatchRequest(message);
        }
    }
}
