/*
 * Asks to update visitor information, carrying an account id, a session id and a dynamic id under
 * the AccountTags tags of the same names, with the UpdateVisitorInfoRequest tag. The public
 * constructor writes the three strings. The private Message constructor reads them back and is
 * reached only through Convert, which returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    internal class UpdateVisitorInfoRequest : DictionaryMessage
    {
        public string AccountId { get; }
        public string SessionId { get; }
        public string DynamicId { get; }

        public UpdateVisitorInfoRequest(string accountId, string sessionId, string dynamicId)
            : base(AccountTags.UpdateVisitorInfoRequest)
        {
            AccountId = accountId;
            SessionId = sessionId;
            DynamicId = dynamicId;

            AddMessage(AccountTags.AccountId, new StringElement(AccountId));
            AddMessage(AccountTags.SessionId, new StringElement(SessionId));
            // DynamicId uses the same tag as in RemoveVisitorInfoRequest, so the two messages name
            // a visitor the same way.
            AddMessage(AccountTags.DynamicId, new StringElement(DynamicId));

        }

        UpdateVisitorInfoRequest(Message message)
            : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
            SessionId = GetElement<StringElement>(AccountTags.SessionId).Value;
            DynamicId = GetElement<StringElement>(AccountTags.DynamicId).Value;
        }

        public static UpdateVisitorInfoRequest Convert(Message message)
        {
            if (message.Tag == AccountTags.UpdateVisitorInfoRequest)
            {
                return new UpdateVisitorInfoRequest(message);
            }

            return null;
        }
    }
}
