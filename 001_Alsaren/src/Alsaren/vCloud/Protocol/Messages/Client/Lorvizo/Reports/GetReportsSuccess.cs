/*
 * Returns a list of report infos: the sending constructor packs each one into a ListElement under
 * ReportTags.Reports, and the receiving constructor converts the list's items back into
 * ReportInfoMessage objects.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports
{
    internal class GetReportsSuccess:DictionaryMessage
    {
        public IReadOnlyList<ReportInfoMessage> Reports { get; }

        public GetReportsSuccess(IEnumerable<ReportInfoMessage> reports):base(ReportTags.GetReportsSuccess)
        {
            var property = new ListElement();
            foreach (var reportInfo in reports)
            {
                property.AddMessage(reportInfo);
            }
            AddMessage(ReportTags.Reports, property);

            // Reports is built from the packed list, not from the input, so a lazy input sequence
            // is walked once and an empty one yields an empty list.
            Reports = new List<ReportInfoMessage>(property.Value.Select(ReportInfoMessage.Convert).ToList());
        }

        public GetReportsSuccess(Message message):base(message)
        {
            Reports = new List<ReportInfoMessage>(GetElement<ListElement>(ReportTags.Reports).Value.Select(ReportInfoMessage.Convert).ToList());
        }

        public static new GetReportsSuccess Convert(Message message)
        {
            if (message.Tag == ReportTags.GetReportsSuccess)
            {
                return new GetReportsSuccess(message);
            }
            return null;
        }
    }
}
