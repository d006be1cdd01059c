/*
 * Builds and parses the admin request that shares organizations and terminals from one admin with
 * another. The public constructor writes both admin ids as strings and each id collection as its
 * own list element of tagged entries. Convert checks the NewAdminShare tag and the protected
 * constructor reads the two strings and both lists back in the same shape.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewAdminShareRequest : DictionaryMessage
    {
        public string ShareAdminId { get; }

        public string ReceiveAdminId { get; }

        public IReadOnlyList<string> OrganizationIds { get; }

        public IReadOnlyList<string> TerminalIds { get; }

        public NewAdminShareRequest(
            string shareAdminId,
            string receiveAdminId,
            IEnumerable<string> organizationIds,
            IEnumerable<string> terminalIds)
            : base(AdminTags.NewAdminShare)
        {
            ShareAdminId = shareAdminId;
            ReceiveAdminId = receiveAdminId;

            AddMessage(AdminTags.ShareAdminId, new StringElement(ShareAdminId));
            AddMessage(AdminTags.ReceiveAdminId, new StringElement(ReceiveAdminId));

            // The input is copied once into a list, and the loop below reads that copy, so a lazy
            // sequence is enumerated only once; a null collection throws here.
            OrganizationIds = new List<string>(organizationIds.ToList());

            var organizationIdsList = new ListElement();
            // For example, organization ids "o1" and "o2" give an OrganizationIds list element
            // holding two OrganizationId string entries, in that order.
            foreach (var organizationId in OrganizationIds)
            {
                organizationIdsList.AddMessage(AdminTags.OrganizationId, new StringElement(organizationId));
            }

            AddMessage(AdminTags.OrganizationIds, organizationIdsList);

            TerminalIds = new List<string>(terminalIds.ToList());

            var terminalIdsList = new ListElement();
            foreach (var terminalId in TerminalIds)
            {
                terminalIdsList.AddMessage(AdminTags.TerminalId, new StringElement(terminalId));
            }

            AddMessage(AdminTags.TerminalIds, terminalIdsList);
        }

        protected NewAdminShareRequest(Message message) : base(message)
        {
            ShareAdminId = GetElement<StringElement>(AdminTags.ShareAdminId).Value;
            ReceiveAdminId = GetElement<StringElement>(AdminTags.ReceiveAdminId).Value;

            // Each list entry is cast to StringElement, so an entry of another element type makes
            // decoding throw.
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(
                x => ((StringElement)x.Element).Value).ToArray());

            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(
                x => ((StringElement)x.Element).Value).ToArray());
        }

        public static NewAdminShareRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.NewAdminShare)
            {
                return new NewAdminShareRequest(message);
            }
            return null;
        }
    }
}
