/*
 * Carries the code of a newly added report: one constructor stores it under ReportTags.ReportCode,
 * the other reads it back, and Convert returns null unless the tag is AddReportSuccess.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class AddReportSuccess:DictionaryMessage
    {
        public string ReportCode { get; }

        public AddReportSuccess(string reportCode):base(ReportTags.AddReportSuccess)
        {
            ReportCode = reportCode;
            AddMessage(ReportTags.ReportCode, new StringElement(reportCode));
        }

        public AddReportSuccess(Message message) : base(message)
        {
            ReportCode = GetElement<StringElement>(ReportTags.ReportCode).Value;
        }

        public static new AddReportSuccess Convert(Message message)
        {
            if (message.Tag == ReportTags.AddReportSuccess)
            {
                return new AddReportSuccess(message);
            }
            return null;
        }
    }
}
