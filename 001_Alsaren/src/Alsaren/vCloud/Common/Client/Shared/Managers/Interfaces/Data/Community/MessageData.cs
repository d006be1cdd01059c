namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// The transfer data of the measurement result.
    /// </summary>
    public class MessageData
    {
        /// <summary>
        /// Gets id of the transfer data.
        /// </summary>
        public TransferId TransferId { get; }

        /// <summary>
        /// Gets the status of the transfer.
        /// </summary>
        public MessageStatus Status { get; }

        /// <inheritdoc/>
        public MessageData(TransferId transferId, MessageStatus status)
        {
            // Both values are stored as given. The status belongs to the one transfer named by
            // TransferId, so it does not describe any other transfer.
            this.TransferId = transferId;
            this.Status = status;
        }
    }
}
