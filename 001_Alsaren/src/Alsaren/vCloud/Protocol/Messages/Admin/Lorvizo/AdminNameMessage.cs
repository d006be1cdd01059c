/*
 * Carries one admin's ID and name as a DictionaryMessage tagged AdminTags.AdminInfo. The public
 * constructor writes both values as string elements under AdminTags.ID and AdminTags.Name. Convert
 * returns null for any other tag; for a matching tag, the private constructor reads the same two
 * tags back into the properties.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    internal class AdminNameMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }

        public AdminNameMessage(string name, string id) : base(AdminTags.AdminInfo)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
        }

        private AdminNameMessage(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static AdminNameMessage Convert(Message message)
        {
            return message.Tag != AdminTags.AdminInfo ? null : new AdminNameMessage(message);
        }
    }
}
