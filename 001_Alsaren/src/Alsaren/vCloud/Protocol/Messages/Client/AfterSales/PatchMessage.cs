/*
 * Describes one patch as a message tagged Patch: its id, name, minimum and maximum version
 * strings, description, creation time, size and file token. The public constructor writes each
 * value under its own AfterSalesTags key. Convert rebuilds an instance from a received Message
 * through the private constructor and returns null for any other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class PatchMessage : DictionaryMessage
    {
        public string Id { get; }
        public string PatchName { get; }
        /// <summary>
        /// The versions stay plain strings here, and nothing in this class parses or compares them.
        /// </summary>
        public string MinVersion { get; }
        public string MaxVersion { get; }
        public string Description { get; }
        public DateTime CreateTime { get; }
        public int Size { get; }
        public string FileToken { get; }

        public PatchMessage(string id, string patchName, string minVersion, string maxVersion, string description, DateTime createTime, int size, string fileToken)
            : base(AfterSalesTags.Patch)
        {
            Id = id;
            PatchName = patchName;
            MinVersion = minVersion;
            MaxVersion = maxVersion;
            Description = description;
            CreateTime = createTime;
            Size = size;
            FileToken = fileToken;

            AddMessage(AfterSalesTags.PatchId, new StringElement(id));
            AddMessage(AfterSalesTags.PatchName, new StringElement(patchName));
            AddMessage(AfterSalesTags.MinVersion, new StringElement(minVersion));
            AddMessage(AfterSalesTags.MaxVersion, new StringElement(maxVersion));
            AddMessage(AfterSalesTags.Description, new StringElement(description));
            // The creation time goes through a DateTimeElement, and the reading constructor takes
            // it back with the same element type, as it does for every other field.
            AddMessage(AfterSalesTags.CreateTime, new DateTimeElement(createTime));
            AddMessage(AfterSalesTags.Size, new IntegerElement(size));
            AddMessage(AfterSalesTags.FileToken, new StringElement(fileToken));
        }

        private PatchMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AfterSalesTags.PatchId).Value;
            PatchName = GetElement<StringElement>(AfterSalesTags.PatchName).Value;
            MinVersion = GetElement<StringElement>(AfterSalesTags.MinVersion).Value;
            MaxVersion = GetElement<StringElement>(AfterSalesTags.MaxVersion).Value;
            Description = GetElement<StringElement>(AfterSalesTags.Description).Value;
            CreateTime = GetElement<DateTimeElement>(AfterSalesTags.CreateTime).Value;
            // Size is an int, so a patch larger than int.MaxValue (2,147,483,647) cannot be
            // represented in this field.
            Size = GetElement<IntegerElement>(AfterSalesTags.Size).Value;
            FileToken = GetElement<StringElement>(AfterSalesTags.FileToken).Value;
        }

        public static PatchMessage Convert(Message message)
        {
            if (message.Tag != AfterSalesTags.Patch)
            {
                return null;
            }

            return new PatchMessage(message);
        }
    }
}
