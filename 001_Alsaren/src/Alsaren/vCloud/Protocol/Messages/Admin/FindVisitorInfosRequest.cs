/*
 * Extends the paged find request with an admin Id and the IsFindActiveUser flag, while page index,
 * page size and keyword are passed on to FindPagedCollectionRequest. Both extra values are written
 * as elements by the sending constructor and read back by the private constructor that Convert
 * calls after checking the tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindVisitorInfosRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public bool IsFindActiveUser { get; }


        public FindVisitorInfosRequest(string adminId, int pageIndex, int pageSize, string keyword, bool isFindActiveUser) : 
            base(AdminTags.FindVisitorInfosRequest, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            IsFindActiveUser = isFindActiveUser;
            // The admin Id goes under the generic AdminTags.ID tag, not AdminTags.AdminId, and the
            // reader must use the same tag.
            AddMessage(AdminTags.ID, new StringElement(AdminId));
            AddMessage(AdminTags.IsFindActiveUser, new BoolElement(IsFindActiveUser));
        }
        private FindVisitorInfosRequest(Message message) : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
            IsFindActiveUser = GetElement<BoolElement>(AdminTags.IsFindActiveUser).Value;
        }

        public new static FindVisitorInfosRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindVisitorInfosRequest)
                return null;
            return new FindVisitorInfosRequest(message);
        }
    }
}
