/*
 * Wraps one ReportInfoMessage in a message tagged ReportTags.GetReportSuccess, adding it as a
 * whole nested message and reading it back by the ReportInfo tag through
 * ReportInfoMessage.Convert.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportSuccess : DictionaryMessage
    {
        /// <summary>
        /// 报告
        /// </summary>
        public ReportInfoMessage ReportInfo { get; private set; }

        public GetReportSuccess(ReportInfoMessage report) : base(ReportTags.GetReportSuccess)
        {
            ReportInfo = report;

            // Added without an explicit key, and reading back relies on the nested report being
            // found under ReportTags.ReportInfo.
            AddMessage(report);
        }

        public GetReportSuccess(Message message) : base(message)
        {
            ReportInfo = ReportInfoMessage.Convert(GetMessage(ReportTags.ReportInfo));
        }

        public static GetReportSuccess Convert(Message message)
        {
            return message.Tag == ReportTags.GetReportSuccess ? new GetReportSuccess(message) : null;
        }
    }
}
