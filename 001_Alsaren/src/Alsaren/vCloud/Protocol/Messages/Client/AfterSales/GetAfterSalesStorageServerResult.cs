/*
 * Returns a storage server URL as a single string under the StorageServerUrl tag. The message
 * constructor reads it back, and Convert accepts only messages tagged GetStorageServerResult,
 * returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Client.AfterSales
{
    internal class GetAfterSalesStorageServerResult : DictionaryMessage
    {
        public string ServerUrl { get; }

        public GetAfterSalesStorageServerResult(string serverUrl)
            : base(AfterSalesTags.GetStorageServerResult)
        {
            // The property and the element come from the same argument, so they match on the
            // sending side.
            this.ServerUrl = serverUrl;
            this.AddMessage(AfterSalesTags.StorageServerUrl, (IElement)new StringElement(serverUrl));
        }

        public GetAfterSalesStorageServerResult(Message message)
            : base(message)
        {
            this.ServerUrl = this.GetElement<StringElement>(AfterSalesTags.StorageServerUrl).Value;
        }

        public static GetAfterSalesStorageServerResult Convert(Message message)
        {
            return message.Tag != AfterSalesTags.GetStorageServerResult ? null : new GetAfterSalesStorageServerResult(message);
        }
    }
}
