/*
 * Asks for the report storage server; the message carries no fields, only its GetStorageServer
 * tag, and Convert wraps an incoming message with that tag or returns null.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportStorageServerRequest:DictionaryMessage
    {
        public GetReportStorageServerRequest():base(ReportTags.GetStorageServer){}

        public GetReportStorageServerRequest(Message message): base(message){}

        public static new GetReportStorageServerRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.GetStorageServer)
            {
                return new GetReportStorageServerRequest(message);
            }
            return null;
        }
    }
}
