/*
 * Reply carrying the storage server address as one string element; the sender builds it from a
 * URL, and the receiver rebuilds it through Convert, which returns null for other tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    internal class FindApiStorageServerResult : DictionaryMessage
    {
        public string ServerUrl { get; }

        public FindApiStorageServerResult(string serverUrl) : base(APITags.FindApiStorageServerResult)
        {
            ServerUrl = serverUrl;

            // The URL is stored under AdminTags.StorageServerUrl, and the read-side constructor
            // looks it up by that same key.
            AddMessage(AdminTags.StorageServerUrl, new StringElement(serverUrl));
        }

        private FindApiStorageServerResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(AdminTags.StorageServerUrl).Value;
        }

        public static FindApiStorageServerResult Convert(Message message)
        {
            if (message.Tag != APITags.FindApiStorageServerResult)
                return null;
            return new FindApiStorageServerResult(message);
        }
    }
}
