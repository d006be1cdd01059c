/*
 * Carries a user group's Id, name and description for an edit. Each is written as a string element
 * under its own tag and read back by the private message constructor that Convert uses after
 * checking the tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyUserGroupRequest : DictionaryMessage
    {
        public string Id { get; }
        /// <summary>
        /// 获取用户组名。
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// 获取用户组描述。
        /// </summary>
        public string Description { get; }

        public ModifyUserGroupRequest(string id, string name, string description) : base(AdminTags.ModifyUserGroupRequest)
        {
            Id = id;
            // The Id goes under AdminTags.ID and the description under AdminTags.ApplyDescription;
            // the reader must use the same tags, and since it looks each one up by tag, the order
            // of adding does not matter.
            AddMessage(AdminTags.ID, new StringElement(id));
            Description = description;
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));

        }

        private ModifyUserGroupRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;

        }

        public new static ModifyUserGroupRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyUserGroupRequest ? null : new ModifyUserGroupRequest(message);
        }
    }
}
