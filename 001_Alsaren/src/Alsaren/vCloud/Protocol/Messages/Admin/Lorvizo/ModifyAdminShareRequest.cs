/*
 * Changes an admin share by sending its id plus two id lists, organizations and terminals, in a
 * ModifyAdminShare message. Each list is encoded as one ListElement holding one tagged
 * StringElement per id. Convert decodes a received message by unwrapping each list entry back into
 * a string, keeping the order in which the ids were sent.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyAdminShareRequest : DictionaryMessage
    {
        public string Id { get; }
        public IReadOnlyList<string> OrganizationIds { get; }
        public IReadOnlyList<string> TerminalIds { get; }

        /// <summary>
        /// Both sequences are copied into new lists once, so later changes to the caller's
        /// collections do not affect the properties. A null sequence throws in ToList.
        /// </summary>
        public ModifyAdminShareRequest(string shareId, IEnumerable<string> organizationIds, IEnumerable<string> terminalIds) : base(AdminTags.ModifyAdminShare)
        {
            // Id
            Id = shareId;
            AddMessage(AdminTags.ID, new StringElement(shareId));

            // OrganizationId
            OrganizationIds = new List<string>(organizationIds.ToList());
            // One entry tagged AdminTags.OrganizationId is added per id. An empty sequence still
            // adds an empty list, so the list element is always present when decoding.
            var organizationIdsElement = new ListElement();
            foreach (var organizationId in OrganizationIds)
            {
                organizationIdsElement.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            // The whole list is registered under AdminTags.OrganizationIds, which the decoding
            // constructor reads back.
            AddMessage(AdminTags.OrganizationIds, organizationIdsElement);

            // TerminalId
            TerminalIds = new List<string>(terminalIds.ToList());
            // Terminal ids follow the same pattern, with AdminTags.TerminalId per entry and
            // AdminTags.TerminalIds for the list.
            var terminalIdsElement = new ListElement();
            foreach (var terminalId in TerminalIds)
            {
                terminalIdsElement.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, terminalIdsElement);
        }

        /// <summary>
        /// Takes each list entry's Element and casts it to StringElement, so an entry of another
        /// element type throws InvalidCastException. For example, entries "a" and "b" give
        /// OrganizationIds of "a" and "b" in that order. The entry tags are not checked.
        /// </summary>
        protected ModifyAdminShareRequest(Message message) : base(message)
        {
            // Id
            Id = GetElement<StringElement>(AdminTags.ID).Value;

            // OrganizationId
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());

            // TerminalId
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public new static ModifyAdminShareRequest Convert(Message message)
        {
            // Any other tag gives null.
            if (message.Tag == AdminTags.ModifyAdminShare)
                return new ModifyAdminShareRequest(message);
            return null;
        }
    }
}
