/*
 * Builds and parses the request that adds a report for a user's terminal record. The public
 * constructor packs the user id, the record id and the nested report info into a tagged
 * dictionary, and the protected constructor reads the same three entries back. Convert is the
 * entry point for incoming messages and returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class AddReportRequest:DictionaryMessage
    {
        public string UserId { get; }
        public string TerminalRecordId { get; }
        public ReportInfoMessage ReportInfo { get; }

        public AddReportRequest(string userId, string terminalRecordId, ReportInfoMessage reportInfo):base(ReportTags.AddReport)
        {
            UserId = userId;
            TerminalRecordId = terminalRecordId;
            ReportInfo = reportInfo;
            AddMessage(ReportTags.RdAccountId, new StringElement(userId));
            AddMessage(ReportTags.TerminalRecordId, new StringElement(terminalRecordId));
            // The report info is added without an explicit key, but the reading constructor
            // fetches it under ReportTags.ReportInfo.
            AddMessage(reportInfo);
        }

        protected AddReportRequest(Message message): base(message)
        {
            UserId = GetElement<StringElement>(ReportTags.RdAccountId).Value;
            TerminalRecordId = GetElement<StringElement>(ReportTags.TerminalRecordId).Value;
            ReportInfo = ReportInfoMessage.Convert(GetMessage(ReportTags.ReportInfo));
        }

        public static new AddReportRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.AddReport)
            {
                return new AddReportRequest(message);
            }
            return null;
        }
    }
}
