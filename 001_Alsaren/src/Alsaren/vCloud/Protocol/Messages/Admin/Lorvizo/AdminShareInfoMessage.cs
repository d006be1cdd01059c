/*
 * Describes one admin share record, built either from values to send or from a received message.
 * The public constructor stores each scalar both in a property and as a tagged element, and wraps
 * the organization and terminal messages into two list elements. The private constructor, reached
 * through Convert, reads the same tags back and converts each list entry into its typed message.
 * Both directions must use the same tags; for example, AdminName travels under
 * AdminTags.AccountName, not under a name tag.
 */
namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alsaren.IUS.Common.Transfer;
    using Alsaren.vCloud.Protocol.Messages.Common;

    internal class AdminShareInfoMessage : DictionaryMessage
    {


        public string Id { get; }

        public string AdminId { get; }

        public string AdminName { get; }

        public DateTime CreateTime { get; }

        public IReadOnlyList<OrganBaseInfoMessage> ShareOrganizations { get; }

        public IReadOnlyList<TerminalBaseInfoMessage> ShareTerminals { get; }

        public AdminShareInfoMessage(
            string id,
            string adminId,
            DateTime createTime,
            string adminName,
            IEnumerable<OrganBaseInfoMessage> organizationInfoMessages,
            IEnumerable<TerminalBaseInfoMessage> terminalInfoMessages)
            : base(AdminTags.AdminShare)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));

            AdminId = adminId;
            AddMessage(AdminTags.AdminId, new StringElement(adminId));

            AdminName = adminName;
            AddMessage(AdminTags.AccountName, new StringElement(adminName));

            CreateTime = createTime;
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));

            // Each sequence is materialized once with ToList before its items are appended. An
            // empty input still yields a list element under its tag, because AddMessage is called
            // in every case.
            var organizations = organizationInfoMessages.ToList();
            var organizationList = new ListElement();
            foreach (var message in organizations)
            {
                organizationList.AddMessage(message);
            }

            AddMessage(AdminTags.Organizations, organizationList);

            var terminals = terminalInfoMessages.ToList();
            var terminalList = new ListElement();
            foreach (var message in terminals)
            {
                terminalList.AddMessage(message);
            }

            AddMessage(AdminTags.Terminals, terminalList);
        }

        private AdminShareInfoMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            AdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
            AdminName = GetElement<StringElement>(AdminTags.AccountName).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            // Each list entry is passed to the matching Convert method and the results are copied
            // into arrays, so the read-only lists keep the order of the entries in the list
            // element.
            ShareTerminals = GetElement<ListElement>(AdminTags.Terminals).Value.Select(TerminalBaseInfoMessage.Convert)
                .ToArray();
            ShareOrganizations =
                GetElement<ListElement>(AdminTags.Organizations).Value.Select(OrganBaseInfoMessage.Convert).ToArray();
        }

        public static AdminShareInfoMessage Convert(Message message)
        {
            // Returns null rather than throwing when the tag is not AdminShare, so the caller must
            // check the result.
            return message.Tag != AdminTags.AdminShare ? null : new AdminShareInfoMessage(message);
        }

    }
}
