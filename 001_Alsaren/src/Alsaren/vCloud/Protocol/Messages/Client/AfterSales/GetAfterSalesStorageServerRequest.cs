/*
 * Defines an empty request, identified only by its GetStorageServer tag; neither constructor adds
 * any elements.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class GetAfterSalesStorageServerRequest : DictionaryMessage
    {
        public GetAfterSalesStorageServerRequest()
            : base(AfterSalesTags.GetStorageServer)
        {
        }

        public GetAfterSalesStorageServerRequest(Message message)
            : base(message)
        {
        }

        public static GetAfterSalesStorageServerRequest Convert(Message message)
        {
            // Other tags give null.
            return message.Tag != AfterSalesTags.GetStorageServer ? null : new GetAfterSalesStorageServerRequest(message);
        }
    }
}
