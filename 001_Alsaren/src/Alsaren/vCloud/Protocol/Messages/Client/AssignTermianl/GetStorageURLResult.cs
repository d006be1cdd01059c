/*
 * Answers a storage URL request with one string element, the URL, under
 * AssignTerminalTags.StorageURL; the message tag is GetStorageURLResult. Convert checks that tag
 * before the private constructor reads the URL back.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class GetStorageURLResult : DictionaryMessage
    {
        public string StorageUrl { get; }

        /// <summary>
        /// The element key StorageURL differs from the message tag, so readers look up the key and
        /// not the tag.
        /// </summary>
        public GetStorageURLResult(string storageUrl) : base(AssignTerminalTags.GetStorageURLResult)
        {
            StorageUrl = storageUrl;
            AddMessage(AssignTerminalTags.StorageURL, new StringElement(storageUrl));
        }

        private GetStorageURLResult(Message message) : base(message)
        {
            StorageUrl = GetElement<StringElement>(AssignTerminalTags.StorageURL).Value;
        }

        public static GetStorageURLResult Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.GetStorageURLResult)
            {
                return null;
            }

            return new GetStorageURLResult(message);
        }
    }
}
