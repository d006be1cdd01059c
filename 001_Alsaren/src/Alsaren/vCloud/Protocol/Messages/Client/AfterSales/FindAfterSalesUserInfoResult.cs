/*
 * Carries the user type found for an after-sales user. It is sent as the enum's integer value
 * under the account UserType tag and cast back on receipt.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindAfterSalesUserInfoResult : DictionaryMessage
    {
        public AfterSalesUserType UserType { get; }

        public FindAfterSalesUserInfoResult(AfterSalesUserType userType)
            : base(AfterSalesTags.FindUserInfoResult)
        {
            this.UserType = userType;
            this.AddMessage(AccountTags.UserType, (IElement)new IntegerElement((int)userType));
        }

        protected FindAfterSalesUserInfoResult(Message message)
            : base(message)
        {
            // The cast accepts any integer, so a value with no matching AfterSalesUserType member
            // comes through unchecked.
            this.UserType = (AfterSalesUserType)this.GetElement<IntegerElement>(AccountTags.UserType).Value;
        }

        public static FindAfterSalesUserInfoResult Convert(Message message)
        {
            return message.Tag != AfterSalesTags.FindUserInfoResult ? null : new FindAfterSalesUserInfoResult(message);
        }
    }
}
