/*
 * Transforms images stored in native byte arrays as row-major pixels with a given number of bytes
 * per pixel. Resize scales by nearest neighbour, Crop copies a checked region of interest, and
 * Reverse copies a region while flipping its rows, its columns or both. DrawImage maps one-byte
 * colour-map indices into a bitmap's back buffer. Region checks and plain copies go through
 * NativeArrayExtensions, and Resize, Crop and Reverse size the destination array themselves.
 */
using System;
using System.Runtime.CompilerServices;
using Alsaren.DataManager.Memory;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render
{
    public class ImageTransformer:IImageTransformer
    {
        
        public void Resize(NativeArray src, NativeArray dst, IntSize srcSize, IntSize dstSize,
            InterpolationEnum interpolation = InterpolationEnum.NearestNeighbor, int bytesPerPixel = 1)
        {
            // dst is resized before any other check, so it already has the new size even when the
            // interpolation mode is rejected.
            dst.Resize(dstSize.Width * dstSize.Height * bytesPerPixel);
            //目标和源大小相同，直接copy
            if (srcSize == dstSize)
            {
                // Equal sizes skip scaling; this copy resizes dst to src's length.
                src.CopyTo(dst);
                return;
            }
            switch (interpolation)
            {
                case InterpolationEnum.NearestNeighbor://邻近
                    ResizeByNearestNeighbor(src, srcSize, dst, dstSize,bytesPerPixel);
                    break;
                // Only nearest neighbour is handled; any other mode throws.
                default:
                    throw new ArgumentOutOfRangeException("interpolation", interpolation, string.Format("not support {0}:({1},{2})", nameof(interpolation), interpolation, (int)interpolation));
               

            }
        }

        public void Crop(NativeArray src, NativeArray dst, IntSize srcSize, IntRect roi,int bytesPerPixel = 1)
        {
            // Copies just the region's rows into dst, which is resized to roi width times height
            // times bytesPerPixel. A region covering the whole image is copied as one block.
            NativeArrayExtensions.CheckRoi(srcSize,roi);
            src.CopyTo(dst, srcSize, roi,bytesPerPixel);
        }

        public void Reverse(NativeArray src, NativeArray dst, IntSize srcSize, bool verticalReverse, bool lateralReverse,int bytesPerPixel = 1)
        {
            // Whole-image form: passes a region the size of the full source.
            Reverse(src,dst,srcSize,new IntRect(0,0,srcSize.Width,srcSize.Height),verticalReverse,lateralReverse,bytesPerPixel);
            
        }

        public unsafe void Reverse(NativeArray src, NativeArray dst, IntSize srcSize ,IntRect roi,bool verticalReverse, bool lateralReverse,int bytesPerPixel = 1)
        {
            NativeArrayExtensions.CheckRoi(srcSize,roi);
            var left = roi.X;
            var top = roi.Y;
            var bottom = roi.Bottom;
            var width = roi.Width;
            var height = roi.Height;
            // dst holds only the region and is zeroed before any pixel is written.
            dst.Resize(width * height*bytesPerPixel);
            NativeMemory.MemZero(dst.Start, dst.Length);
            //强制调用copy
            if (!verticalReverse && !lateralReverse)
            {
                NativeArrayExtensions.CopyTo(src, dst, srcSize, roi, bytesPerPixel);
                return;
            }
            var pInBuff = (byte*)src.Start;
            var pOutBuff = (byte*)dst.Start;

            //进行翻转功能

            for (int h = 0; h < height; ++h)
            {
                //当前行在输出数据中的偏移位置
                int curOuputLineStart = h * width;
                // Input row h starts at source row top+h, column left, counted in pixels. For
                // example, roi (2,1,3,2) in a 10-pixel-wide source starts output row 0 at source
                // pixel 12.
                int curInputLineStart = (h+top) * srcSize.Width + left;
                if (verticalReverse == true)
                {   //垂直翻转  当前行在输入数据中的偏移位置也是从底向上
                    // A vertical flip reads rows from bottom-1 upward. With the same roi, bottom
                    // is 3, so output row 0 reads source row 2 starting at pixel 22.
                    curInputLineStart = (bottom - h-1) * srcSize.Width +left;
                }
                
                for (int w = 0; w < width; ++w)
                {
                    for (int l = 0; l < bytesPerPixel; l++)
                    {
                        if(lateralReverse == false)
                        {
                            pOutBuff[(curOuputLineStart + w)*bytesPerPixel+l] = pInBuff[(curInputLineStart + w)*bytesPerPixel + l];
                        }
                        else if (lateralReverse == true)
                        {  //水平翻转是从右往左
                            // A horizontal flip reads the row right to left: output column w takes
                            // column width-1-w of the region.
                            pOutBuff[(curOuputLineStart + w) * bytesPerPixel + l] = pInBuff[(curInputLineStart + width - 1 - w) * bytesPerPixel + l];
                        }
                            
                        
                    }
                    
                }
            }

        }

        /// <summary>
        /// Used when DrawImage gets no filter, so every pixel's index is drawn.
        /// </summary>
        private static readonly ColorMapFilter DefaultColorMapFilter =
            (int x, int y, int colormapIndex) => ColorMapResultEnum.Success;
        /// <summary>
        /// data holds one byte per region pixel, each an index into colorMap, which holds 4 bytes
        /// per entry. The back buffer is addressed as 4 bytes per pixel in rows PixelWidth pixels
        /// wide. The filter decides for each pixel: Success writes the entry, Failed skips the
        /// pixel, ContinueNextLine skips the rest of the row, Finish stops drawing, and any other
        /// value throws.
        /// </summary>
        public unsafe void DrawImage(BitmapInfo bitmap , NativeArray data, IntRect roi, IntPtr colorMap, ColorMapFilter colorMapFilter = null)
        {
            // 怼边缘
            NativeArrayExtensions.CheckRoi(new IntSize(bitmap.PixelWidth, bitmap.PixelHeight), roi);
            if (colorMapFilter == null)
            {
                colorMapFilter = DefaultColorMapFilter;
            }
            var left = roi.Left;
            var right = roi.Right;
            var top = roi.Top;
            var bottom = roi.Bottom;

            var pTmpOutBuffer = (byte*)bitmap.BackBuffer.Start;
            var pTmpDataBuff = (byte*)data.Start;
            var pTemp = (byte*)colorMap;
           
            
            for (int j = top; j < bottom;  ++j)
            {   
               
                //遍历像素点
                for (int i = left; i < right; ++i)
                {   //这一个点在bitmap backbuff中的看一个位置
                    // Example: with PixelWidth 100 and roi left 10, top 5, width 20, pixel (12,7)
                    // is bitmap pixel 712, which occupies bytes 2848 to 2851. Its data index is
                    // (7-5)*20+(12-10) = 42.
                    var outputTmp = j * bitmap.PixelWidth + i ;
                    //data是一张图像按照ROI剪切后的，offset模拟出一个二位数组
                    var tmp = (j - top) * roi.Width + (i - left);
                    //由于dataBuff中存储的事colormap的索引值
                    var colormapIndex = pTmpDataBuff[tmp];
                    var result = colorMapFilter.Invoke(i, j, colormapIndex);
                    if (result == ColorMapResultEnum.Success)
                    {   //查表合成image
                        // The four colour-map bytes are copied in order, unchanged.
                        pTmpOutBuffer[outputTmp * 4    ] = pTemp[4 * colormapIndex];
                        pTmpOutBuffer[outputTmp * 4 + 1] = pTemp[4 * colormapIndex + 1];
                        pTmpOutBuffer[outputTmp * 4 + 2] = pTemp[4 * colormapIndex + 2];
                        pTmpOutBuffer[outputTmp * 4 + 3] = pTemp[4 * colormapIndex + 3];
                        continue;
                    }
                    if (result == ColorMapResultEnum.Failed)
                    {
                        continue;
                    }
                    if (result == ColorMapResultEnum.ContinueNextLine)
                    {
                        break;
                    }
                    if (result == ColorMapResultEnum.Finish)
                    {
                        return;
                    }
                    throw new ArgumentOutOfRangeException();
                }
            }
        }


        /// <summary>
        /// Each destination pixel copies the source pixel at its scaled, truncated coordinates.
        /// Column offsets are computed once per width: source width 4 and destination width 6 give
        /// rate 0.667 and source columns 0,0,1,2,2,3.
        /// </summary>
        private static void ResizeByNearestNeighbor(NativeArray source, IntSize srcSize, NativeArray dest, IntSize dstSize,int bytesPerPixel)
        {
            
            var rateX = Convert.ToSingle(srcSize.Width * 1.0 / dstSize.Width);
            var rateY = Convert.ToSingle(srcSize.Height * 1.0 / dstSize.Height);

            var offsetX = new int[dstSize.Width];
            for (int i = 0; i < offsetX.Length; i++)
                offsetX[i] = (int)(rateX * i);

            for (var dy = 0; dy < dstSize.Height; dy++)
            {
                // Row indices truncate the same way, so rows repeat when the image grows and are
                // skipped when it shrinks.
                var offsetY = (int)(rateY * dy);
                
                for (var dx = 0; dx < dstSize.Width; dx++)
                {
                    var curOffsetX = offsetX[dx];
                    // Offsets are counted in pixels and then scaled by bytesPerPixel, so every
                    // channel byte of the pixel is copied.
                    var srcOffset = (curOffsetX + offsetY * srcSize.Width)*bytesPerPixel;//输入图像像素点位置
                    var dstOffset = (dx + dy * dstSize.Width)*bytesPerPixel;//输出图像像素点位置
                    for (int i = 0; i < bytesPerPixel; i++)
                    {
                        dest[dstOffset+i] = source[srcOffset+i];
                    }
                    
                }
            }

        }
        private static void ResizeByBilinear(NativeArray source, IntSize srcSize, NativeArray dest, IntSize dstSize, int bytesPerPixel)
        {
            var rateX = Convert.ToSingle(srcSize.Width * 1.0 / dstSize.Width);
            var rateY = Convert.ToSingle(srcSize.Height * 1.0 / dstSize.Height);
            
            var offsetX = new int[dstSize.Width];//index
            var  arrDx=new float[dstSize.Width];//remainder

            for (int i = 0; i < offsetX.Length; i++)
            {
                var px = rateX * i;
                offsetX[i] = (int)px;
                arrDx[i] = px - offsetX[i];
            }
            
            for (var dy = 0; dy < dstSize.Height; dy++)
            {
                var py = dy * rateY;
                var iy = (int)py;
                var iy1 = iy + 1;
                if (iy1 >= srcSize.Height)
                {
                    iy1 = srcSize.Height - 1;
                }
                var dy1 = py - iy;
                for (var dx = 0; dx < dstSize.Width; dx++)
                {
                    var index0 = offsetX[dx];

                    var px = offsetX[dx];//像素点x
                    var dx1 = (float)px;
                    var ix = (int)px;
                    var ix1 = ix + 1;
                    if (ix1 >= srcSize.Width)
                    {
                        ix1 = srcSize.Width - 1;
                    }
                    var offsetSrc00 = ix + srcSize.Width * iy;
                    var offsetSrc01 = ix + srcSize.Width * iy1;
                    var offsetSrc10 = ix1 + srcSize.Width * iy;
                    var offsetSrc11 = ix1 + srcSize.Width * iy1;
                    var dstOffset = dx + dstSize.Width * dy;
                    var alpha00 = (1 - dx1) * (1 - dy1);
                    var alpha01 = dx1 * (1 - dy1);
                    var alpha10 = (1 - dx1) * dy1;
                    var alpha11 = dx1 * dy1;
                    for (int i = 0; i < bytesPerPixel; i++)
                    {
                        dest[dstOffset + i] = (byte) (source[offsetSrc00 + i] * alpha00 +
                                                  source[offsetSrc10 + i] * alpha01 +
                                                  source[offsetSrc01 + i] * alpha10 +
                                                  source[offsetSrc11 + i] * alpha11);
                    }

                }
            }
        }
        
    }
}
