/*
 * Wraps a request naming one user group. Its id travels under the UserGroupId tag: the public
 * constructor writes it and the private constructor reads it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindGroupUsersRequest : DictionaryMessage
    {
        public string UserGroupId { get; }
        public FindGroupUsersRequest(string userGroupId)
            : base(AdminTags.FindGroupUsersRequest)
        {
            UserGroupId = userGroupId;
            AddMessage(AdminTags.UserGroupId, new StringElement(userGroupId));
        }
        FindGroupUsersRequest(Message message)
            : base(message)
        {
            UserGroupId = GetElement<StringElement>(AdminTags.UserGroupId).Value;
        }
        public static FindGroupUsersRequest Convert(Message message)
        {
            // Any other tag yields null instead of an exception, so the private constructor only
            // ever parses a matching message.
            if (message.Tag != AdminTags.FindGroupUsersRequest) return null;
            return new FindGroupUsersRequest(message);
        }
    }
}
