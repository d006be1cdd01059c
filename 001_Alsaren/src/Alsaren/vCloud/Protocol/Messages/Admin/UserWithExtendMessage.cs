/*
 * Carries a user's id and name with two id lists, organizations and terminals, as a message tagged
 * UserInfoWithExtend. The public constructor writes the scalars as string elements and each array
 * as its own list element of tagged string entries. Convert checks the tag, and the private
 * constructor reads both lists back into read-only lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class UserWithExtendMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public IReadOnlyList<string> OrganizationIds { get; }
        public IReadOnlyList<string> TerminalIds { get; }

        public UserWithExtendMessage(string id,string name,string[] organizationIds,string[] terminalIds)
            : base(AdminTags.UserInfoWithExtend)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(Id));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
            // Both arrays are copied into new lists, and a null array for either makes the List
            // constructor throw ArgumentNullException.
            OrganizationIds=new List<string>(organizationIds);
            ListElement oids = new ListElement();
            foreach (var o in organizationIds)
            {
                // Organization entries use the OrganizationId tag inside an OrganizationIds list,
                // the same pair RemoveOrganizationRequest writes.
                oids.AddMessage(AdminTags.OrganizationId, new StringElement(o));
            }
            AddMessage(AdminTags.OrganizationIds, oids);
            TerminalIds = new List<string>(terminalIds);
            ListElement tids = new ListElement();
            foreach (var t in terminalIds)
            {
                tids.AddMessage(AdminTags.TerminalId, new StringElement(t));
            }
            AddMessage(AdminTags.TerminalIds, tids);
        }

        UserWithExtendMessage(Message message)
            :base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            // The two lists are decoded independently, so their lengths need not match. Each
            // entry's element must be a StringElement or the cast throws.
            OrganizationIds = new List<string>(GetElement<ListElement>(AdminTags.OrganizationIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
            TerminalIds = new List<string>(GetElement<ListElement>(AdminTags.TerminalIds).Value.Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        public static UserWithExtendMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.UserInfoWithExtend)
            {
                return null;
            }
            return new UserWithExtendMessage(message);
        }
    }
}
