/*
 * Turns the current slice into outputs for callers: a measurement bitmap, or a downscaled
 * grayscale image written to disk together with normalized end-point coordinates. Both public
 * entry points call GetModelSlice first, so each output reflects the points passed in that call.
 * SaveImage picks a target size of 128, 256 or 512 per axis, derives integer downscale ratios from
 * _sliceWidth2N and _sliceHeight2N, fills a zeroed target buffer through GetDstImageByte and
 * CopyPixel, saves it, then refills _endPointList2DPolar using the same ratios.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Size = System.Drawing.Size;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.IO.Compression;
using System.Runtime.InteropServices;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public partial class SliceHelper
    {
        #region 3.1. 获取2d图像并保存 

        /// <summary>
        /// 获取测量平面的图像
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Bitmap Get2DMeasureImage(CefInputData data)
        {
            try
            {
                // Recomputes the slice for these points; on failure the measure slice is left
                // untouched.
                if (!GetModelSlice(data))
                {
                    Logger.WriteLineError("SliceHelper, Get2DMeasureImage GetModelSlice failed.");
                    return null;
                }

                var tempPonints2d = new List<Vector2I>();
                foreach (var point in data.PointsList)
                {
                    // Every input point, not only the triple chosen by GetBasePoint, is projected
                    // into the slice plane using the basis points set during GetModelSlice.
                    var temp = MathTools3D.Chang3DTo2D(point, _planeBasic3DPoints);

                    tempPonints2d.Add(temp);
                }

                if (!_modelMeasureSlice.SetMeasureSliceData(_generalModelSlice, tempPonints2d))
                {
                    Logger.WriteLineError("SliceHelper, SetMeasureSliceData failed.");
                    return null;
                }

                return _modelMeasureSlice.GetModelMeasureBitmap(_coordinateTransformation3D, data.ClipCategory, data.Flip);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"SliceHelper, Get2DMeasureImage error,{e.Message},{e.StackTrace}");
                return null;
            }
        }
        #endregion

        #region  3.2. 3D结果点坐标得到测量平面，并得到截图保存

        /// <summary>
        /// 保存切割图像
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public bool Calculate3DSliceImage(CefInputData inputData, string savePath)
        {
            // Whitespace-only paths are rejected before any slicing work is done.
            if (string.IsNullOrWhiteSpace(savePath))
            {
                Logger.WriteLineError("SliceHelper, slice image's save path is empty");
                return false;
            }

            if (!GetModelSlice(inputData))
            {
                Logger.WriteLineError("SliceHelper, Calculate3DSliceImage GetModelSlice failed.");
                return false;
            }

            return SaveImage(savePath);
        }

        /// <summary>
        /// 得到3D空间 中切割平面上点的坐标，这个坐标在左侧黑边图形中就是起始图形， 右面不切割图形为原始  双切图形是截取左右两幅图像的并集
        /// </summary>
        /// <returns></returns>
        public List<Vector3D> GetModelSliceEndPoint3D()
        {
            // Returns the list held by the field rather than a copy; each GetModelSlice replaces
            // the field with the list from the intersection step.
            return _endPointList3D;
        }

        /// <summary>
        /// 得到切割平面上点按图片宽高比例计算的坐标
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetModelSliceEndPointPolar2D()
        {
            // Returns the readonly list that each SaveImage clears and refills, so a held
            // reference sees later results; it is empty until the first save.
            return _endPointList2DPolar;
        }


        /// <summary>
        /// 保存切割图像,最后按照图片宽高的比例计算极坐标
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        bool SaveImage(string savePath)
        {
            try
            {
                Size dstSize = GetDstImageSize();

                //获取最大 图像的2的N次的图像  判断原始图像是否是2n图像，对不符合条件地用0进行补齐
                _sliceWidth2N = MathToolsBasis.GetMinPowOfTwo(_generalModelSlice.SliceWidth);
                // Each power of two is divided by its target size; for example, if GetMinPowOfTwo
                // yields 1024 for width 999 and the target is 512, ratioWidth is 2.
                _sliceHeight2N = MathToolsBasis.GetMinPowOfTwo(_generalModelSlice.SliceHeight);

                //计算系数
                int ratioWidth = _sliceWidth2N / dstSize.Width;
                int ratioHeight = _sliceHeight2N / dstSize.Height;

                // A slice smaller than its target gives 0 from the integer division; raising it to
                // 1 means that axis is not scaled.
                if (ratioWidth < 1)
                {
                    ratioWidth = 1;
                }
                if (ratioHeight < 1)
                {
                    ratioHeight = 1;
                }

                using (Mat resultMat = new Mat(dstSize.Height, dstSize.Width, DepthType.Cv8U, 1))
                {
                    // The array starts zeroed, so any area not covered by the slice, scaled or
                    // not, stays black in the saved image.
                    byte[] byteDst = new byte[dstSize.Width * dstSize.Height];

                    //获取目标数组 1*1用普通方法传值  其他情况，先用replace方式将retio对应的数值赋给图像，再用对应的数值计算新图像的数值
                    GetDstImageByte(byteDst, ratioWidth, ratioHeight, dstSize);
                    Marshal.Copy(byteDst, 0, resultMat.DataPointer, byteDst.Length);
                    // OpenCV picks the file format from the path's extension. After a successful
                    // save the normalized end points are computed with the same ratios.
                    resultMat.Save(savePath);
                }

                //根据传回的参数,计算并保存直角坐标
                ChangeToPolarCoordinates(ratioWidth, ratioHeight);

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("SliceHelper, SaveImage have an error," + e.Message + "," + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 复制像素
        /// </summary>
        /// <param name="sourceSize"></param>
        /// <param name="dstWidth"></param>
        /// <param name="byteDst"></param>
        /// <param name="source"></param>
        static void CopyPixel(Size sourceSize, int dstWidth, byte[] byteDst, byte[] source)
        {
            // Copies a sourceSize block into the top-left corner of a row-major buffer whose rows
            // are dstWidth long; the source width must not exceed dstWidth and the source rows
            // must fit inside byteDst, or indexing throws.
            for (int i = 0; i < sourceSize.Height; i++)
            {
                int srcRowIndex = i * sourceSize.Width;
                int dstRowIndex = i * dstWidth;
                for (int j = 0; j < sourceSize.Width; j++) //以所交面为二维数组获取值
                {
                    byteDst[dstRowIndex] = source[srcRowIndex];
                    srcRowIndex++;
                    dstRowIndex++;
                }
            }
        }

        /// <summary>
        ///计算:999,868这样的数值图像是--处理完都有--1024,868,512,768
        /// </summary>
        Size GetDstImageSize()
        {
            // Each axis is chosen independently: 512 and above maps to 512, 256 to 511 maps to
            // 256, anything smaller to 128. Example: 999 x 300 gives 512 x 256, and 100 x 80 gives
            // 128 x 128.
            const int DstImageMaxSize = 512;
            const int DstImageMediumSize = 256;
            const int DstImageMinSize = 128;          //图像目前出现数值大于1000的数值

            //可以进行宽度判断的 是元素的长 大于512则按512 大于256则按256 其他按128
            int dstWidth;
            if (_generalModelSlice.SliceWidth < DstImageMaxSize)
            {
                dstWidth = _generalModelSlice.SliceWidth >= DstImageMediumSize ? DstImageMediumSize : DstImageMinSize;
            }
            else
            {
                dstWidth = DstImageMaxSize;
            }

            //可以进行高度判断的  是元素的高 大于512则按512 大于256则按256 其他按128
            int dstHeight;
            if (_generalModelSlice.SliceHeight < DstImageMaxSize)
            {
                dstHeight = _generalModelSlice.SliceHeight >= DstImageMediumSize ? DstImageMediumSize : DstImageMinSize;
            }
            else
            {
                dstHeight = DstImageMaxSize;
            }

            return new Size(dstWidth, dstHeight);
        }


        /// <summary>
        ///得到目标数组 1*1用普通方法传值  其他情况，先用replace方式将retio对应的数值赋给图像，再用对应的数值计算新图像的数值
        /// </summary>
        /// <param name="byteDst"></param>
        /// <param name="ratioWidth"></param>
        /// <param name="ratioHeight"></param>
        /// <param name="destSize"></param>
        void GetDstImageByte(byte[] byteDst, int ratioWidth, int ratioHeight, Size destSize)
        {
            // A ratio above 1 on either axis sends the whole slice through a resize; otherwise the
            // slice already fits and is copied directly.
            if (ratioWidth > 1 || ratioHeight > 1)
            {
                using (Mat repleMat = new Mat(_generalModelSlice.SliceHeight, _generalModelSlice.SliceWidth, DepthType.Cv8U, 1))
                {
                    Marshal.Copy(_generalModelSlice.SliceImageData, 0, repleMat.DataPointer, _generalModelSlice.SliceWidth * _generalModelSlice.SliceHeight);
                    // The remainder is added before dividing; with ratio 2 this rounds an odd size
                    // up. Example: width 999 gives (999 + 1) / 2 = 500 and height 868 gives 868 /
                    // 2 = 434; an axis with ratio 1 keeps its size.
                    int widthReplaced = repleMat.Width % ratioWidth;
                    int heightReplaced = repleMat.Height % ratioHeight;

                    _resizedModelSlice.SliceWidth = (repleMat.Width + widthReplaced) / ratioWidth;
                    _resizedModelSlice.SliceHeight = (repleMat.Height + heightReplaced) / ratioHeight;

                    Size replaceSize = new Size(_resizedModelSlice.SliceWidth, _resizedModelSlice.SliceHeight);
                    // Linear interpolation resizes the temporary Mat in place; the result is kept
                    // in _resizedModelSlice and then copied into the target.
                    CvInvoke.Resize(repleMat, repleMat, replaceSize, 0, 0, Inter.Linear);
                    int length = _resizedModelSlice.SliceWidth * _resizedModelSlice.SliceHeight;
                    Marshal.Copy(repleMat.DataPointer, _resizedModelSlice.SliceImageData, 0, length);

                    //对最终目标复制

                    CopyPixel(replaceSize, destSize.Width, byteDst, _resizedModelSlice.SliceImageData);
                }
            }
            else
            {
                //直接用切割的值进行赋值
                CopyPixel(new Size(_generalModelSlice.SliceWidth, _generalModelSlice.SliceHeight), destSize.Width, byteDst, _generalModelSlice.SliceImageData);
            }


        }

 
        #endregion
    }       
}
