/*
 * Holds the list of patches returned for a user. The sending side creates an empty list element,
 * registers it under the Patches tag, and appends to that same element with Add. The receiving
 * side takes the list element back from the message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindPatchesByUserIdResult : DictionaryMessage
    {
        private readonly ListElement _patches;

        /// <summary>
        /// Builds a new list on every read by running each child through PatchMessage.Convert, so
        /// patches added later do not show up in a list already taken.
        /// </summary>
        public IReadOnlyList<PatchMessage> Patches => (IReadOnlyList<PatchMessage>)Enumerable.ToList<PatchMessage>(Enumerable.Select<Message, PatchMessage>((IEnumerable<Message>)this._patches.Value, new System.Func<Message, PatchMessage>(PatchMessage.Convert)));

        public FindPatchesByUserIdResult()
            : base(AfterSalesTags.FindPatchesResult)
        {
            this._patches = new ListElement();
            this.AddMessage(AfterSalesTags.Patches, (IElement)this._patches);
        }

        private FindPatchesByUserIdResult(Message message)
            : base(message)
        {
            this._patches = this.GetElement<ListElement>(AfterSalesTags.Patches);
        }

        public void Add(PatchMessage patchMessage)
        {
            this._patches.AddMessage((Message)patchMessage);
        }

        public static FindPatchesByUserIdResult Convert(Message message)
        {
            return message.Tag != AfterSalesTags.FindPatchesResult ? null : new FindPatchesByUserIdResult(message);
        }
    }
}
