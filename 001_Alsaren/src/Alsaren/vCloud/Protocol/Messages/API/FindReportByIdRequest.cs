/*
 * Request for one report, sending the record id as a string element under APITags.ReportId;
 * Convert returns null for other tags, and the private constructor reads the id back from that
 * same key.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.API
{
    class FindReportByIdRequest : DictionaryMessage
    {
        public string RecordId { get; set; }

        public FindReportByIdRequest(string recordId) : base(APITags.FindReportByIdRequest)
        {
            RecordId = recordId;
            AddMessage(APITags.ReportId, new StringElement(RecordId));
        }

        FindReportByIdRequest(Message message) : base(message)
        {
            RecordId = GetElement<StringElement>(APITags.ReportId).Value;
        }

        public static FindReportByIdRequest Convert(Message message)
        {
            if (message.Tag != APITags.FindReportByIdRequest)
                return null;
            return new FindReportByIdRequest(message);
        }
    }
}
