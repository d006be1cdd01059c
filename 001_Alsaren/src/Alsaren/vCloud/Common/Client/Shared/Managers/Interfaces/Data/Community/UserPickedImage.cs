namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community
{
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

    /// <summary>
    /// The user picked image data.
    /// </summary>
    internal class UserPickedImage : IFileStorage
    {
        /// <inheritdoc/>
        public UserPickedImage(string id, string originalImagePath, string chatTableId)
        {
            // Only the id, the original path and the chat table id are set here. The new-image and
            // preview paths, both absolute and relative, stay null until assigned later. Consumers
            // should expect null until that processing has run.
            this.Id = id;
            this.OriginalImagePath = originalImagePath;
            this.ChatTableId = chatTableId;
        }

        /// <summary>
        /// Gets the id of the ChatTable
        /// </summary>
        public string ChatTableId { get; }

        /// <summary>
        /// Gets the original image path.
        /// </summary>
        public string OriginalImagePath { get; }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public string AbsoluteNewImagePath { get; set; }

        /// <inheritdoc/>
        public string RelativeNewImagePath { get; set; }

        /// <inheritdoc/>
        public string AbsolutePreviewImagePath { get; set; }

        /// <inheritdoc/>
        public string RelativePreviewImagePath { get; set; }
    }
}
