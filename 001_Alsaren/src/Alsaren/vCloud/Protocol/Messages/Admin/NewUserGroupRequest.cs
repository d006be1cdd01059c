/*
 * Carries the name, description and creating admin's id for a new user group. Each value is
 * assigned and written in pairs under AdminTags.Name, AdminTags.ApplyDescription and
 * AdminTags.AdminId. The private parsing constructor, reached through Convert, reads those three
 * tags back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class NewUserGroupRequest : DictionaryMessage
    {
        public string Name { get; }

        public string Description { get; }

        public string CreateAdminId { get; }

        public NewUserGroupRequest(string name, string description, string adminId)
            : base(AdminTags.NewUserGroupRequest)
        {
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

            Description = description;
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));

            CreateAdminId = adminId;
            // The adminId parameter is exposed as CreateAdminId and sent under AdminTags.AdminId,
            // not AdminTags.ID.
            AddMessage(AdminTags.AdminId, new StringElement(adminId));
        }

        private NewUserGroupRequest(Message message) : base(message)
        {
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            CreateAdminId = GetElement<StringElement>(AdminTags.AdminId).Value;
        }

        public static NewUserGroupRequest Convert(Message message)
        {
            if (message.Tag != AdminTags.NewUserGroupRequest) return null;

            return new NewUserGroupRequest(message);
        }
    }
}
