/*
 * Builds and parses the admin request that assigns organizations and terminals to a user. The
 * public constructor turns each id collection into an array once, keeps a list copy as a property
 * and writes the array as a list element of tagged entries, then adds the user id. Convert checks
 * the NewAssignTerminal tag, and the protected constructor reads the user id and both lists back
 * by tag.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewAssignTerminalRequest : DictionaryMessage
    {

        public IReadOnlyList<string> TerminalIds { get; }

        public IReadOnlyList<string> OrganizationIds { get; }

        public string UserId { get; private set; }

        public NewAssignTerminalRequest(string userId, IEnumerable<string> organizationIds, IEnumerable<string> terminalIds)
            : base(AdminTags.NewAssignTerminal)
        {
            // An array is used as it is and any other sequence is materialized once, so the
            // property copy and the loop below see the same items even for a lazy sequence; a null
            // argument throws here.
            var organizationIdsArray = organizationIds as string[] ?? organizationIds.ToArray();
            OrganizationIds = new List<string>(organizationIdsArray.ToArray());
            var organizationIdsList = new ListElement();
            foreach (var organizationId in organizationIdsArray)
            {
                organizationIdsList.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }
            AddMessage(AdminTags.OrganizationIds, organizationIdsList);

            var terminalIdsArray = terminalIds as string[] ?? terminalIds.ToArray();
            // For example, terminal ids "t1", "t2", "t3" give three TerminalId entries and a
            // TerminalIds property of three items.
            TerminalIds = new List<string>(terminalIdsArray.ToArray());
            var terminalIdsList = new ListElement();
            foreach (var terminalId in terminalIdsArray)
            {
                terminalIdsList.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }
            AddMessage(AdminTags.TerminalIds, terminalIdsList);

            UserId = userId;
            AddMessage(AdminTags.UserId, new StringElement(userId));
        }

        protected NewAssignTerminalRequest(Message message) : base(message)
        {
            UserId = GetElement<StringElement>(AdminTags.UserId).Value;
            // Both lists are decoded by tag, so the order in which the constructor added them does
            // not affect this.
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static NewAssignTerminalRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.NewAssignTerminal)
            {
                return new NewAssignTerminalRequest(message);
            }
            return null;
        }
    }
}
