/*
 * Asks for one account's information: the id is written under LorvizoTags.RdAccountId with the
 * AccountTags.FindUser tag. The protected constructor reads it back, and Convert calls that
 * constructor only when the tag matches, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class GetAccountInfoRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public GetAccountInfoRequest(string userId)
            : base(AccountTags.FindUser)
        {
            AccountId = userId;

            AddMessage(LorvizoTags.RdAccountId, new StringElement(userId));
        }

        protected GetAccountInfoRequest(Message message)
            : base(message)
        {
            AccountId = GetElement<StringElement>(LorvizoTags.RdAccountId).Value;
        }

        public static GetAccountInfoRequest Convert(Message message)
        {
            if (message.Tag == AccountTags.FindUser)
            {
                return new GetAccountInfoRequest(message);
            }

            return null;
        }
    }
}
