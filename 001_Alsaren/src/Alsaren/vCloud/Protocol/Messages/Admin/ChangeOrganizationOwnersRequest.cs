/*
 * Asks to replace the owners of an organization. The id is written under ID and the administrator
 * ids as a ListElement of AdminId-tagged entries under AdminIds, in the same shape as the
 * item-owners request but under its own ChangeOrganizationOwnersRequest tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ChangeOrganizationOwnersRequest : DictionaryMessage
    {
        public string Id { get; }
        public IReadOnlyList<string> AdminIds { get; }
        /// <summary>
        /// adminIds is read twice, once for the copy and once for the loop. With ["a1","a2"], both
        /// AdminIds and the sent list hold a1 then a2.
        /// </summary>
        public ChangeOrganizationOwnersRequest(string adminId, IEnumerable<string> adminIds) : base(AdminTags.ChangeOrganizationOwnersRequest)
        {
            Id = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
            AdminIds = new List<string>(adminIds);
            ListElement adminIdsElement = new ListElement();
            foreach (var id in adminIds)
            {
                adminIdsElement.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.AdminIds, adminIdsElement);
        }
        public ChangeOrganizationOwnersRequest(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            // Each list entry is cast to StringElement, and the strings are kept in the order they
            // were sent.
            AdminIds = new List<string>(GetElement<ListElement>(AdminTags.AdminIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static new ChangeOrganizationOwnersRequest Convert(Message message)
        {
            // Returns null unless the tag is ChangeOrganizationOwnersRequest, so messages of other
            // kinds are never decoded here.
            if (message.Tag != AdminTags.ChangeOrganizationOwnersRequest) return null;
            return new ChangeOrganizationOwnersRequest(message);
        }
    }
}
