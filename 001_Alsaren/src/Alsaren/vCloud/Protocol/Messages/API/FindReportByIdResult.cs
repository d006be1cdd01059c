/*
 * Reply carrying one report: the sending side nests the given ReportInfoMessage directly inside
 * this message, and the receiving side fetches the nested message by ReportTags.ReportInfo and
 * turns it back into a ReportInfoMessage. Convert returns null for other tags.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindReportByIdResult : DictionaryMessage
    {
        public ReportInfoMessage ReportInfo { get; private set; }

        public FindReportByIdResult(ReportInfoMessage report) : base(APITags.FindReportByIdResult)
        {
            ReportInfo = report;
            AddMessage(report);
        }

        FindReportByIdResult(Message message) : base(message)
        {
            ReportInfo = ReportInfoMessage.Convert(GetMessage(ReportTags.ReportInfo));
        } 

        public static FindReportByIdResult Convert(Message message)
        {
            if (message.Tag != APITags.FindReportByIdResult)
                return null;
            return new FindReportByIdResult(message);
        }
    }
}
