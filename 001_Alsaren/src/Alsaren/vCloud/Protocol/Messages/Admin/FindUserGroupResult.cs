/*
 * Returns one user-group message nested in the result; the receiving constructor extracts it and
 * converts it back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindUserGroupResult : DictionaryMessage
    {
        public UserGroupInfoMessage UserGroupInfoMessage { get; }
        public FindUserGroupResult(UserGroupInfoMessage userGroupInfoMessage)
            : base(AdminTags.FindUserGroupResult)
        {
            UserGroupInfoMessage = userGroupInfoMessage;
            // Added without a key, while reading fetches it under AdminTags.UserGroupInfo, so
            // those must agree.
            AddMessage(userGroupInfoMessage);
        }
        public FindUserGroupResult(Message message)
            : base(message)
        {
            // The full namespace path names the type, not the same-named property.
            UserGroupInfoMessage = Alsaren.vCloud.Protocol.Messages.Admin.UserGroupInfoMessage.Convert(GetMessage(AdminTags.UserGroupInfo));
        }
        public static FindUserGroupResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindUserGroupResult) return null;
            return new FindUserGroupResult(message);
        }
    }
}
