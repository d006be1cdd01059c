/*
 * Extends IImageSource with pixel dimensions and ways to export the image as a file, a
 * NativeBitmap or a byte array, plus UniformRect to map a DRect.
 */
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Render;

namespace Alsaren.Models.Base
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public interface IBitmapSource : IImageSource
    {
        void SaveBitmapToFile(string filePath);
        NativeBitmap ToNativeBitmap();
        int PixelWidth { get; }
        int PixelHeight { get; }
        byte[] ToBytes();
        DRect UniformRect(DRect rect);
    }
}
