/*
 * Returns one storage server URL under AdminTags.StorageServerUrl in a message tagged
 * AdminTags.GetStorageServerResult; it shares that element tag with the report storage result, so
 * only the message tag tells the two apart.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class GetStorageServerResult : DictionaryMessage
    {
        public string ServerUrl { get; }


        public GetStorageServerResult(string serverUrl) : base(AdminTags.GetStorageServerResult)
        {
            ServerUrl = serverUrl;
            AddMessage(AdminTags.StorageServerUrl, new StringElement(serverUrl));
        }
        private GetStorageServerResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(AdminTags.StorageServerUrl).Value;
        }

        public new static GetStorageServerResult Convert(Message message)
        {
            if (message.Tag != AdminTags.GetStorageServerResult)
                return null;
            return new GetStorageServerResult(message);
        }
    }
}
