namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

    /// <summary>
    /// The base class of the data which will be downloaded.
    /// </summary>
    public class DownloadDataBase : IFileStorage
    {
        /// <inheritdoc/>
        public string ChatTableId { get; }

        /// <inheritdoc/>
        public string Id { get; }

        /// <summary>
        /// Gets the downloaded data.
        /// </summary>
        public byte[] Data { get; }

        /// <inheritdoc/>
        public DownloadDataBase(string chatTableId, string tokenId, byte[] data)
        {
            // The token id passed in becomes Id for IFileStorage, so downloads are keyed by file
            // token. The byte array is kept as the same reference and not copied, so changes made
            // by the caller show through Data.
            this.ChatTableId = chatTableId;
            this.Id = tokenId;
            this.Data = data;
        }
    }
}
