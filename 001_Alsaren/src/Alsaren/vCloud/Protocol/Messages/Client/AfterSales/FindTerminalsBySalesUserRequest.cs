/*
 * Requests the terminals linked to a user id, sending the id under AfterSalesTags.UserId. Convert
 * checks the FindTerminalsRequest tag before the private constructor reads the id back.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class FindTerminalsBySalesUserRequest : DictionaryMessage
    {
        public string UserId { get; }

        public FindTerminalsBySalesUserRequest(string userId)
            : base(AfterSalesTags.FindTerminalsRequest)
        {
            this.UserId = userId;
            this.AddMessage(AfterSalesTags.UserId, (IElement)new StringElement(userId));
        }

        private FindTerminalsBySalesUserRequest(Message message)
            : base(message)
        {
            this.UserId = this.GetElement<StringElement>(AfterSalesTags.UserId).Value;
        }

        public static FindTerminalsBySalesUserRequest Convert(Message message)
        {
            // Returns null for any other tag, so callers must test the result before using it.
            return message.Tag != AfterSalesTags.FindTerminalsRequest ? null : new FindTerminalsBySalesUserRequest(message);
        }
    }
}
