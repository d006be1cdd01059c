/*
 * Empty request for the storage server address, sent as a bare FindApiStorageServerRequest
 * message; the private constructor is reached only through Convert, which checks the tag first and
 * returns null on a mismatch.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindApiStorageServerRequest : DictionaryMessage
    {
        public FindApiStorageServerRequest() : base(APITags.FindApiStorageServerRequest)
        {
        }

        private FindApiStorageServerRequest(Message message) : base(message)
        {
        }

        public static FindApiStorageServerRequest Convert(Message message)
        {
            if (message.Tag != APITags.FindApiStorageServerRequest)
                return null;
            return new FindApiStorageServerRequest(message);
        }
    }
}
