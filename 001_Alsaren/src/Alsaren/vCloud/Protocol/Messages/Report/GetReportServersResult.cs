/*
 * Carries server info messages back in answer to a report-server request. The public constructor
 * registers an empty list element under ServerInfos so that Add can fill it later. The parsing
 * constructor, reached through Convert, reuses the list found in the received message.
 * EntityMessages converts every stored entry with ServerInfoMessage.Convert on each read and
 * returns a new list each time.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    internal class GetReportServersResult : DictionaryMessage
    {
        public IReadOnlyList<ServerInfoMessage> EntityMessages
        {
            get
            {
                return new List<ServerInfoMessage>(_servers.Value.Select(ServerInfoMessage.Convert).ToList());
            }
        }

        private readonly ListElement _servers;
        public GetReportServersResult()
            : base(ReportTags.GetReportServersResult)
        {
            _servers = new ListElement();
            AddMessage(ReportTags.ServerInfos, _servers);
        }

        private GetReportServersResult(Message message)
            : base(message)
        {
            _servers = GetElement<ListElement>(ReportTags.ServerInfos);
        }

        /// <summary>
        /// add one server
        /// </summary>
        /// <param name="serverInfoMessage"></param>
        public void Add(ServerInfoMessage serverInfoMessage)
        {
            // The list element is the same one registered in the message, so each added server
            // becomes part of the message content.
            _servers.AddMessage(serverInfoMessage);
        }

        public static new GetReportServersResult Convert(Message message)
        {
            if (message.Tag == ReportTags.GetReportServersResult)
            {
                return new GetReportServersResult(message);
            }
            return null;
        }
    }
}
