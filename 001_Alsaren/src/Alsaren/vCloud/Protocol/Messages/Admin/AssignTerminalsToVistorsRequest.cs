/*
 * Asks to assign terminals to a set of users, with organization ids sent alongside. Each of the
 * three id sequences is copied with ToList and written as a ListElement of tagged StringElements
 * under UserIds, TerminalIds and OrganizationIds. Decoding rebuilds all three lists the same way,
 * and Convert decodes only messages with the matching tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AssignTerminalsToVistorsRequest : DictionaryMessage
    {
        public IReadOnlyList<string> UserIds;
        public IReadOnlyList<string> TerminalIds;
        public IReadOnlyList<string> OrganizationIds;
        /// <summary>
        /// The parameters come in the order users, organizations, terminals, while the lists are
        /// written as users, terminals, organizations; callers must pass organizationIds second.
        /// </summary>
        public AssignTerminalsToVistorsRequest(
            IEnumerable<string> userIds,
            IEnumerable<string> organizationIds,
            IEnumerable<string> terminalIds)
            : base(AdminTags.AssignTerminalsToVistorsRequest)
        {
            UserIds = userIds.ToList();

            ListElement userIdsElement = new ListElement();
            foreach (var userId in UserIds)
            {
                userIdsElement.AddMessage(AdminTags.UserId, new StringElement(userId));
            }
            AddMessage(AdminTags.UserIds, userIdsElement);

            // Terminal ids go under TerminalIds with each entry tagged TerminalId. An empty
            // sequence still adds an empty list, so the key is present for decoding.
            TerminalIds = terminalIds.ToList();

            ListElement terminalIdsElementT = new ListElement();
            foreach (var terminalId in TerminalIds)
            {
                terminalIdsElementT.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, terminalIdsElementT);

            // Organization ids go under OrganizationIds with each entry tagged OrganizationId.
            OrganizationIds = organizationIds.ToList();

            ListElement terminalIdsElementO = new ListElement();
            foreach (var organizationId in OrganizationIds)
            {
                terminalIdsElementO.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            AddMessage(AdminTags.OrganizationIds, terminalIdsElementO);
        }

        private AssignTerminalsToVistorsRequest(Message message)
            : base(message)
        {
            UserIds = new List<string>(GetElement<ListElement>(AdminTags.UserIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            // Each entry is cast to StringElement; for example, two organization entries "o1" and
            // "o2" give OrganizationIds ["o1","o2"].
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static new AssignTerminalsToVistorsRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.AssignTerminalsToVistorsRequest)
            {
                return new AssignTerminalsToVistorsRequest(message);
            }

            return null;
        }
    }
}
