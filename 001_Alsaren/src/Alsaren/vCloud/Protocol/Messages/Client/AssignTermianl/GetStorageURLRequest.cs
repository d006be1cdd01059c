/*
 * Asks for a storage URL with a message that carries only its tag. Neither constructor adds
 * elements, and Convert returns null unless the tag is GetStorageURLRequest.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;

namespace Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl
{
    internal class GetStorageURLRequest : DictionaryMessage
    {
        public GetStorageURLRequest() : base(AssignTerminalTags.GetStorageURLRequest)
        {
        }

        private GetStorageURLRequest(Message message) : base(message)
        {
        }

        public static GetStorageURLRequest Convert(Message message)
        {
            if (message.Tag != AssignTerminalTags.GetStorageURLRequest)
            {
                return null;
            }

            return new GetStorageURLRequest(message);
        }
    }
}
