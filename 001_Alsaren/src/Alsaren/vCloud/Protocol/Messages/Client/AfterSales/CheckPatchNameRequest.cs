/*
 * Wraps a patch name in a tagged dictionary message and back. The first constructor stores the
 * name under the PatchName tag for sending, and Convert rebuilds the property from a received
 * message.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class CheckPatchNameRequest : DictionaryMessage
    {
        public string PatchName { get; }

        public CheckPatchNameRequest(string patchName)
            : base(AfterSalesTags.CheckPatchNameRequest)
        {
            this.PatchName = patchName;
            this.AddMessage(AfterSalesTags.PatchName, new StringElement(patchName));
        }

        public CheckPatchNameRequest(Message message)
            : base(message)
        {
            this.PatchName = this.GetElement<StringElement>(AfterSalesTags.PatchName).Value;
        }

        public static CheckPatchNameRequest Convert(Message message)
        {
            // Returns null rather than throwing when the tag differs, so a caller must check for
            // null.
            return message.Tag != AfterSalesTags.CheckPatchNameRequest ? null : new CheckPatchNameRequest(message);
        }
    }
}
