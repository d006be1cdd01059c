namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// Image data after downloading.
    /// </summary>
    public class ImageDownloadData : DownloadDataBase
    {
        /// <inheritdoc/>
        public ImageDownloadData(string chatTableId, string tokenId, byte[] data)
            : base(chatTableId, tokenId, data)
        {
        }
    }
}
