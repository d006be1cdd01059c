using System.IO;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Builds QR code images.
    /// </summary>
    public interface IQrCodeImageCreator
    {
        /// <summary>
        /// Create QR code image file.
        /// </summary>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <param name="content">QR code content</param>
        /// <returns>Stream of image</returns>
        Stream CreateImage(int width, int height, string content);

        /// <summary>
        /// Writes a QR code image of text to the file savePath.
        /// </summary>
        void CreateQrCodeImage(string text, string savePath);
    }
}
