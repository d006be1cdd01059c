/*
 * Requests a page of user groups for an admin. The base class writes the paging fields, then this
 * class adds the admin id under the AdminId tag, not ID.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserGroupsRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public FindUserGroupsRequest(string adminId, int pageIndex, int pageSize, string keyword)
            : base(AdminTags.FindUserGroupsRequest, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }
        /// <summary>
        /// Public, so it can be reached without Convert's tag check.
        /// </summary>
        public FindUserGroupsRequest(Message message)
            : base(message)
        {
            // Must read AdminId, the tag the public constructor wrote.
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }
        public static FindUserGroupsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserGroupsRequest) return null;
            return new FindUserGroupsRequest(message);
        }
    }
}
