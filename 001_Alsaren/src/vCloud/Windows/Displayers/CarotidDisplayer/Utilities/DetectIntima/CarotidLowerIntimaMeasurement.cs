/*
 * Measures the thickness of the lower carotid wall's intima-media layer inside a selected region
 * of an ultrasound frame and returns boundary points plus thickness statistics. MeasureApi
 * converts the frame to gray, sharpens and equalizes it, then ImagePreprocessingLower thresholds,
 * blurs and Canny-filters the region, lowering the threshold step by step until a contour spanning
 * most of the width survives. MeasureLowerWall crops both images into fields and calls
 * GetLowerMeasureCarotidPoint. That method takes the first bright Canny pixel of each column as
 * the upper edge, refines it on the ROI image, places and refines a lower edge below it, and
 * smooths both lines. The point lists, the counters of adjusted points and the cropped images are
 * instance state reset at the start of every MeasureLowerWall call, so one instance must not run
 * two measurements at the same time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    /// <summary>
    /// Lower-wall variant of CarotidIntimaMeasurement. It relies on inherited members such as
    /// PhysicalPerPixel, MinIntimaThickPix, MaxIntimaThickPix, ImageThreshold, GetImageRoi,
    /// GetDataStatistics and GetVariance.
    /// </summary>
    public class CarotidLowerIntimaMeasurement : CarotidIntimaMeasurement
    {
        /// <summary>
        /// Final upper boundary points, in frame coordinates once GetLowerMeasureCarotidPoint
        /// returns 0; cleared at the start of every MeasureLowerWall.
        /// </summary>
        private readonly List<Point> _upperPoint = new List<Point>();
        /// <summary>
        /// Lower boundary points. GetLowerEdgePointsInLowerIntima first stores ROI-relative points
        /// here; GetLowerMeasureCarotidPoint reads them and later refills the list in frame
        /// coordinates.
        /// </summary>
        private readonly List<Point> _lowerPoint = new List<Point>();

        /// <summary>
        /// Total number of points moved by RemovePit on both walls, handed to GetDataStatistics
        /// together with the smoothing counter.
        /// </summary>
        private int _invalidPitPointsNum;

        /// <summary>
        /// 平滑处理后调整点的数目
        /// </summary>
        private int _invalidSmoothedPointNum;

        /// <summary>
        /// 测量的参数信息
        /// </summary>
        private CarotidIntimaMeasureParameter _measureParameter;

        /// <summary>
        /// 灰度化处理后的ROI图像
        /// </summary>
        private Image<Gray, byte> _imageRoiBinary = null;

        /// <summary>
        /// Canny的ROI图像
        /// </summary>
        private Image<Gray, byte> _imageRoiCanny = null;

        /// <summary>
        /// 提供给血管中心线生成器的测量函数
        /// </summary>
        /// <param name="measureParameter"></param>
        /// <returns></returns>
        public CarotidIntimaMeasureResult MeasureApi(CarotidIntimaMeasureParameter measureParameter)
        {
            // Without an image there is nothing to convert, so the call fails before any
            // allocation.
            if (measureParameter.Image == null)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement MeasureApi error.The measure image is null.");
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }

            // Gray working copy owned by this method and disposed in finally whatever the outcome.
            var imageGray = new Image<Gray, byte>(measureParameter.Image);
            try
            {
                // The same rectangle is later passed on as the original-image ROI, which maps the
                // found points back onto the frame.
                var rectRoi = this.GetImageRoi(measureParameter.SelectRoi, imageGray.Size);
                // Sharpening and equalization change imageGray in place, so the ROI copy taken
                // during preprocessing already contains the enhanced pixels.
                this.OptimizeImageQuality(imageGray, measureParameter.ImageProcessState.SharpnessChanged);
                // Starts with no threshold reduction and an attempt count of zero; the method
                // lowers the threshold itself on retries.
                var preprocessingResult = this.ImagePreprocessingLower(imageGray, rectRoi, 0, 0);
                if (!preprocessingResult.IsSuccess)
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);

                // The first preprocessing image is cropped by its own ROI rectangle, while rectRoi
                // carries the position in the full frame so the output points land in frame
                // coordinates.
                var measureResult = this.MeasureLowerWall(preprocessingResult.ImageRoiBinary, preprocessingResult.ImageRoiCanny, rectRoi, preprocessingResult.ImageRoiBinary.ROI, measureParameter.PhysicalPerPixel);
                // Both preprocessing images belong to this caller. MeasureLowerWall works on its
                // own copies, so they must be freed here after it returns.
                preprocessingResult.ImageRoiBinary?.Dispose();
                preprocessingResult.ImageRoiCanny?.Dispose();
                return measureResult;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement MeasureApi error." + e.Message + "," + e.StackTrace);
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }
            finally
            {
                imageGray.Dispose();
            }
        }

        /// <summary>
        /// 获取图像预处理后的图像
        /// </summary>
        /// <param name="measureParameter"></param>
        /// <returns></returns>
        public Image<Gray, byte> ImagePreprocessing(CarotidIntimaMeasureParameter measureParameter)
        {
            // Returns a new image that the caller must dispose. Only the enhancement used by
            // MeasureApi is applied: no ROI and no thresholding.
            var imageGray = new Image<Gray, byte>(measureParameter.Image);
            this.OptimizeImageQuality(imageGray, measureParameter.ImageProcessState.SharpnessChanged);

            return imageGray;
        }

        /// <summary>
        /// 优化图像质量
        /// </summary>
        /// <param name="imageGray"></param>
        private void OptimizeImageQuality(Image<Gray, byte> imageGray, bool sharpnessChanged)
        {
            // Sharpening runs only when sharpnessChanged is false; the histogram equalization
            // below runs in both cases.
            if (!sharpnessChanged)
            {
                //锐化
                var kernel = new ConvolutionKernelF(new[,]
                {
                    {0.0f, -1.0f, 0.0f},
                    {-1.0f, 5.0f, -1.0f},
                    {0.0f, -1.0f, 0.0f}
                });
                // The kernel weights sum to 1 (5 minus four times 1), so flat areas keep their
                // gray level while edges are boosted. Anchor (-1,-1) means the kernel center, and
                // the result is written back into the same image.
                CvInvoke.Filter2D(imageGray, imageGray, kernel, new Point(-1, -1), 0, Emgu.CV.CvEnum.BorderType.Default);
            }

            //直方图修正
            CvInvoke.EqualizeHist(imageGray, imageGray);
        }


        #region 内部函数

        /// <summary>
        /// 测量下壁的厚度和内中膜性状
        /// </summary>
        /// <param name="imageRoiBinary">经过二值化处理后的ROI图像</param>
        /// <param name="imageRoiCanny">经过Canny算法处理后的ROI图像(图像中把内中膜边缘以外的点都置为黑色)</param>
        /// <param name="originalImageRectRoi">原图中的ROI信息</param>
        /// <param name="rectRoi">图像中的ROI信息</param>
        /// <param name="physicalPerPixel">每个像素点代表的物理距离（物理距离单位是：毫米）</param>
        /// <returns></returns>
        public CarotidIntimaMeasureResult MeasureLowerWall(Image<Gray, byte> imageRoiBinary, Image<Gray, byte> imageRoiCanny, Rectangle originalImageRectRoi, Rectangle rectRoi, float physicalPerPixel)
        {
            try
            {
                // The point cleanup below needs at least three columns, so regions under 3 pixels
                // in either direction fail at once.
                if (rectRoi.Width < 3 || rectRoi.Height < 3)
                {
                    Logger.WriteLineError("CarotidLowerIntimaMeasurement MeasureLowerWall error.Selected roi is too small.");
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                // All per-measurement state is reset here, including on the recursive call after
                // the region shrinks, so counts from an abandoned pass do not reach the
                // statistics.
                this._upperPoint.Clear();
                this._lowerPoint.Clear();
                this._invalidPitPointsNum = 0;
                this._invalidSmoothedPointNum = 0;
                this.PhysicalPerPixel = physicalPerPixel;
                // These copies are owned by this call and disposed in finally. The helper methods
                // read them through the fields rather than through parameters.
                this._imageRoiBinary = imageRoiBinary.Copy(rectRoi);
                this._imageRoiCanny = imageRoiCanny.Copy(rectRoi);

                //中膜厚度最大值
                var lowerWallMOMaxIntimaThick = LowerWallMaxIntimaThick;

                //中膜厚度最小值
                var lowerWallMoMinIntimaThick = LowerWallMinIntimaThick;
                //像素距离
                var pixelLeng = 1f / this.PhysicalPerPixel;
                //对应像素距离
                var maxIntimaThickPix = lowerWallMOMaxIntimaThick * pixelLeng;

                //计算获取ROI的像素区域
                this.MaxIntimaThickPix = Math.Min((int)(1.1 * maxIntimaThickPix), rectRoi.Height);

                // Example: a minimum thickness setting of 0.05 with PhysicalPerPixel 0.01 gives
                // (int)(0.05 * 100) = 5 pixels. The maximum above gets a 10% margin and is capped
                // at the region height.
                this.MinIntimaThickPix = (int)(lowerWallMoMinIntimaThick * (1f / this.PhysicalPerPixel));

                // Returns 0 on success, 1 on failure, and 2 when it has moved rectRoi down to
                // start just above the detected edge.
                var boolGetPoint = GetLowerMeasureCarotidPoint(originalImageRectRoi, ref rectRoi, this.MaxIntimaThickPix);

                if (boolGetPoint == 2)
                {
                    // Reruns the whole measurement on the current field images with the shortened
                    // rectangle. Each retry moves the top down by at least 2 rows and reduces the
                    // height. It therefore ends once the edge lies within the top ten rows, or
                    // once the region falls below 3 pixels.
                    return MeasureLowerWall(_imageRoiBinary, _imageRoiCanny, originalImageRectRoi, rectRoi, PhysicalPerPixel);
                }
                if (boolGetPoint != 0)
                {
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                // The statistics use the final point lists and both counters of adjusted points;
                // any error code from it is passed straight through.
                var dataStatisticsResult = this.GetDataStatistics(this._upperPoint, this._lowerPoint, this._invalidPitPointsNum, this._invalidSmoothedPointNum);
                if (dataStatisticsResult.ErrorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return new CarotidIntimaMeasureResult(dataStatisticsResult.ErrorCode);
                }

                // Pixel thicknesses are multiplied by PhysicalPerPixel times 10; for example 60
                // pixels at 0.01 per pixel become 60 * 0.1 = 6. The two deviation values are
                // passed on without this scaling.
                double physicalPerPixelMm = this.PhysicalPerPixel * 10f;
                var maxThick = (float)(dataStatisticsResult.MaxThick * physicalPerPixelMm);
                var minThick = (float)(dataStatisticsResult.MinThick * physicalPerPixelMm);
                var averageThick = (float)(dataStatisticsResult.AverageThick * physicalPerPixelMm);
                var validPointsNum = dataStatisticsResult.ValidPointsNum;
                var sdThickness = (float)dataStatisticsResult.SdThickness;
                var thicknessStd = (float)dataStatisticsResult.ThicknessStd;
                    
                // The point lists are copied because the fields are cleared and refilled by the
                // next measurement on this instance.
                var intimaResult = new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Success, new List<Point>(this._upperPoint), new List<Point>(this._lowerPoint), maxThick, minThick, averageThick, sdThickness, validPointsNum, thicknessStd);

                return intimaResult;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement MeasureLowerWall error." + e.Message + "," + e.StackTrace);
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }
            finally
            {
                // Disposes the cropped copies on every path, including failures and the recursive
                // branch.
                this._imageRoiCanny?.Dispose();
                this._imageRoiBinary?.Dispose();
            }
        }

        /// <summary>
        /// 修剪上壁点
        /// </summary>
        /// <param name="upperPointListTemp"></param>
        /// <param name="lowerPointListTemp"></param>
        /// <param name="num"></param>
        private void RemoveInvalidUpperWallPoints(IList<Point> upperPointListTemp, IReadOnlyList<Point> lowerPointListTemp, out int num)
        {
            // num counts how many upper points were pulled up.
            num = 0;

            var length = lowerPointListTemp.Count;
            for (var p = 0; p < length; p++)
            {
                var upperWall = upperPointListTemp[p].Y;
                var lowerWall = lowerPointListTemp[p].Y;
                // Keeps the upper edge at least MinIntimaThickPix rows above the lower edge but
                // never above row 0. For example, lower Y 40 with a minimum of 5 caps the upper Y
                // at 35, so an upper Y of 38 becomes 35. Indices are paired, so the upper list
                // needs at least as many entries as the lower one.
                if (upperWall > Math.Max(lowerWall - this.MinIntimaThickPix, 0))
                {
                    upperPointListTemp[p] = new Point(upperPointListTemp[p].X, Math.Max(lowerWall - this.MinIntimaThickPix, 0));
                    num++;
                }
            }
        }

        /// <summary>
        /// 获取原始的上壁点坐标
        /// </summary>
        /// <param name="imageCanny">经过Canny算法处理后的ROI图像(图像中把内中膜边缘以外的点都置为黑色)</param>
        /// <returns></returns>
        private List<Point> GetOriginalUpperPoint(Image<Gray, byte> imageCanny)
        {
            try
            {
                var upperWall = new List<Point>();

                //遍历找到血管内中膜上壁边界
                var dataRowList = new List<byte>();
                var imageWidth = imageCanny.Width;
                var imageHeight = imageCanny.Height;
                // One point per column, with X equal to the column index, so the result has
                // exactly imageWidth points unless an exception returns an empty list.
                for (int listIndex = 0; listIndex < imageWidth; listIndex++)
                {
                    dataRowList.Clear();
                    for (int index = 0; index < imageHeight; index++)
                    {
                        dataRowList.Add(imageCanny.Data[index, listIndex, 0]);
                    }
                    // A column with no Canny value above 10 yields Y 0, the top row.
                    var upperPointY = GetLowerIntimaUpperEdgePoints(dataRowList);

                    upperWall.Add(new Point(listIndex, upperPointY));
                }

                return upperWall;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement GetOriginalUpperPoint error." + e.Message + "," + e.StackTrace);
                // An empty list makes the later Min call in GetLowerMeasureCarotidPoint throw;
                // that method catches the exception and reports failure.
                return new List<Point>();
            }
        }

        /// <summary>
        /// 获取血管下壁图像ROI矩形中上下壁血管点
        /// </summary>
        /// <param name="originalImageRectRoi"></param>
        /// <param name="rectRoi">经过预处理后的ROI矩形</param>
        /// <param name="thick"></param>
        /// <returns>0:表示成功，1表示失败，2表示尺寸重新调整</returns>
        private int GetLowerMeasureCarotidPoint(Rectangle originalImageRectRoi, ref Rectangle rectRoi, int thick)
        {
            try
            {
                var fullWidthUpper = new List<Point>();
                var fullWidthLower = new List<Point>();
                //遍历找到血管内中膜上壁边界
                var imageCanny = this._imageRoiCanny;
                // Upper edge pipeline: raw first-edge points, single-spike removal, smoothing,
                // then the region check below.
                var upperWall = this.GetOriginalUpperPoint(imageCanny);
                this.ExcludeExceptionsOnePoint(upperWall);
                var resultSmooth = PointsSmooth.SmoothLine(upperWall);
                upperWall = resultSmooth.Points.ToList();
                var min = upperWall.Min(o => o.Y);
                // If even the highest edge point lies more than 10 rows down, the region is
                // trimmed so that point lands at row 9. For example, min 25 moves the top down by
                // 16 rows and shortens the height by 16.
                if (min > 10)
                {
                    rectRoi = new Rectangle(rectRoi.Left, rectRoi.Top + min - 9, rectRoi.Width, rectRoi.Height - (min - 9));
                    return 2;
                }

                //判断内中膜是否标志位足够细；修剪上壁过长的边界
                if (LowerIntimaUpperEdgePointTrim(this._imageRoiBinary, upperWall) != CarotidIntimaMeasureErrorCode.Success)
                {
                    return 1;
                }

                //去除上壁的毛刺
                this.ExcludeExceptionsOnePoint(upperWall);
                // After trimming to the strongest nearby step, spikes are removed again and then
                // pits. RemovePit reports how many points it changed, and that count feeds the
                // statistics.
                var resultPits = RemovePit.RemovePitInLowerIntima(upperWall);
                upperWall = resultPits.Points.ToList();
                this._invalidPitPointsNum += resultPits.InvalidNumber;

                // A second smoothing after pit removal; its changed-point count is added to the
                // smoothing counter.
                resultSmooth = PointsSmooth.SmoothLine(upperWall);
                upperWall = resultSmooth.Points.ToList();
                this._invalidSmoothedPointNum += resultSmooth.InvalidNumber;


                #region 找到血管内中膜下壁边界

                // Builds the lower edge below the final upper line and stores it in _lowerPoint;
                // thick is the maximum thickness in pixels set by MeasureLowerWall.
                if (this.GetLowerEdgePointsInLowerIntima(this._imageRoiBinary, upperWall, thick) == false)
                {
                    return 1;
                }

                // Works on a copy, since _lowerPoint is rebuilt in frame coordinates at the end.
                var lowerPoints = new List<Point>(this._lowerPoint);
                resultPits = RemovePit.RemovePitInLowerIntima(lowerPoints);
                lowerPoints = resultPits.Points.ToList();
                _invalidPitPointsNum += resultPits.InvalidNumber;

                // The lower line is smoothed with the upper line as reference, so the two lists
                // must stay index-aligned.
                resultSmooth = PointsSmooth.SmoothLineLowerWall(lowerPoints, upperWall);
                lowerPoints = resultSmooth.Points.ToList();
                this._invalidSmoothedPointNum += resultSmooth.InvalidNumber;

                // Enforces the minimum gap by moving upper points, not lower ones; each move
                // counts as a smoothed point.
                RemoveInvalidUpperWallPoints(upperWall, lowerPoints, out var invalidUpperPointsNum);
                this._invalidSmoothedPointNum += invalidUpperPointsNum;

                // Final joint smoothing of both lines; any code other than success makes the whole
                // measurement fail.
                var errorCode = PointsSmooth.SmoothLowerIntimaTwoLine(upperWall, lowerPoints, out var invalidLowerPointsNum);
                this._invalidSmoothedPointNum += invalidLowerPointsNum;
                if (errorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return 1;
                }
                #endregion 找到血管内中膜下壁边界

                // Only the common length is converted, in case the lists differ after smoothing.
                var smoothCount = Math.Min(upperWall.Count, lowerPoints.Count);
                for (var index = 0; index < smoothCount; index++)
                {
                    var upPointX = Math.Max(upperWall[index].Y, 0);
                    // The lower Y is clamped to the last row of the cropped region before the
                    // region offset is added.
                    var lowPointX = Math.Min((int)lowerPoints[index].Y, rectRoi.Height - 1);
                    fullWidthUpper.Add(new Point(upperWall[index].X + rectRoi.Left, upPointX + rectRoi.Top));
                    fullWidthLower.Add(new Point((int)lowerPoints[index].X + rectRoi.Left, lowPointX + rectRoi.Top));
                }

                this._upperPoint.Clear();
                this._lowerPoint.Clear();
                // The second pass adds the original ROI offset. Y values already contain
                // rectRoi.Top, while X values start again from the ROI-relative upperWall and
                // lowerPoints, so only the original ROI's Left is added to X.
                for (var index = 0; index < smoothCount; index++)
                {
                    var upPointX = Math.Max(fullWidthUpper[index].Y, 0);
                    var lowPointX = Math.Min(fullWidthLower[index].Y, originalImageRectRoi.Height - 1);

                    this._upperPoint.Add(new Point(upperWall[index].X + originalImageRectRoi.Left, upPointX + originalImageRectRoi.Top));
                    this._lowerPoint.Add(new Point((int)lowerPoints[index].X + originalImageRectRoi.Left, (int)lowPointX + originalImageRectRoi.Top));
                }

                return 0;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement GetLowerMeasureCarotidPoint error." + e.Message + "," + e.StackTrace);
                return 1;
            }
        }

        /// <summary>
        /// 判断点是否在内中膜的边界上（判断y点向上,并且返回内中膜的上壁的y值）
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        private static int GetLowerIntimaUpperEdgePoints(IReadOnlyList<byte> dataList)
        {
            try
            {
                // The default 0 is returned both when the first pixel is bright and when no pixel
                // exceeds 10.
                var upperPointY = 0;

                var length = dataList.Count;
                for (var index = 0; index < length; index++)
                {
                    // The scan runs top to bottom, so the first value above 10 is the topmost edge
                    // pixel in the column.
                    if (dataList[index] > 10)
                    {
                        upperPointY = index;
                        break;
                    }
                }

                return upperPointY;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement GetLowerIntimaUpperEdgePoints error." + e.Message + "," + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 查找下壁点
        /// </summary>
        /// <param name="imageRoiBinary"></param>
        /// <param name="upperWall"></param>
        /// <param name="thick"></param>
        /// <returns>查找成功，返回true；失败返回false</returns>
        private bool GetLowerEdgePointsInLowerIntima(Image<Gray, byte> imageRoiBinary, IReadOnlyList<Point> upperWall, int thick)
        {
            try
            {
                var upperPointCount = upperWall.Count;
                // Fewer than three upper points, a non-positive thickness or a region shorter than
                // MinRoiHeight all return false, which the caller treats as failure.
                if (upperPointCount < 3)
                {
                    return false;
                }
                if (thick <= 0)
                {
                    return false;
                }
                var roiHeight = imageRoiBinary.Height;
                if (roiHeight < MinRoiHeight)
                {
                    return false;
                }
                var roiLowestIndex = roiHeight - 1;

                //下壁点初始化默认向下方偏移中膜的最值之间位置
                thick = (int)(MinIntimaThickPix + thick) / 2;

                // The first lower edge lies midway between the minimum and maximum thickness below
                // each upper point, capped at the bottom row. For example, MinIntimaThickPix 5 and
                // thick 30 give (5+30)/2 = 17 rows, so in a 110-row region an upper Y of 100 gives
                // 109 instead of 117.
                var lowerWall = upperWall.Select(point => new Point(point.X
                    , Math.Min(point.Y + thick, roiLowestIndex))).ToList();

                //判断内中膜是否标志位足够细
                if (LowerIntimaLowerEdgePointTrim(imageRoiBinary, upperWall, lowerWall) != CarotidIntimaMeasureErrorCode.Success)
                {
                    return false;
                }
                //上下壁之间的检测结果
                this._lowerPoint.Clear();
                // The list is replaced only on success, so a failed trim leaves _lowerPoint as it
                // was.
                this._lowerPoint.AddRange(lowerWall);

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement GetLowerEdgePointsInLowerIntima error." + e.Message + "," + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 血管内中膜上壁修剪
        /// </summary>
        /// <param name="imageRoiBinary"></param>
        /// <param name="upperWall">上壁参考线</param>
        /// <returns></returns>
        private CarotidIntimaMeasureErrorCode LowerIntimaUpperEdgePointTrim(Image<Gray, byte> imageRoiBinary, List<Point> upperWall)
        {
            try
            {
                var upperPointListTemp = new List<Point>();

                foreach (var point in upperWall)
                {
                    // Each point gets its own search half-width, which starts from the inherited
                    // setting and shrinks so the window stays inside the image.
                    var trimRange = LowerIntimaUpperEdgeTrimRange;
                    var pX = point.X;
                    var upRange = point.Y - trimRange;
                    if (upRange < 0)
                    {
                        // Near the top the window shrinks so it starts at row 0; a point already
                        // at row 0 gets width 0 and is kept.
                        trimRange = point.Y;
                    }

                    if (trimRange == 0)
                    {
                        upperPointListTemp.Add(point);
                        continue;
                    }
                    // Near the bottom the half-width is cut to the number of rows left below the
                    // point.
                    if (point.Y + trimRange > imageRoiBinary.Height - 1)
                    {
                        trimRange = imageRoiBinary.Height - 1 - point.Y;
                    }
                    if (trimRange <= 0)
                    {
                        upperPointListTemp.Add(point);
                        continue;
                    }
                    upRange = Math.Max((point.Y - trimRange), 0);
                    // The window spans 2*trimRange+1 rows centered on the point. For example, Y 20
                    // with half-width 3 covers rows 17 to 23, giving 7 samples and 6 differences.
                    var dataLength = 2 * trimRange + 1;
                    var dataListIndex = new int[dataLength];
                    for (var dataLengthIndex = 0; dataLengthIndex < dataLength; dataLengthIndex++)
                    {
                        dataListIndex[dataLengthIndex] = upRange + dataLengthIndex;
                    }
                    var dataList = new byte[dataLength];
                    for (var dataIndex = 0; dataIndex < dataList.Length; dataIndex++)
                    {
                        dataList[dataIndex] = imageRoiBinary.Data[dataListIndex[dataIndex], pX, 0];
                    }
                    var diff = new int[dataLength - 1];
                    for (var dataLength1Index = 0; dataLength1Index < diff.Length; dataLength1Index++)
                    {
                        // A positive difference marks a step from darker to brighter going down
                        // the column.
                        diff[dataLength1Index] = dataList[dataLength1Index + 1] - dataList[dataLength1Index];
                    }

                    var diffThresholdMax = 0;
                    var diffThresholdMaxIndex = 0;
                    var boolDiffThreshold = false;
                    for (var diffLengthIndex = 0; diffLengthIndex < diff.Length; diffLengthIndex++)
                    {
                        var diffTemp = diff[diffLengthIndex];
                        // Only a strictly larger step replaces the best one, so the first of equal
                        // maxima wins, and a window with no rise keeps the original point.
                        if (diffTemp > diffThresholdMax)
                        {
                            diffThresholdMax = diffTemp;
                            diffThresholdMaxIndex = diffLengthIndex;
                            boolDiffThreshold = true;
                        }
                    }
                    // The new Y is the row just above the largest rise, the last darker pixel. In
                    // the example, a largest rise between rows 19 and 20 has index 2 and sets Y to
                    // 19.
                    upperPointListTemp.Add(boolDiffThreshold ? new Point(point.X, dataListIndex[diffThresholdMaxIndex]) : point);
                }

                // The caller's list is replaced in place, keeping its order and length.
                upperWall.Clear();
                upperWall.AddRange(upperPointListTemp);

                return CarotidIntimaMeasureErrorCode.Success;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement LowerIntimaUpperEdgePointTrim error." + e.Message + "," + e.StackTrace);
                return CarotidIntimaMeasureErrorCode.Failed;
            }
        }

        /// <summary>
        /// 血管内中膜下壁修剪
        /// </summary>
        /// <param name="imageRoiBinary"></param>
        /// <param name="upperWall">上参考线</param>
        /// <param name="lowerWall">下参考线</param>
        /// <returns></returns>
        private CarotidIntimaMeasureErrorCode LowerIntimaLowerEdgePointTrim(Image<Gray, byte> imageRoiBinary, IReadOnlyList<Point> upperWall, List<Point> lowerWall)
        {
            try
            {
                //厚度范围
                var trimRange = Math.Max(2, MinIntimaThickPix / 2);
                var downPointListTemp = new List<Point>();

                for (var index = 0; index < lowerWall.Count; index++)
                {
                    var point = lowerWall[index];
                    // Each lower point starts with a half-width of 2 or half the minimum
                    // thickness, whichever is larger.
                    trimRange = Math.Max(2, MinIntimaThickPix / 2);
                    var pX = point.X;
                    var upRange = point.Y - trimRange;
                    // The window must not start within MinIntimaThickPix rows of this column's
                    // upper point. upperWall is indexed by the same position, so it must be at
                    // least as long as lowerWall.
                    if (upRange < upperWall[index].Y + MinIntimaThickPix)
                    {
                        upRange = upperWall[index].Y + MinIntimaThickPix + 1;
                    }

                    // If that limit lies below the point itself, no window fits and the point is
                    // kept.
                    if (upRange > point.Y)
                    {
                        downPointListTemp.Add(lowerWall[index]);
                        continue;
                    }

                    // The half-width becomes the distance from the window start to the point. For
                    // example, MinIntimaThickPix 10 gives half-width 5; with upper Y 20 and lower
                    // Y 33, start 28 is moved to 31, leaving half-width 2.
                    trimRange = point.Y - upRange;

                    if (trimRange == 0)
                    {
                        downPointListTemp.Add(lowerWall[index]);
                        continue;
                    }

                    // The lower end of the window is capped at the last image row and at
                    // MaxIntimaThickPix below the upper point.
                    if (point.Y + trimRange > Math.Min(imageRoiBinary.Height - 1, upperWall[index].Y + MaxIntimaThickPix))
                    {
                        trimRange = Math.Min(imageRoiBinary.Height - 1, upperWall[index].Y + MaxIntimaThickPix) - point.Y;
                    }
                    if (trimRange <= 0)
                    {
                        downPointListTemp.Add(lowerWall[index]);
                        continue;
                    }

                    upRange = point.Y - trimRange;
                    // Centered window of 2*trimRange+1 rows; its row indices are also clamped to
                    // the last row.
                    var dataLength = 2 * trimRange + 1;
                    // trimRange now holds the full window length, and it is reset for the next
                    // point.
                    trimRange = dataLength;
                    var dataListIndex = new int[dataLength];
                    for (var i = 0; i < dataLength; i++)
                    {
                        dataListIndex[i] = Math.Min(upRange + i, imageRoiBinary.Height - 1);
                    }

                    var dataList = new byte[dataLength];
                    for (var j = 0; j < dataList.Length; j++)
                    {
                        dataList[j] = imageRoiBinary.Data[dataListIndex[j], pX, 0];
                    }
                    var diff = new int[dataLength - 1];
                    for (var count = 0; count < diff.Length; count++)
                    {
                        diff[count] = dataList[count + 1] - dataList[count];
                    }

                    var diffThresholdMax = 0;
                    var diffThresholdMaxIndex = 0;
                    var boolDiffThreshold = false;
                    for (var m = 0; m < diff.Length; m++)
                    {
                        var diffTemp = diff[m];
                        if (diffTemp > diffThresholdMax)
                        {
                            diffThresholdMax = diffTemp;
                            diffThresholdMaxIndex = m;
                            boolDiffThreshold = true;
                        }
                    }

                    for (var n = 0; n < dataList.Length; n++)
                    {
                        // The window samples are binarized with the threshold saved during
                        // preprocessing, to find where the column first crosses from dark to
                        // bright.
                        dataList[n] = dataList[n] > ImageThreshold ? (byte)255 : (byte)0;
                    }

                    var takeFirstIndex = false;
                    var takeFirstNum = 0;
                    // takeFirstNum is the window index of the first dark-to-bright threshold
                    // crossing.
                    for (var useIndex = 1; useIndex < dataList.Length; useIndex++)
                    {
                        if (dataList[useIndex - 1] == 0 && dataList[useIndex] == 255)
                        {
                            takeFirstNum = useIndex;
                            takeFirstIndex = true;
                            break;
                        }
                    }

                    if (takeFirstIndex)
                    {
                        // When there is a crossing, the index moves to the lower, brighter pixel
                        // of the largest rise, unless the first crossing comes earlier. For
                        // example, a largest rise at index 5 gives 6, but a first crossing at 4
                        // makes it 4; the result is capped at the last window index.
                        diffThresholdMaxIndex = Math.Min(Math.Min(diffThresholdMaxIndex + 1, takeFirstNum), dataListIndex.Length - 1);
                    }

                    // The point changes only when some positive rise was found; a threshold
                    // crossing alone never moves it.
                    downPointListTemp.Add(boolDiffThreshold ? new Point(lowerWall[index].X, dataListIndex[diffThresholdMaxIndex]) : lowerWall[index]);
                }

                lowerWall.Clear();
                lowerWall.AddRange(downPointListTemp);

                return CarotidIntimaMeasureErrorCode.Success;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement LowerIntimaLowerEdgePointTrim error." + e.Message + "," + e.StackTrace);
                return CarotidIntimaMeasureErrorCode.Failed;
            }
        }

        /// <summary>
        /// 预处理后的图像处理结果
        /// </summary>
        /// <param name="imageGray"></param>
        /// <param name="rectRoi"></param>
        /// <param name="subtractTheThreshold"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public ImagePreprocessingResult ImagePreprocessingLower(Image<Gray, byte> imageGray, Rectangle rectRoi, int subtractTheThreshold, int num)
        {
            try
            {
                // Cropped copy of the enhanced gray frame; on success it goes out in the result
                // and the caller disposes it.
                var imageRoi = imageGray.Copy(rectRoi);
                // The threshold comes from ImageTools for this ROI and drops by a further 10 on
                // each retry; a negative value stops the retries.
                var threshold = ImageTools.GetThreshold(imageRoi);
                threshold = threshold - subtractTheThreshold;
                if (threshold < 0)
                {
                    return new ImagePreprocessingResult(false);
                }

                // Stored for LowerIntimaLowerEdgePointTrim, which binarizes its search windows
                // with this same value.
                this.ImageThreshold = threshold;

                var imageRoiCanny = new Image<Gray, byte>(imageRoi.Width, imageRoi.Height);

                using (Image<Gray, byte> grayTemp = new Image<Gray, byte>(imageRoi.Width, imageRoi.Height))
                {
                    //灰度图做二值化运算
                    CvInvoke.Threshold(imageRoi, grayTemp, (double)threshold, 255.0, Emgu.CV.CvEnum.ThresholdType.Binary);

                    //中值平滑只给未来的Canny算子提供轮廓相对稳定和清晰的图像
                    CvInvoke.MedianBlur(grayTemp, grayTemp, 3);

                    //去除井字干扰图像
                    RemoveImpurity(grayTemp);

                    //Canny算法对未来选取边界提供优化支持
                    CvInvoke.Canny(grayTemp, imageRoiCanny, threshold, 255, 3, false);

                    // Contours other than the chosen full-width one are erased in place, and the
                    // same image object comes back.
                    imageRoiCanny = GetImageCanny(imageRoiCanny, out var maxVectorPointList);

                    // At least one contour spanning nearly the whole width means an edge was found
                    // at this threshold.
                    if (maxVectorPointList.Count != 0)
                    {
                        return new ImagePreprocessingResult(imageRoi, imageRoiCanny, true);
                    }

                    num++;
                    // Attempts run with num 0 to 10: up to eleven tries with reductions of 0, 10,
                    // up to 100, unless the threshold goes negative first.
                    if (num > 10)
                    {
                        return new ImagePreprocessingResult(false);
                    }

                    imageRoi.Dispose();
                    imageRoiCanny?.Dispose();

                    // The failed attempt's images are released before retrying on imageGray, which
                    // this method does not modify.
                    return ImagePreprocessingLower(imageGray, rectRoi, subtractTheThreshold + 10, num);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement ImagePreprocessingLower error." + e.Message + "," + e.StackTrace);
                return new ImagePreprocessingResult(false);
            }
        }

        /// <summary>
        /// 处理边角区域数据
        /// </summary>
        /// <param name="imageCanny"></param>
        /// <param name="maxVectorPointList"></param>
        /// <returns></returns>
        private Image<Gray, byte> GetImageCanny(Image<Gray, byte> imageCanny, out List<VectorOfPoint> maxVectorPointList)
        {
            try
            {
                maxVectorPointList = new List<VectorOfPoint>();

                var contours = ImageTools.FindContours(imageCanny);
                var index = new List<int>();

                //判断轮廓位置是否在边角区域
                var block = imageCanny.Width / 10;
                // A contour is a candidate when its bounding box is wider than the image width
                // minus a tenth of it. For example, width 200 gives block 20, so the box must be
                // wider than 180 pixels.
                for (int i = 0; i < contours.Size; i++)
                {
                    var boundingRectangle = CvInvoke.BoundingRectangle(contours[i]);
                    if (imageCanny.Width - boundingRectangle.Width < block)
                    {
                        maxVectorPointList.Add(contours[i]);
                        index.Add(i);
                    }
                }

                //只有边角区域的曲线，该区域的数据置零
                if (maxVectorPointList.Count == 1)
                {
                    //剔除边角区域数据
                    for (var indexContours = 0; indexContours < contours.Size; indexContours++)
                    {
                        // With a single candidate, the points of every other contour are set to 0,
                        // leaving only that curve for the column scan.
                        if (indexContours != index[0])
                        {
                            var pointsArray = contours[indexContours].ToArray();
                            var pointArrayNum = pointsArray.Length;
                            for (var pointArrayIndex = 0; pointArrayIndex < pointArrayNum; pointArrayIndex++)
                            {
                                imageCanny.Data[pointsArray[pointArrayIndex].Y, pointsArray[pointArrayIndex].X, 0] = 0;
                            }
                        }
                    }
                }

                //边角区域有两条以上
                if (maxVectorPointList.Count <= 1) return imageCanny;

                //计算每个轮廓的方差
                var dataVariance = new List<double>();

                // With two or more candidates, the one with the lowest variance from GetVariance
                // is chosen first. A variance of 1000000 or more is never chosen, and index 0
                // remains when none is lower.
                var resultIndex = 0;
                var dataMix = 1000000.0;

                for (int i = 0; i < maxVectorPointList.Count; i++)
                {
                    //计算轮廓的方差
                    var temporalVariance = this.GetVariance(maxVectorPointList[i]);

                    dataVariance.Add(temporalVariance);
                    if (temporalVariance >= dataMix) continue;

                    dataMix = temporalVariance;
                    resultIndex = i;
                }

                for (int i = 0; i < dataVariance.Count; i++)
                {
                    if (i == resultIndex) continue;

                    // Another candidate whose variance differs from the lowest by less than half
                    // of it replaces the choice if its first contour point has a smaller Y,
                    // meaning it lies higher. The comparison is against the current choice, which
                    // can change during the loop.
                    if (!(Math.Abs(dataVariance[i] - dataMix) < dataMix / 2)) continue;

                    var imageI = contours[index[i]][0].Y;
                    var imageResult = contours[index[resultIndex]][0].Y;
                    if (imageI < imageResult)
                    {
                        resultIndex = i;
                    }
                }

                //剔除边角区域数据
                for (var indexContours = 0; indexContours < contours.Size; indexContours++)
                {
                    // Every contour except the chosen one is erased point by point.
                    if (indexContours == index[resultIndex]) continue;

                    var pointsArray = contours[indexContours].ToArray();
                    var pointArrayNum = pointsArray.Length;
                    for (var pointArrayIndex = 0; pointArrayIndex < pointArrayNum; pointArrayIndex++)
                    {
                        imageCanny.Data[pointsArray[pointArrayIndex].Y, pointsArray[pointArrayIndex].X, 0] = 0;
                    }
                }

                return imageCanny;
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement GetImageCanny error." + e.Message + "," + e.StackTrace);
                maxVectorPointList = new List<VectorOfPoint>();
                // On error the image is returned unchanged with an empty candidate list, which the
                // caller treats like a failed attempt.
                return imageCanny;
            }
        }

        /// <summary>
        /// 剔除异常点
        /// </summary>
        /// <param name="wallPointList">血管壁坐标点集合</param>
        private void ExcludeExceptionsOnePoint(List<Point> wallPointList)
        {
            try
            {
                var count = wallPointList.Count;
                // Lists of fewer than three points are left untouched.
                if (count < 3)
                    return;

                //存储处理后的坐标点
                var handled = new List<Point>();

                //X轴开始处的点处理
                var x0 = wallPointList[0].Y;
                var x1 = wallPointList[1].Y;
                // The first point is compared only with its right neighbor. A jump of more than 3
                // rows counts as an adjustment, and the output takes that neighbor's Y in either
                // case.
                if (Math.Abs(x0 - x1) > 3)
                {
                    wallPointList[0] = new Point(wallPointList[0].X, x1);
                    this._invalidSmoothedPointNum++;
                }
                handled.Add(new Point(wallPointList[0].X, x1));

                for (var i = 1; i < count - 1; i++)
                {
                    var x = wallPointList[i].Y;
                    var x1Down = wallPointList[i - 1].Y;
                    var x1Up = wallPointList[i + 1].Y;
                    // A middle point counts as a spike only if it jumps more than 2 rows from its
                    // left neighbor and more than 3 from its right one. It then becomes their
                    // integer mean and is counted; for example, 10, 20, 11 turns the middle value
                    // into 10. Neighbors are read from the unchanged input, so a replaced point
                    // does not affect the next test.
                    if (Math.Abs(x - x1Down) > 2 && Math.Abs(x - x1Up) > 3)
                    {
                        handled.Add(new Point(wallPointList[i].X, (x1Down + x1Up) / 2));
                        this._invalidSmoothedPointNum++;
                    }
                    else
                    {
                        handled.Add(new Point(wallPointList[i].X, wallPointList[i].Y));
                    }
                }

                //X轴结束处的点处理
                if (Math.Abs(wallPointList.Last().Y - wallPointList[count - 1].Y) > 3)
                {
                    handled.Add(new Point(wallPointList[count - 1].X, wallPointList[count - 1].Y));
                    this._invalidSmoothedPointNum++;
                }
                else
                {
                    handled.Add(wallPointList.Last());
                }

                // The input list is replaced in place with the same number of points.
                wallPointList.Clear();
                wallPointList.AddRange(handled);
            }
            catch (Exception e)
            {
                Logger.WriteLineError("CarotidLowerIntimaMeasurement ExcludeExceptionsOnePoint error." + e.Message + "," + e.StackTrace);
            }
        }
        #endregion 内部函数
    }
}
