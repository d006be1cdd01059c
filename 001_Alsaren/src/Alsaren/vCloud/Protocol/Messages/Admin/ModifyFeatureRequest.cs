/*
 * Carries the edited settings of an application feature: its Id, description, IsDefault and
 * AssignToAllUsers. Each value is kept in a property and written as an element under its own tag,
 * strings as StringElement and flags as BoolElement; the private message constructor reads the
 * same four tags back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class ModifyFeatureRequest : DictionaryMessage
    {
        public string Id { get; }
        /// <summary>
        /// 获取应用功能的描述。
        /// </summary>
        public string Description { get; }
        /// <summary>
        /// 获取系统初始默认分配的标识。
        /// </summary>
        public bool IsDefault { get; }
        /// <summary>
        /// 获取是否给所有用户分配的标示。
        /// </summary>
        public bool AssignToAllUsers { get; }

        public ModifyFeatureRequest(string id, string description, bool isDefault, bool assignToAllUsers) : base(AdminTags.ModifyFeatureRequest)
        {
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            Description = description;
            // The description travels under AdminTags.ApplyDescription, the same tag used for
            // descriptions in the organization and user group requests.
            AddMessage(AdminTags.ApplyDescription, new StringElement(description));
            IsDefault = isDefault;
            AddMessage(AdminTags.IsDefault, new BoolElement(isDefault));
            AssignToAllUsers = assignToAllUsers;
            AddMessage(AdminTags.AssignToAllUsers, new BoolElement(assignToAllUsers));
        }

        private ModifyFeatureRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            Description = GetElement<StringElement>(AdminTags.ApplyDescription).Value;
            // The order of reads does not matter, since each value is looked up by its tag.
            IsDefault = GetElement<BoolElement>(AdminTags.IsDefault).Value;
            AssignToAllUsers = GetElement<BoolElement>(AdminTags.AssignToAllUsers).Value;
        }

        public new static ModifyFeatureRequest Convert(Message message)
        {
            return message.Tag != AdminTags.ModifyFeatureRequest ? null : new ModifyFeatureRequest(message);
        }
    }
}
