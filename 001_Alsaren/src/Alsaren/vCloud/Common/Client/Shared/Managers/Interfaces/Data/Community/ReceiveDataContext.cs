namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    using Alsaren.IUS.Common.Utilities.Executors;

    /// <summary>
    /// The context to receive remote file.
    /// </summary>
    public class ReceiveDataContext : IIdContext
    {
        /// <summary>
        /// Gets id of the application layer which is attached to the image or audio.
        /// </summary>
        public string ChatTableId { get; }

        /// <summary>
        /// Gets the file token.
        /// </summary>
        public string Token { get; }

        /// <summary>
        /// Gets id of the Transfer Layer to indicate the file.
        /// </summary>
        public TransferId TransferId { get; }

        /// <inheritdoc/>
        public string Id { get; }

        /// <summary>
        /// Gets the type data to download.
        /// </summary>
        public DownloadDataType DataType { get; }

        /// <inheritdoc/>
        public ReceiveDataContext(TransferId transferId, string messageId, string chatTableId, string token, DownloadDataType dataType)
        {
            // The message id becomes Id for IIdContext, while the file token is kept separately in
            // Token. Two contexts for the same message therefore share an Id even when their
            // tokens differ. TransferId identifies the file at the transfer layer, and ChatTableId
            // identifies it at the application layer.
            this.TransferId = transferId;
            this.Id = messageId;
            this.ChatTableId = chatTableId;
            this.Token = token;
            this.DataType = dataType;
        }
    }
}
