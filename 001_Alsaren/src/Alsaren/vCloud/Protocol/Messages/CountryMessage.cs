/*
 * Wraps a country record (id, description, name) as a dictionary message tagged
 * AdminTags.CountryMessage. The public constructor stores each value as a string element under its
 * tag, and Convert rebuilds an instance from a received Message by reading the same three tags
 * back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages
{
    class CountryMessage : DictionaryMessage
    {
        public string Id { get; set; }

        public string Description { get; }
        public string Name { get; }

        public CountryMessage(string id, string description, string name)
            : base(AdminTags.CountryMessage)
        {
            Id = id;
            Description = description;
            Name = name;

            AddMessage(AdminTags.ID, new StringElement(Id));
            AddMessage(AdminTags.ApplyDescription, new StringElement(Description));
            AddMessage(AdminTags.Name, new StringElement(name));
        }

        private CountryMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
        }

        public static CountryMessage Convert(Message message)
        {
            // Any other tag gives null, but this method catches nothing, so an exception thrown
            // while reading a matching message's elements reaches the caller.
            return message.Tag != AdminTags.CountryMessage ? null : new CountryMessage(message);
        }
    }
}
