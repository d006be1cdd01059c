/*
 * Defines a request with no payload beyond its tag, AdminTags.GetReportStorageServer; one
 * constructor only sets the tag, the other adopts a received message, and Convert returns null for
 * any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class GetReportStorageServerRequest : DictionaryMessage
    {
        public GetReportStorageServerRequest() : base(AdminTags.GetReportStorageServer)
        {
        }
        private GetReportStorageServerRequest(Message message) : base(message)
        {
        }

        public new static GetReportStorageServerRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.GetReportStorageServer)
                return null;
            return new GetReportStorageServerRequest(message);
        }
    }
}
