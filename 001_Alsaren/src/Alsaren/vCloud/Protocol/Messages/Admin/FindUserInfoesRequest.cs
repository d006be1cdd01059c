/*
 * Requests a page of user infos for an admin, with a flag for active users. The base class writes
 * the paging fields; this class then adds the admin id under ID and the flag under
 * IsFindActiveUser.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserInfoesRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public bool IsFindActiveUser { get; }
        public FindUserInfoesRequest(string adminId, int pageIndex, int pageSize, string keyword, bool isFindActiveUser)
            : base(AdminTags.FindUserInfoes, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            IsFindActiveUser = isFindActiveUser;
            // Written from the property, which was just set from the argument, so stored and sent
            // values match.
            AddMessage(AdminTags.ID, new StringElement(AdminId));
            AddMessage(AdminTags.IsFindActiveUser, new BoolElement(IsFindActiveUser));
        }
        /// <summary>
        /// Private, so a received message reaches it only through Convert after the tag check.
        /// </summary>
        FindUserInfoesRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
            // Reads the flag from the same tag the public constructor writes.
            IsFindActiveUser = GetElement<BoolElement>(AdminTags.IsFindActiveUser).Value;
        }
        public static FindUserInfoesRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserInfoes) return null;
            return new FindUserInfoesRequest(message);
        }
    }
}
