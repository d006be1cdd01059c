/*
 * Asks for an after-sales user's info by user id. The id is written under the account UserId tag,
 * not an AfterSales tag, and is read back from that same tag when a received message is converted.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindAfterSalesUserInfoRequest : DictionaryMessage
    {
        public string UserId { get; }

        public FindAfterSalesUserInfoRequest(string userId)
            : base(AfterSalesTags.FindUserInfoRequest)
        {
            this.UserId = userId;
            this.AddMessage(AccountTags.UserId, (IElement)new StringElement(userId));
        }

        protected FindAfterSalesUserInfoRequest(Message message)
            : base(message)
        {
            this.UserId = this.GetElement<StringElement>(AccountTags.UserId).Value;
        }

        public static FindAfterSalesUserInfoRequest Convert(Message message)
        {
            // Null for any other tag.
            return message.Tag != AfterSalesTags.FindUserInfoRequest ? null : new FindAfterSalesUserInfoRequest(message);
        }
    }
}
