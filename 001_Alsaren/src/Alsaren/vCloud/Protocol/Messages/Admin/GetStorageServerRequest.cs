/*
 * Defines a request tagged AdminTags.GetStorageServer with no other payload; it is built empty for
 * sending or adopted from a received message, and Convert yields null for other tags.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class GetStorageServerRequest : DictionaryMessage
    {
        public GetStorageServerRequest() : base(AdminTags.GetStorageServer)
        {
        }
        private GetStorageServerRequest(Message message) : base(message)
        {
        }

        public new static GetStorageServerRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.GetStorageServer)
                return null;
            return new GetStorageServerRequest(message);
        }
    }
}
