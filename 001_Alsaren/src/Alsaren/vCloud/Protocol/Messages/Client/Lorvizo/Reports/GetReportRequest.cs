/*
 * Requests one report by diagnosis result id, storing the id under ReportTags.DiagnosisResultId
 * when sending and reading it from the same key when a message arrives through Convert.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportRequest : DictionaryMessage
    {
        public string DiagnosisResultId { get; }

        public GetReportRequest(string diagnosisResultId):base(ReportTags.GetReport)
        {
            DiagnosisResultId = diagnosisResultId;
            AddMessage(ReportTags.DiagnosisResultId, new StringElement(diagnosisResultId));
        }

        protected GetReportRequest(Message message) : base(message)
        {
            DiagnosisResultId = GetElement<StringElement>(ReportTags.DiagnosisResultId).Value;
        }

        /// <summary>
        /// Returns null rather than throwing for any tag other than GetReport, so callers must
        /// check the result.
        /// </summary>
        public static new GetReportRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.GetReport)
            {
                return new GetReportRequest(message);
            }
            return null;
        }
    }
}
