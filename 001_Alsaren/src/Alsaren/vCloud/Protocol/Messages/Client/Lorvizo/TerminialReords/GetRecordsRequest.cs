/*
 * Paged request for a user's terminal records. It adds a RecordFilterMessage and the user id under
 * RdAccountId on top of the paging that GetListRequest handles. Page index defaults to 0 and page
 * size to 50 when the caller omits them.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords
{
    internal class GetRecordsRequest : GetListRequest
    {
        public RecordFilterMessage Filter { get; }
        public string UserId { get; set; }

        public GetRecordsRequest(string userId, RecordFilterMessage filter, int pageIndex = 0, int pageSize = 50) : base(pageIndex, pageSize, LorvizoTags.GetTerminalRecords)
        {
            Filter = filter;
            AddMessage(filter);
            UserId = userId;
            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        private GetRecordsRequest(Message message) : base(message)
        {
            // The filter is looked up by the RecordFilter tag that RecordFilterMessage is built
            // with. If that message's tag does not match, RecordFilterMessage.Convert returns null
            // and Filter stays null.
            Filter = RecordFilterMessage.Convert(GetMessage(LorvizoTags.RecordFilter));
            UserId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static GetRecordsRequest Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetTerminalRecords)
            {
                return null;
            }
            return new GetRecordsRequest(message);
        }
    }
}
