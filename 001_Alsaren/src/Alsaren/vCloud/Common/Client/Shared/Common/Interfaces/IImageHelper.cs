using System;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Image helper for loading, thumbnailing and compressing images from file paths; dispose it
    /// when done.
    /// </summary>
    public interface IImageHelper : IDisposable
    {
        byte[] LoadGalleryImage(string imagePath);

        /// <summary>
        /// Returns the thumbnail bytes instead of writing them to a file.
        /// </summary>
        byte[] CreateImageThumbnail(string imagePath, int width, int height, bool keepAspectRatio);

        /// <summary>
        /// Writes the thumbnail to previewImagePath instead of returning bytes.
        /// </summary>
        void CreateImageThumbnail(string imagePath, string previewImagePath, int width, int height,bool keepAspectRatio);

        /// <summary>
        /// Quality and the maximum size limit the output; isAlbum is off unless set.
        /// </summary>
        byte[] CompressImage(string imagePath, int quality, int maxWidth, int maxHeight, bool isAlbum = false);

        /// <summary>
        /// Writes the image to path; true only when it was written.
        /// </summary>
        bool StoreImageToLocal(byte[] image, string path = "");
    }
}
