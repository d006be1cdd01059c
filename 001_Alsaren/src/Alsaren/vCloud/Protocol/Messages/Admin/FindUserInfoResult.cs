/*
 * Wraps one user-info message as the payload of a result tagged AdminTags.FindUserInfoResult. The
 * sending constructor embeds the given message, and the reading constructor unwraps it from the
 * sub-message stored under AdminTags.UserInfo, so both sides must agree on that tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindUserInfoResult : DictionaryMessage
    {
        public UserInfoMessage UserInfoMessage { get; }


        public FindUserInfoResult(UserInfoMessage userInfo) : base(AdminTags.FindUserInfoResult)
        {
            UserInfoMessage = userInfo;
            AddMessage(UserInfoMessage);
        }

        public FindUserInfoResult(Message message) : base(message)
        {
            UserInfoMessage = UserInfoMessage.Convert(GetMessage(AdminTags.UserInfo));
        }

        public new static FindUserInfoResult Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserInfoResult) ? null : new FindUserInfoResult(message);
        }
    }
}
