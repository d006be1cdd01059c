/*
 * Fills the slice buffer with voxels from the loaded volume and turns end points into normalized
 * coordinates for saving. SetModelSliceData dispatches on the slice type: a plane perpendicular to
 * an axis is copied straight from _modelData with fixed index arithmetic, and any other plane is
 * resampled row by row through GetSliceData using the rotation and translation in
 * _coordinateTransformation3D. GetSlicePanelSize must run first, because it sets the slice width
 * and height these loops depend on and grows the buffers when needed. Parallel loops split the
 * work by output row, and each row writes only its own buffer range.
 */
using System;
using System.IO.Compression;
using Emgu.CV;
using Emgu.CV.CvEnum;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using System.Linq;
using System.Drawing;
using Size = System.Drawing.Size;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
  public partial class SliceHelper
    {
        #region 切割数据1

        /// <summary>
        ///  普通面处理过程
        /// </summary>
        /// <param name="start"></param>
        void GetSliceData(int start)
        {
            // Samples output row start of an oblique slice by nearest-voxel lookup; an exception
            // is logged and the rest of that row keeps its old contents.
            try
            {
                // rot is read as a row-major 3x3 matrix: column 0 (rot[0], rot[3], rot[6]) is the
                // 3D step for one pixel along a row, column 1 (rot[1], rot[4], rot[7]) the step
                // for one row, and trans is the 3D position of pixel (0, 0).
                double[] trans = _coordinateTransformation3D.TranslationMatrix;
                double[] rot = _coordinateTransformation3D.RotationMatrix;

                int srcImageIndex;

                // 定位图像数组中第start行的起始index,以及本行像素数据结束的位置
                int endPixelIndex = (srcImageIndex = start * _generalModelSlice.SliceWidth) + _generalModelSlice.SliceWidth;

                // 单通道图像用byte数组表示宽度即一个slice截面的byte列数 ,对应的Height即为slice截面的byte行数 3D图像数据从0开始
                // 单通道图三维图像数据以一维的数组存储，理解为把每一层的几维数组按y*x*byte头尾相连
                int modelLengthX = _modelSize.ModelLengthX;

                // 出发坐标
                double oriPosX = trans[0] + rot[1] * start;
                // Example: trans = (10, 0, 5) with column 0 = (1, 0, 0) and column 1 = (0, 0, 1)
                // puts row 3 at (10, 0, 8), and pixel j of that row at (10 + j, 0, 8).
                double oriPosY = trans[1] + rot[4] * start;
                double oriPosZ = trans[2] + rot[7] * start;

                // Bounds run from NegPrecision to ModelLength - 1 + Precision on each axis, and
                // the checks below are strict.
                float minXY = MathToolsBasis.NegPrecision;
                float maxX = _modelSize.ModelLengthX - 1 + MathToolsBasis.Precision;
                float maxY = _modelSize.ModelLengthY - 1 + MathToolsBasis.Precision;
                float maxZ = _modelSize.ModelLengthZ - 1 + MathToolsBasis.Precision;

                // 越界后用黑色图像数据填充
                while (srcImageIndex < endPixelIndex)
                {
                    if (oriPosX > minXY && oriPosX < maxX &&
                        oriPosY > minXY && oriPosY < maxY &&
                        oriPosZ > minXY && oriPosZ < maxZ)
                    {
                        // Adding 0.5 and truncating rounds each coordinate to a voxel index; z
                        // selects the plane and y * ModelLengthX + x the voxel within it.
                        _generalModelSlice.SliceImageData[srcImageIndex] = _modelData[(int)(oriPosZ + 0.5)][modelLengthX * ((int)(oriPosY + 0.5)) + (int)(oriPosX + 0.5)];
                    }
                    else
                    {
                        _generalModelSlice.SliceImageData[srcImageIndex] = 0;
                    }

                    // Positions advance by the per-pixel step instead of being recomputed, so each
                    // pixel costs three additions.
                    oriPosX += rot[0];
                    oriPosY += rot[3];
                    oriPosZ += rot[6];
                    srcImageIndex += 1;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"SliceHelper, GetSliceData error {e}");
                return;
            }
        }




        #endregion
        /// <summary>
        /// 将直角坐标转成极坐标 极坐标定义： 原点：起始图像左下角，与现在垂直，与Y轴对称； 旋转方向 以原点为逆时针，起始为Y正方向，ST段左面为正
        /// </summary>
        /// <param name="ratioWidth"></param>
        /// <param name="ratioHeight"></param>
        void ChangeToPolarCoordinates(int ratioWidth, int ratioHeight)
        {
            // Each end point becomes a pair of fractions of the padded power-of-two image after
            // downscaling, with y measured from the bottom; values are clamped into 0..1 and kept
            // in _endPointList2I order.
            try
            {
                // The readonly list is reused; because it is cleared first, an exception midway
                // leaves only the points converted so far.
                _endPointList2DPolar.Clear();
                // Padded dimensions in downscaled pixels; for example _sliceWidth2N = 1024 with
                // ratioWidth 2 gives width2N = 512.
                int width2N = _sliceWidth2N / ratioWidth;
                int height2N = _sliceHeight2N / ratioHeight;
                foreach (var point in _endPointList2I)
                {
                    // Example with ratio 2 and width2N = height2N = 512: point (300, 100) gives x
                    // = 150 and y = 512 - 50 = 462, stored as about (0.293, 0.902).
                    int xValue = (int)((float)point.X / ratioWidth + 0.5);
                    int yValue = height2N - (int)((float)point.Y / ratioHeight + 0.5);

                    double temp1 = Math.Abs((double)xValue / width2N);
                    double temp2 = Math.Abs((double)yValue / height2N);
                    temp1 = Math.Min(Math.Max(temp1, 0), 1);
                    temp2 = Math.Min(Math.Max(temp2, 0), 1);

                    _endPointList2DPolar.Add(new Vector2(temp1, temp2));
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"SliceHelper, ChangeToPolarCoordinates error {e}");
            }
        }

        /// <summary>
        /// Axis-aligned slices take their size from the two model dimensions lying in the plane;
        /// oblique ones use the largest X and Y among the 2D end points, and Max throws on an empty
        /// list, which GetModelSlice catches.
        /// </summary>
        void GetSlicePanelSize(ModelSliceType sliceType)
        {
            switch (sliceType)
            {
                case ModelSliceType.XEqual:
                    _generalModelSlice.SliceWidth = _modelSize.ModelLengthY;
                    _generalModelSlice.SliceHeight = _modelSize.ModelLengthZ;
                    break;

                case ModelSliceType.YEqual:
                    _generalModelSlice.SliceWidth = _modelSize.ModelLengthX;
                    _generalModelSlice.SliceHeight = _modelSize.ModelLengthZ;
                    break;

                case ModelSliceType.ZEqual:
                    _generalModelSlice.SliceWidth = _modelSize.ModelLengthX;
                    _generalModelSlice.SliceHeight = _modelSize.ModelLengthY;
                    break;

                default:
                    _generalModelSlice.SliceWidth = _endPointList2I.Max(m => m.X);
                    _generalModelSlice.SliceHeight = _endPointList2I.Max(m => m.Y);
                    break;
            }

            // Buffers only grow: when this slice needs more than _sliceMaxLength bytes, both slice
            // buffers and the measure slice are reallocated at the new size, and smaller slices
            // reuse the larger buffers.
            int maximageLength = _generalModelSlice.SliceWidth * _generalModelSlice.SliceHeight;
            if (_sliceMaxLength < maximageLength)
            {
                _generalModelSlice.SliceImageData = new byte[maximageLength];
                _resizedModelSlice.SliceImageData = new byte[maximageLength];
                _modelMeasureSlice = new ModelMeasureSlice(maximageLength);
                _sliceMaxLength = maximageLength;
            }
        }

        /// <summary>
        /// 获取odel 的X Y z轴平面切割（X轴 Y轴上等于0）
        /// </summary>
        /// <param name="yPos"></param>
        /// <returns></returns>
        bool GetModeSliceDataY(double yPos)
        {
            // The position is converted and clamped to 0..ModelLengthY - 1, so out-of-range input
            // still reads a valid row.
            int yLine = MathToolsBasis.DoubleToInt(yPos);

            yLine = Math.Min(_modelSize.ModelLengthY - 1, yLine);
            yLine = Math.Max(0, yLine);
            int imageZIndexStart = (int)_modelSize.ModelLengthZ - 1;

            // Index of the last voxel (x = ModelLengthX - 1) in row yLine; columns are read
            // backwards from it. Example: ModelLengthX 100 and yLine 5 give 599, so w = 0 reads x
            // = 99 and w = 99 reads x = 0.
            int srcIndex = (yLine + 1) * _modelSize.ModelLengthX - 1; // 单色三维图像数据的bytearray长度为y*x 坐标原点在开始位置，这里就是（yPos-1）*x+x，数组索引从0开始故-1
            Parallel.For(0, _generalModelSlice.SliceHeight, _parallelOption, h =>
            {
                // Output row 0 takes the highest plane, Z - 1, so depth increases upwards in the
                // image; this relies on SliceHeight equal to ModelLengthZ as GetSlicePanelSize
                // sets it.
                int imageZIndex = imageZIndexStart - h; //相当于图像的行数  绘制第一层数据即图片的最后一行/三维图像数组最后一行数据的最后一个位置
                int dstImageIndex = h * _generalModelSlice.SliceWidth;

                for (int w = 0; w < _generalModelSlice.SliceWidth; w++)
                {
                    _generalModelSlice.SliceImageData[dstImageIndex] = _modelData[imageZIndex][srcIndex - w];
                    dstImageIndex++;
                }
            });

            return true;
        }

        bool GetModeSliceDataZ(double zPos)
        {
            int zLine = MathToolsBasis.DoubleToInt(zPos);

            zLine = Math.Min(_modelSize.ModelLengthZ - 1, zLine);
            zLine = Math.Max(0, zLine);

            int destIndex = 0;//边绘制边计算
            // Starts at the last voxel of plane zLine and walks backwards, so the plane is copied
            // in reverse order, a 180-degree rotation; the loop length SliceHeight * SliceWidth
            // equals X * Y as GetSlicePanelSize sets it for this type.
            int srcIndex = _modelSize.ModelLengthX * _modelSize.ModelLengthY - 1;
            for (int i = _generalModelSlice.SliceHeight * _generalModelSlice.SliceWidth; i > 0; i--)
            {
                _generalModelSlice.SliceImageData[destIndex] = _modelData[zLine][srcIndex]; //用图片中最后的数据初始化，后边会将之逆序
                destIndex++;
                srcIndex--;
            }

            return true;
        }

        bool GetModeSliceDataX(double xPos)
        {
            int xLine = MathToolsBasis.DoubleToInt(xPos);

            xLine = Math.Min(_modelSize.ModelLengthX - 1, xLine);
            xLine = Math.Max(0, xLine);

            // Output rows map to planes from the top (Z - 1) down, as in the Y case.
            Parallel.For(0, _generalModelSlice.SliceHeight, _parallelOption, h =>
            {   //绘制图像从上到下  三维图像数据从下到上                 
                int dstImageIndex = h * _generalModelSlice.SliceWidth;
                int imageZIndex = (_modelSize.ModelLengthZ - 1) - h; //相当于图像的行数
                // Starts at x = xLine in the last Y row and steps back one row per column, so
                // image columns run from y = Y - 1 down to 0. Example: X = 100, Y = 80, xLine = 10
                // starts at 7910, then 7810, 7710 and so on.
                int srcImageYIndex = _modelSize.ModelLengthX * ((_modelSize.ModelLengthY - 1)) + xLine; //Y方向是从前面开始计算故要-1 原而座在y起始地址，也就是说在图像的左下角
                for (int w = 0; w < _generalModelSlice.SliceWidth; w++)//绘制图像从左到右
                {
                    _generalModelSlice.SliceImageData[dstImageIndex] = _modelData[imageZIndex][srcImageYIndex];
                    dstImageIndex += 1;
                    srcImageYIndex -= _modelSize.ModelLengthX;
                }
            });

            return true;
        }

        /// <summary>
        /// 正常平面算法数据
        /// </summary>
        /// <returns></returns>
        bool GetModeSliceDataNormal()
        {
            try
            {
                // One GetSliceData call per output row; that method catches its own exceptions, so
                // a failing row is logged while this still returns true.
                Parallel.For(0, _generalModelSlice.SliceHeight, _parallelOption, GetSliceData);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("SliceHelper, GetModeSliceDataNormal have an error," + e.Message + "," + e.StackTrace);
                return false;
            }
        }

        #region 获取数据2
        /// <summary>
        /// 获取切割后数据
        /// </summary>
        /// <param name="sliceType"></param>
        /// <returns></returns>
        bool SetModelSliceData(ModelSliceType sliceType)
        {
            try
            {
                // For axis-aligned cuts the fixed coordinate comes from PointA of the chosen
                // triple; it is converted once here and again inside the extractor.
                switch (sliceType)
                {
                    case ModelSliceType.XEqual:
                        return GetModeSliceDataX(MathToolsBasis.DoubleToInt(_inputThreeBasic3DPoints.PointA.X));
                    case ModelSliceType.YEqual:
                        return GetModeSliceDataY(MathToolsBasis.DoubleToInt(_inputThreeBasic3DPoints.PointA.Y));
                    case ModelSliceType.ZEqual:
                        return GetModeSliceDataZ(MathToolsBasis.DoubleToInt(_inputThreeBasic3DPoints.PointA.Z));
                    case ModelSliceType.Normal:
                        return GetModeSliceDataNormal();
                }
                // A slice type not listed above yields false and leaves the buffer unchanged.
                return false;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("SliceHelper, SetModelSliceData error," + e.Message + "," + e.StackTrace);
                return false;
            }
        }
       


        #endregion
    }
}
