/*
 * Asks to assign terminals to one user, with organization ids sent alongside. The user id goes in
 * as a StringElement and each id list as a ListElement under TerminalIds and OrganizationIds. The
 * message constructor reads them back and casts each entry to StringElement. Convert returns null
 * unless the tag is AssignUserTerminalRequest.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class AssignUserTerminalRequest : DictionaryMessage
    {
        public string UserId;
        public IReadOnlyList<string> TerminalIds;
        public IReadOnlyList<string> OrganizationIds;

        /// <summary>
        /// Organizations come before terminals in the parameters, which is the reverse of the order
        /// in which the lists are written.
        /// </summary>
        public AssignUserTerminalRequest(string userId, IReadOnlyList<string> organizationIds, IReadOnlyList<string> terminalIds)
            : base(AdminTags.AssignUserTerminalRequest)
        {
            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(UserId));
            // Both lists are kept by reference, not copied, and each is enumerated once to build
            // its element.
            TerminalIds = terminalIds;

            ListElement terminalIdsElementT = new ListElement();
            foreach (var terminalId in terminalIds)
            {
                terminalIdsElementT.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, terminalIdsElementT);

            OrganizationIds = organizationIds;

            ListElement terminalIdsElementO = new ListElement();
            foreach (var organizationId in organizationIds)
            {
                terminalIdsElementO.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            AddMessage(AdminTags.OrganizationIds, terminalIdsElementO);
        }
        public AssignUserTerminalRequest(Message message)
            : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
            // The decoded lists are new List<string> instances built from the received entries, in
            // sent order.
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static new AssignUserTerminalRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.AssignUserTerminalRequest)
            {
                return null;
            }

            return new AssignUserTerminalRequest(message);
        }
    }
}
