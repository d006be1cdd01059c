/*
 * A reduced organization message carrying only an id, a description and a name. It uses the same
 * AdminTags.Organization tag as OrganizationMessage and the same keys for those three fields. Its
 * parser reads just those three tags, so converting a full organization message with it yields
 * those fields and ignores the rest. Convert returns null for other tags.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class OrganizationNoExpandMessage : DictionaryMessage
    {
        /// <summary>
        /// As with OrganizationMessage.Id, the setter updates only the property, not the
        /// OrganizationId element added in the constructor.
        /// </summary>
        public string Id { get; set; }

        public string Description { get; }

        public string Name { get; }

        public OrganizationNoExpandMessage(string id, string description, string name)
            : base(AdminTags.Organization)
        {
            Id = id;
            Description = description;
            Name = name;

            // The keys match those OrganizationMessage writes for the same three fields, which
            // lets either class read them.
            AddMessage(AdminTags.OrganizationId, new StringElement(Id));
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            AddMessage(AdminTags.Name, new StringElement(name));
        }

        private OrganizationNoExpandMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.OrganizationId).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static OrganizationNoExpandMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.Organization) return null;
            return new OrganizationNoExpandMessage(message);
        }
    }
}
