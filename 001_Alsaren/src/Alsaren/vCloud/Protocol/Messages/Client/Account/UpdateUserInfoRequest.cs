/*
 * Asks to update a user's profile by wrapping a nested UserMessage under the
 * AccountTags.UpdateUserInfo tag. The public constructor builds that UserMessage from its
 * arguments and adds it. The private Message constructor fetches it back, and Convert returns null
 * for any other tag.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class UpdateUserInfoRequest : DictionaryMessage
    {
        public UserMessage User { get; }

        public UpdateUserInfoRequest(string userId, string nickName, GenderType genderType, string region,
            string hospital, string department)
            : base(AccountTags.UpdateUserInfo)
        {
            User = new UserMessage(userId, nickName, genderType, region, hospital, department);

            // The nested message is added without an explicit tag, but reading looks it up by
            // AccountTags.UserInfo, the tag UserMessage is built with.
            AddMessage(User);
        }

        UpdateUserInfoRequest(Message message)
            : base(message)
        {
            // UserMessage.Convert returns null unless the nested message carries
            // AccountTags.UserInfo, so User can be null.
            User = UserMessage.Convert(GetMessage(AccountTags.UserInfo));
        }

        public static UpdateUserInfoRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.UpdateUserInfo)
            {
                return null;
            }

            return new UpdateUserInfoRequest(message);
        }
    }
}
