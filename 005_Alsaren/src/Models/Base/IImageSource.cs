using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Common interface for bitmap-type images
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public interface IImageSource
    {
        /// <summary>
        /// Content serves as the image source holder (may be realized by Wpf image or Direct3D image)
        /// </summary>
        object Control { get; }
      
        /// <summary>
        /// Width of the image
        /// </summary>
        double Width   { get; }

        /// <summary>
        /// Height of the image
        /// </summary>
        double Height  { get; }

        /// <summary>
        /// Integer pixel size, beside the double Width and Height.
        /// </summary>
        IntSize Size { get; }

        /// <summary>
        /// freeze the bitmap
        /// </summary>
        void Freeze();
    }
}
