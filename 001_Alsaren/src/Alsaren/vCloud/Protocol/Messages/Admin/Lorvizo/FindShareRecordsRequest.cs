/*
 * Requests a page of share records for one sharing admin. FindPagedCollectionRequest handles the
 * paging and keyword elements, and this class adds the admin id under AdminTags.ShareAdminId.
 * Convert rebuilds it from a FindShareRecords message.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindShareRecordsRequest : FindPagedCollectionRequest
    {
        public string ShareAdminId { get; }

        /// <summary>
        /// The parameters come in keyword, pageIndex, pageSize order but go to the base as
        /// pageIndex, pageSize, keyword, so callers must follow this constructor's order.
        /// </summary>
        public FindShareRecordsRequest(string shareAdminId, string keyword, int pageIndex, int pageSize)
            : base(AdminTags.FindShareRecords, pageIndex, pageSize, keyword)
        {
            ShareAdminId = shareAdminId;
            AddMessage(AdminTags.ShareAdminId, new StringElement(shareAdminId));
        }

        protected FindShareRecordsRequest(Message message) : base(message)
        {
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
        }

        public new static FindShareRecordsRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.FindShareRecords)
                return new FindShareRecordsRequest(message);
            return null;
        }
    }
}
