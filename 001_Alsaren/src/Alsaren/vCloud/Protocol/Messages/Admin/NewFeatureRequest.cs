/*
 * Describes a new feature to create: its name, its description, whether it is a default and
 * whether it is assigned to all users. Each property is set and written under its tag in pairs.
 * The private parsing constructor, reached through Convert, reads the same four tags back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewFeatureRequest : DictionaryMessage
    {
        public string Name { get;}

        public string Description { get; }

        public bool IsDefault { get; }

        public bool AssignToAllUsers { get; }

        public NewFeatureRequest(string name, string description, bool isDefault, bool assignToAllUsers)
            : base(AdminTags.NewFeatureRequest)
        {
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

            Description = description;
            // The description goes under AdminTags.ApplyDescription, the same key used by the
            // organization and user group messages, so the parser must read that tag.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            IsDefault = isDefault;
            AddMessage(AdminTags.IsDefault, new BoolElement(isDefault));

            AssignToAllUsers = assignToAllUsers;
            AddMessage(AdminTags.AssignToAllUsers, new BoolElement(assignToAllUsers));
        }

        private NewFeatureRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            // Both flags are written and read as BoolElement; the tag and element type must match
            // on both sides for the round trip to hold.
            IsDefault = GetElement<BoolElement>(AdminTags.IsDefault).Value;
            AssignToAllUsers = GetElement<BoolElement>(AdminTags.AssignToAllUsers).Value;
        }

        public static NewFeatureRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewFeatureRequest) return null;

            return new NewFeatureRequest(message);
        }
    }
}
