/*
 * Resizes raw bitmap data of a given size and format into a destination NativeBitmap.
 */
using System;

namespace Alsaren.Render
{
    public interface IBitmapTransform
    {
        void Resize(IntPtr bitmapData, int width, int height, NativeBitmap.PixelFormat pixelFormat, NativeBitmap dstBitmap);
    }
}
