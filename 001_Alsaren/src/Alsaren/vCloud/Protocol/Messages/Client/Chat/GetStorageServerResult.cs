/*
 * Replies to a storage-server request with a single URL string. The URL is written under
 * StorageServerUrl when the message is built and read back from that element when Convert accepts
 * a message tagged GetStorageServerResult.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class GetStorageServerResult : DictionaryMessage
    {
        public string ServerUrl { get; }

        public GetStorageServerResult(string serverUrl) : base(ChatTags.GetStorageServerResult)
        {
            ServerUrl = serverUrl;
            AddMessage(ChatTags.StorageServerUrl, new StringElement(serverUrl));
        }

        private GetStorageServerResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(ChatTags.StorageServerUrl).Value;
        }

        /// <summary>
        /// A null return means the message has a different tag.
        /// </summary>
        public static GetStorageServerResult Convert(Message message)
        {
            if (message.Tag != ChatTags.GetStorageServerResult)
            {
                return null;
            }

            return new GetStorageServerResult(message);
        }
    }
}
