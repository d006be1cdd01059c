/*
 * Describes one application by id, name and description as a message tagged Application. The
 * values are written into the base dictionary when the message is built from them, and read back
 * when Convert accepts a received Message with that tag; any other tag gives null.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ApplicationInfoMessage : DictionaryMessage
    {
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }

        public ApplicationInfoMessage(string id, string name, string description)
            : base(AdminTags.Application)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
            Description = description;
            // The description is stored under the ApplyDescription key, and decoding reads that
            // same key.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
        }

        private ApplicationInfoMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
        }

        public static new ApplicationInfoMessage Convert(Message message)
        {
            if (message.Tag != AdminTags.Application) return null;
            return new ApplicationInfoMessage(message);
        }
    }
}
