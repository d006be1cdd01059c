/*
 * Asks for a report by its code: the code is stored under LorvizoTags.ReportCode inside a message
 * tagged ReportTags.FindDiagnosisResult, and the protected constructor reads it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportByCodeRequest:DictionaryMessage
    {
        public string ReportCode { get; }

        public GetReportByCodeRequest(string reportCode): base(ReportTags.FindDiagnosisResult)
        {
            ReportCode = reportCode;
            AddMessage(LorvizoTags.ReportCode, new StringElement(reportCode));
        }

        protected GetReportByCodeRequest(Message message): base(message)
        {
            ReportCode = GetElement<StringElement>(LorvizoTags.ReportCode).Value;
        }

        /// <summary>
        /// Matches on FindDiagnosisResult, the same tag the public constructor uses; any other tag
        /// gives null.
        /// </summary>
        public static new GetReportByCodeRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.FindDiagnosisResult)
            {
                return new GetReportByCodeRequest(message);
            }
            return null;
        }
    }
}
