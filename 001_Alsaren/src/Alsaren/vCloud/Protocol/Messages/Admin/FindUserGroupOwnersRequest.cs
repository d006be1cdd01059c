/*
 * Requests the owners of one user group, keyed by its id under the UserGroupId tag on both the
 * writing and reading sides.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserGroupOwnersRequest : DictionaryMessage
    {
        public string UserGroupId { get; }
        public FindUserGroupOwnersRequest(string userGroupId)
            : base(AdminTags.FindUserGroupOwnersRequest)
        {
            UserGroupId = userGroupId;
            AddMessage(AdminTags.UserGroupId, new StringElement(userGroupId));
        }
        FindUserGroupOwnersRequest(Message message)
            : base(message)
        {
            UserGroupId = GetElement<StringElement>(AdminTags.UserGroupId).Value;
        }
        public static FindUserGroupOwnersRequest Convert(Message message)
        {
            // Returns null for a foreign tag, so the private constructor only parses a matching
            // message.
            if (message.Tag != AdminTags.FindUserGroupOwnersRequest) return null;
            return new FindUserGroupOwnersRequest(message);
        }
    }
}
