/*
 * Asks for the storage server's address and carries no data beyond its GetStorageServer tag. Both
 * constructors therefore only pass the tag or the message to the base, and Convert returns null
 * for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Chat
{
    class GetStorageServerRequest : DictionaryMessage
    {
        public GetStorageServerRequest() : base(ChatTags.GetStorageServer)
        {
        }

        private GetStorageServerRequest(Message message) : base(message)
        {
        }

        public static GetStorageServerRequest Convert(Message message)
        {
            if (message.Tag != ChatTags.GetStorageServer)
            {
                return null;
            }

            return new GetStorageServerRequest(message);
        }
    }
}
