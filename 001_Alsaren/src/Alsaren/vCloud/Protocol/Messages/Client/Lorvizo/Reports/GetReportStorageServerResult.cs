/*
 * Returns the storage server address as a string under ReportTags.StorageServerUrl, written by the
 * first constructor and read back by the second.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportStorageServerResult:DictionaryMessage
    {
        public string ServerUrl { get; }

        public GetReportStorageServerResult(string serverUrl):base(ReportTags.GetStorageServerResult)
        {
            ServerUrl = serverUrl;
            AddMessage(ReportTags.StorageServerUrl, new StringElement(serverUrl));
        }

        public GetReportStorageServerResult(Message message) : base(message)
        {
            ServerUrl = GetElement<StringElement>(ReportTags.StorageServerUrl).Value;
        }

        /// <summary>
        /// Wraps the message only when its tag is GetStorageServerResult; otherwise returns null,
        /// so callers must check before reading ServerUrl.
        /// </summary>
        public static new GetReportStorageServerResult Convert(Message message)
        {
            if (message.Tag == ReportTags.GetStorageServerResult)
            {
                return new GetReportStorageServerResult(message);
            }
            return null;
        }
    }
}
