using System;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render;

/// <summary>
/// Interface for the ImageTransformer class.
/// </summary>
public interface IImageTransformer
{
    /// <summary>
    /// Resizes a byte array representing a image. NN interpolation only supported at the moment.
    /// </summary>
    /// <param name="src">The source and must be larger than the same area of the dst byte array.</param>
    /// <param name="dst">The destination.</param>
    /// <param name="srcSize">Size of the source.</param>
    /// <param name="dstSize">Size of the dst.</param>
    /// <param name="bytesPerPixel">Number byte for each color channel of a pixel.</param>
    /// <param name="interpolation">The wanted interpolation method.</param>
    void Resize(NativeArray src,
        NativeArray dst,
        IntSize srcSize,
        IntSize dstSize,
        InterpolationEnum interpolation = InterpolationEnum.NearestNeighbor,
        int bytesPerPixel = 1);

    /// <summary>
    /// Crops a byte array representing a image.
    /// </summary>
    /// <param name="src">The source.</param>
    /// <param name="dst">The destination.</param>
    /// <param name="srcSize">Size of the source.</param>
    /// <param name="roi">The roi.</param>
    /// <param name="bytesPerPixel">Number byte for each color channel of a pixel.</param>
    void Crop(NativeArray src,
              NativeArray dst,
              IntSize srcSize,
              IntRect roi,
              int bytesPerPixel = 1);

    /// <summary>
    /// Flips the whole image; the vertical and lateral flags can be combined.
    /// </summary>
    void Reverse(NativeArray src,
                 NativeArray dst,
                 IntSize srcSize,
                 bool verticalReverse,
                 bool lateralReverse,
                 int bytesPerPixel = 1);

    /// <summary>
    /// Flips only the roi part of the image.
    /// </summary>
    void Reverse(NativeArray src,
                 NativeArray dst,
                 IntSize srcSize,
                 IntRect roi,
                 bool verticalReverse,
                 bool lateralReverse,
                 int bytesPerPixel = 1);

    /// <summary>
    /// Draw a image from a data array.
    /// </summary>
    /// <param name="bitmap">The bitmap to draw a image into.</param>
    /// <param name="data">The image data.</param>
    /// <param name="roi">Area of the image to the drawn.</param>
    /// <param name="colorMap">The color map to use when map from value to color. The padding functionality needs room for 256 more entries of the normal size. Example (32 bit color) 252*4+256*4. Why the extra padding, for speed!</param>
    /// <param name="colorMapFilter">Func&lt;int, int, int, int&gt; (x, y, linearInterpolationBetweenCurve, colorMapIndex) => original colorMapIndex returned or if 0 then black (background), if >= 253 white</param>
    void DrawImage(BitmapInfo bitmap, NativeArray data, IntRect roi, IntPtr colorMap, ColorMapFilter? colorMapFilter = null);
}
