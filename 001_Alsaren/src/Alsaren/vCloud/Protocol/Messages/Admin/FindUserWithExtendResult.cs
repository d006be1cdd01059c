/*
 * Wraps one extended user message in a result tagged AdminTags.FindUserWithExtendResult; the
 * reading constructor looks it up under AdminTags.UserInfoWithExtend, so the embedded message must
 * be stored under that tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    class FindUserWithExtendResult : DictionaryMessage
    {
        public UserWithExtendMessage UserInfoMessage { get; }


        public FindUserWithExtendResult(UserWithExtendMessage userInfo) : base(AdminTags.FindUserWithExtendResult)
        {
            UserInfoMessage = userInfo;
            AddMessage(UserInfoMessage);
        }

        public FindUserWithExtendResult(Message message) : base(message)
        {
            // UserInfoMessage is whatever UserWithExtendMessage.Convert returns for that
            // sub-message.
            UserInfoMessage = UserWithExtendMessage.Convert(GetMessage(AdminTags.UserInfoWithExtend));
        }

        public new static FindUserWithExtendResult Convert(Message message)
        {
            return (message.Tag != AdminTags.FindUserWithExtendResult) ? null : new FindUserWithExtendResult(message);
        }
    }
}
