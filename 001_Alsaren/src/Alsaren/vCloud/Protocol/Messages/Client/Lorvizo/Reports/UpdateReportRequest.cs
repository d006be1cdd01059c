/*
 * Asks to update a report for one account and terminal record, carrying the account Id, terminal
 * record Id and a nested ReportInfoMessage in a message tagged ReportTags.UpdateReport.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class UpdateReportRequest : DictionaryMessage
    {
        /// <summary>
        /// 账户Id
        /// </summary>
        public string UserId { get; }

        /// <summary>
        /// 终端记录Id
        /// </summary>
        public string TerminalRecordId { get; }

        /// <summary>
        /// 报告
        /// </summary>
        public ReportInfoMessage ReportInfo { get; }

        public UpdateReportRequest(string userId, string terminalRecordId, ReportInfoMessage reportInfo) : base(ReportTags.UpdateReport)
        {
            UserId = userId;
            TerminalRecordId = terminalRecordId;
            ReportInfo = reportInfo;

            // The account Id goes under ReportTags.RdAccountId, and the message constructor reads
            // it from that same tag.
            AddMessage(ReportTags.RdAccountId, new StringElement(userId));
            AddMessage(ReportTags.TerminalRecordId, new StringElement(terminalRecordId));
            AddMessage(reportInfo);
        }

        /// <summary>
        /// Protected rather than private, so a derived type can rebuild itself from a received
        /// Message using this reading logic.
        /// </summary>
        protected UpdateReportRequest(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(ReportTags.RdAccountId).Value;
            TerminalRecordId = GetElement<StringElement>(ReportTags.TerminalRecordId).Value;
            // The report is read through ReportInfoMessage.Convert rather than kept as the raw
            // nested message.
            ReportInfo = ReportInfoMessage.Convert(GetMessage(ReportTags.ReportInfo));
        }

        public static UpdateReportRequest Convert(Message message)
        {
            return message.Tag != ReportTags.UpdateReport ? null : new UpdateReportRequest(message);
        }
    }
}
