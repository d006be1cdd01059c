namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    /// <summary>
    /// The audio data after downloading.
    /// </summary>
    public class AudioDownloadData : DownloadDataBase
    {
        /// <inheritdoc/>
        public AudioDownloadData(string chatTableId, string tokenId, byte[] data)
            : base(chatTableId, tokenId, data)
        {
        }
    }
}
