/*
 * Requests a page of terminals for one admin. The base class writes the paging fields; this class
 * adds the admin id under the ID tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindTerminalsByAdminRequest : FindPagedCollectionRequest
    {
        public string AdminId { get; }
        public FindTerminalsByAdminRequest(string adminId, int pageIndex, int pageSize, string keyword)
            : base(AdminTags.FindTerminalsByAdminRequest, pageIndex, pageSize, keyword)
        {
            AdminId = adminId;
            AddMessage(AdminTags.ID, new StringElement(adminId));
        }
        /// <summary>
        /// Private, so a received message reaches it only through Convert, after the tag has been
        /// matched.
        /// </summary>
        FindTerminalsByAdminRequest(Message message)
            : base(message)
        {
            // Reads from ID, the same tag the public constructor writes.
            AdminId = GetElement<StringElement>(AdminTags.ID).Value;
        }
        public static FindTerminalsByAdminRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.FindTerminalsByAdminRequest) return null;
            return new FindTerminalsByAdminRequest(message);
        }
    }
}
