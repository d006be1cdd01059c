/*
 * Builds and parses the request that asks for report servers of given types. The public
 * constructor copies the types into ServerTypes and writes each one as an integer element inside a
 * single list element. The private constructor reads that list back and casts each integer to
 * ReportServerType. It is reached only through Convert, which returns null for any other tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    internal class GetReportServersRequest : DictionaryMessage
    {
        public IList<ReportServerType> ServerTypes { get; set; }

        public GetReportServersRequest(IEnumerable<ReportServerType> serverTypes)
            : base(ReportTags.GetReportServersRequest)
        {
            // The list is built once here and the elements are written from it immediately.
            // Changing ServerTypes afterwards does not change what the message carries.
            ServerTypes = new List<ReportServerType>(serverTypes);
            var serverTypesList = new ListElement();
            foreach (var i in ServerTypes)
            {
                serverTypesList.AddMessage(ReportTags.ServerType, new IntegerElement((int)i));
            }
            AddMessage(ReportTags.ServerTypes, serverTypesList);
        }

        private GetReportServersRequest(Message message)
            : base(message)
        {
            ServerTypes =
                GetElement<ListElement>(ReportTags.ServerTypes)
                    .Value.Select(
                        x => (ReportServerType)((IntegerElement)x.Element).Value)
                    .ToList();
        }

        public static new GetReportServersRequest Convert(Message message)
        {
            if (message.Tag == ReportTags.GetReportServersRequest)
            {
                return new GetReportServersRequest(message);
            }
            return null;
        }
    }
}
