/*
 * Carries a list of patch ids under the RemovePatch tag. Each id is a PatchId entry inside one
 * ListElement stored under PatchIds.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class RemovePatchRequest : DictionaryMessage
    {
        public IReadOnlyList<string> PatchIds { get; }
        public RemovePatchRequest(string[] patchIds)
            : base(AfterSalesTags.RemovePatch)
        {
            PatchIds = new List<string>(patchIds);

            // This list element holds the patch ids. An empty array still adds an empty list under
            // PatchIds, and a null array has already thrown ArgumentNullException at the list copy
            // above.
            var terminalListElement = new ListElement();
            foreach (var id in patchIds)
            {
                terminalListElement.AddMessage(AfterSalesTags.PatchId, new StringElement(id));
            }
            AddMessage(AfterSalesTags.PatchIds, terminalListElement);
        }

        private RemovePatchRequest(Message message)
            : base(message)
        {
            // Each entry must hold a StringElement, otherwise the cast throws
            // InvalidCastException.
            PatchIds = new List<string>(GetElement<ListElement>(AfterSalesTags.PatchIds).Value
                .Select(x => ((StringElement) x.Element).Value).ToArray());
        }

        public static RemovePatchRequest Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.RemovePatch)
            {
                return null;
            }


            return new RemovePatchRequest(message);
        }
    }
}
