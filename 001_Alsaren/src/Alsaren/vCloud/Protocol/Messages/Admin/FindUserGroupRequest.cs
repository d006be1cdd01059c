/*
 * Requests a single user group. The id goes under the generic ID tag, not UserGroupId, on both the
 * writing and reading sides.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserGroupRequest : DictionaryMessage
    {
        public string UserGroupId { get; }
        public FindUserGroupRequest(string id)
            : base(AdminTags.FindUserGroupRequest)
        {
            UserGroupId = id;
            AddMessage(AdminTags.ID, new StringElement(id));
        }
        FindUserGroupRequest(Message message)
            : base(message)
        {
            UserGroupId = GetElement<StringElement>(AdminTags.ID).Value;
        }
        public static FindUserGroupRequest Convert(Message message)
        {
            // Yields null for any other tag.
            if (message.Tag != AdminTags.FindUserGroupRequest) return null;
            return new FindUserGroupRequest(message);
        }
    }
}
