/*
 * Region checking and copying helpers for NativeArray, used by the image transformer. CheckRoi
 * rejects a region that is invalid or extends past the image, and the copy methods resize the
 * destination to fit before writing.
 */
using System;
using System.Runtime.CompilerServices;
using Alsaren.DataManager.Memory;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render
{
    public static class NativeArrayExtensions
    {
        internal static void CheckRoi(IntSize size, IntRect roi)
        {
            // A region ending exactly at the width or height is allowed. With width 10, left 6
            // with width 4 passes, but left 6 with width 5 throws.
            if (!roi.IsValid() || roi.Left>size.Width || roi.Left+roi.Width>size.Width ||
                roi.Top>size.Height || roi.Top+roi.Height>size.Height)
            {
                throw new ArgumentException("the roi is un correct");
            }
        }

        public static void CopyTo(this NativeArray src, NativeArray dst)
        {
           
            var len = src.Length;
            // dst is resized only when the lengths differ, so afterwards its length matches src.
            if (len != dst.Length)
            {
                dst.Resize(len);
            }
            IntPtr destination = dst.Start;
            IntPtr source = src.Start;
            NativeMemory.Copy(destination, source, len);
        }
        public static void CopyTo(this NativeArray src, NativeArray dst, IntSize srcSize, IntRect roi,int bytesPerPixel)
        {
            CheckRoi(srcSize,roi);
            // A region the size of the whole image is copied in one block.
            if (srcSize.Width == roi.Width && srcSize.Height == roi.Height)
            {
                src.CopyTo(dst);
                return;
            }
            var left = roi.X;
            var top = roi.Y;
            var bottom = roi.Bottom;
            var width = roi.Width;
            var height = roi.Height;
            var dataLength = width * height * bytesPerPixel;
            dst.Resize(dataLength);
            for (var y = top; y < bottom; y++)
            {
                var dstOffset = (y - top) * width;
                // Copies one region row per pass: destination row y-top takes width*bytesPerPixel
                // bytes from source pixel y*srcSize.Width+left.
                NativeMemory.Copy(dst.Address(dstOffset*bytesPerPixel), src.Address((y * srcSize.Width + left)*bytesPerPixel), width*bytesPerPixel);

            }
        }
    }
}
