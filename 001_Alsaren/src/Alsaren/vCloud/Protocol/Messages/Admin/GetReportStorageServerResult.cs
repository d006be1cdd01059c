/*
 * Answers the report storage server request with one URL string stored under
 * AdminTags.StorageServerUrl, in a message tagged AdminTags.GetReportStorageServerResult.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class GetReportStorageServerResult : DictionaryMessage
    {
        public string ServerUrl { get; }


        public GetReportStorageServerResult(string serverUrl) : base(AdminTags.GetReportStorageServerResult)
        {
            ServerUrl = serverUrl;
            AddMessage(AdminTags.StorageServerUrl, new StringElement(serverUrl));
        }
        private GetReportStorageServerResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(AdminTags.StorageServerUrl).Value;
        }

        public new static GetReportStorageServerResult Convert(Message message)
        {
            // Only the tag is checked here; the URL element is then fetched from the message by
            // the private constructor.
            if (message.Tag != AdminTags.GetReportStorageServerResult)
                return null;
            return new GetReportStorageServerResult(message);
        }
    }
}
