namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

    /// <summary>
    /// The user record audio data.
    /// </summary>
    internal class UserRecordAudio : IFileStorage
    {
        /// <inheritdoc/>
        public UserRecordAudio(string id, string originalAudioPath, string chatTableId)
        {
            // Only the id, source path and chat table id are fixed here. The absolute and relative
            // paths start as null and stay settable, so code reading them before they are filled
            // in gets null.
            this.Id = id;
            this.OriginalAudioPath = originalAudioPath;
            this.ChatTableId = chatTableId;
        }

        /// <summary>
        /// Gets the id of the ChatTable
        /// </summary>
        public string ChatTableId { get; }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public string OriginalAudioPath { get; }

        /// <inheritdoc/>
        public string AbsoluteAudioPath { get; set; }

        /// <inheritdoc/>
        public string RelativeAudioPath { get; set; }
    }
}
