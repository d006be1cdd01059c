/*
 * Describes a new patch: creator id, name, version range, description, file token and size. The
 * sending constructor sets each property and then writes each one under its own AfterSales tag,
 * with the six strings as StringElements and the size as an IntegerElement. The private message
 * constructor reads the same seven tags back, and Convert accepts only messages tagged NewPatch.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class NewPatchRequest : DictionaryMessage
    {
        public string CreateUserId { get; }

        public string PatchName { get; }

        public string MinVersion { get; }

        public string MaxVersion { get; }

        public string Description { get; }

        public string FileToken { get; }

        /// <summary>
        /// Size is an int, so values above int.MaxValue cannot be carried.
        /// </summary>
        public int Size { get; }

        public NewPatchRequest(
          string createUserId,
          string patchName,
          string minVersion,
          string maxVersion,
          string description,
          string fileToken,
          int size)
          : base(AfterSalesTags.NewPatch)
        {
            this.CreateUserId = createUserId;
            this.PatchName = patchName;
            this.MinVersion = minVersion;
            this.MaxVersion = maxVersion;
            this.Description = description;
            this.FileToken = fileToken;
            this.Size = size;
            // The creator id goes under the general UserId tag rather than a creator-specific one,
            // so the receiver must read UserId to get it.
            this.AddMessage(AfterSalesTags.UserId, (IElement)new StringElement(createUserId));
            this.AddMessage(AfterSalesTags.PatchName, (IElement)new StringElement(patchName));
            this.AddMessage(AfterSalesTags.MinVersion, (IElement)new StringElement(minVersion));
            this.AddMessage(AfterSalesTags.MaxVersion, (IElement)new StringElement(maxVersion));
            this.AddMessage(AfterSalesTags.Description, (IElement)new StringElement(description));
            this.AddMessage(AfterSalesTags.FileToken, (IElement)new StringElement(fileToken));
            this.AddMessage(AfterSalesTags.Size, (IElement)new IntegerElement(size));
        }

        /// <summary>
        /// Each read matches one write above by tag; a new field needs both a write and a read.
        /// </summary>
        private NewPatchRequest(Message message)
            : base(message)
        {
            this.CreateUserId = this.GetElement<StringElement>(AfterSalesTags.UserId).Value;
            this.PatchName = this.GetElement<StringElement>(AfterSalesTags.PatchName).Value;
            this.MinVersion = this.GetElement<StringElement>(AfterSalesTags.MinVersion).Value;
            this.MaxVersion = this.GetElement<StringElement>(AfterSalesTags.MaxVersion).Value;
            this.Description = this.GetElement<StringElement>(AfterSalesTags.Description).Value;
            this.FileToken = this.GetElement<StringElement>(AfterSalesTags.FileToken).Value;
            this.Size = this.GetElement<IntegerElement>(AfterSalesTags.Size).Value;
        }

        public static NewPatchRequest Convert(Message message)
        {
            // Any other tag yields null, so callers must check before using the result.
            return message.Tag != AfterSalesTags.NewPatch ? null : new NewPatchRequest(message);
        }
    }
}
