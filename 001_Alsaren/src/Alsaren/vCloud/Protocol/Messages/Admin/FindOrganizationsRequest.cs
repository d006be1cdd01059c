/*
 * Requests one page of organizations for an admin. The base class writes the page index, size and
 * keyword; this class then adds the admin id under the ID tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindOrganizationsRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public FindOrganizationsRequest(string adminId, int pageIndex, int pageSize, string keyword)
            : base(AdminTags.FindOrganizations, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
        }
        /// <summary>
        /// Public, so it skips Convert's tag check; the base constructor reads the paging fields
        /// first.
        /// </summary>
        public FindOrganizationsRequest(Message message)
            : base(message)
        {
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
        }
        public static FindOrganizationsRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindOrganizations) return null;
            return new FindOrganizationsRequest(message);
        }
    }
}
