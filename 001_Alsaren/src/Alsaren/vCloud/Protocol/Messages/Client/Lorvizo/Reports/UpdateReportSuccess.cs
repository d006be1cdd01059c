/*
 * Returns a report code as a single ReportCode string element in a message tagged
 * ReportTags.UpdateReportSuccess.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class UpdateReportSuccess : DictionaryMessage
    {
        /// <summary>
        /// 报告Code
        /// </summary>
        public string ReportCode { get; }

        public UpdateReportSuccess(string reportCode) : base(ReportTags.UpdateReportSuccess)
        {
            ReportCode = reportCode;

            AddMessage(ReportTags.ReportCode, new StringElement(reportCode));
        }

        public UpdateReportSuccess(Message message) : base(message)
        {
            ReportCode = GetElement<StringElement>(ReportTags.ReportCode).Value;
        }

        public static UpdateReportSuccess Convert(Message message)
        {
            // Tests for a match rather than a mismatch, unlike the Live messages, but the outcome
            // is the same: the rebuilt message for a matching tag, null otherwise.
            return message.Tag == ReportTags.UpdateReportSuccess ? new UpdateReportSuccess(message) : null;
        }
    }
}
