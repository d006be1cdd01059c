/*
 * Measures the thickness of a thin bright band in a grayscale image region and returns the
 * boundary points and statistics. MeasureApi optionally boosts contrast and sharpens, then crops
 * and thresholds the region. MeasureUpperWall finds a lower boundary in each column of the Canny
 * image, then searches upward within a thickness window for the upper boundary. Both point sets
 * pass through outlier removal and smoothing before statistics are taken and scaled by the
 * physical size of a pixel. ImagePreprocessingUpper must run before measuring, because it sets
 * ImageThreshold. Each measurement overwrites the instance fields and the base-class pixel limits.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectIntima
{
    /// <summary>
    /// Each call to MeasureUpperWall overwrites the instance fields, so one instance serves one
    /// measurement at a time.
    /// </summary>
    public class CarotidUpperIntimaMeasurement : CarotidIntimaMeasurement
    {
        /// <summary>
        /// Upper boundary points of the last successful measurement, in full-image coordinates,
        /// paired by index with _lowerPoint.
        /// </summary>
        private readonly List<Point> _upperPoint = new List<Point>();

        private readonly List<Point> _lowerPoint = new List<Point>();

        /// <summary>
        /// Reset to zero for each measurement and handed to GetDataStatistics together with the
        /// smoothed-point counter.
        /// </summary>
        private int _invalidPitPointsNum;

        /// <summary>
        /// Running count of points that outlier removal, clamping or smoothing moved during the
        /// current measurement.
        /// </summary>
        private int _invalidSmoothedPointNum;

        private CarotidIntimaMeasureParameter _measureParameter;

        /// <summary>
        /// Crop of the thresholded image to the current rectRoi. MeasureUpperWall creates it and
        /// disposes it in its finally block.
        /// </summary>
        private Image<Gray, byte> _imageRoiBinary;

        private Image<Gray, byte> _imageRoiCanny;

        /// <summary>对颈动脉外膜进行测量</summary>
        /// <param name="measureParameter"></param>
        /// <returns></returns>
        public CarotidIntimaMeasureResult MeasureApi(CarotidIntimaMeasureParameter measureParameter)
        {
            //未提供图片
            if (measureParameter.Image == null)
            {
                // Without a source image there is nothing to convert, so this fails before any
                // allocation.
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }

            // This gray copy is owned here and released in the finally block, whichever way the
            // method exits.
            var imageGray = new Image<Gray, byte>(measureParameter.Image);

            try
            {
                // Contrast and sharpening are applied only when the matching flag is false, so an
                // image the caller already adjusted is not adjusted a second time.
                OptimizeImageQuality(imageGray, measureParameter.ImageProcessState.ContrastChanged,
                    measureParameter.ImageProcessState.SharpnessChanged);

                var rectRoi = GetImageRoi(measureParameter.SelectRoi, imageGray.Size);

                //图像预处理
                var imagePreprocessingResult = ImagePreprocessingUpper(imageGray, rectRoi, 0);
                //图像预处理失败
                if (!imagePreprocessingResult.IsSuccess)
                {
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                //执行颈动脉外膜测量
                var measureResult = MeasureUpperWall(imagePreprocessingResult.ImageRoiBinary,
                    imagePreprocessingResult.ImageRoiCanny,
                    rectRoi,
                    imagePreprocessingResult.ImageRoiBinary.ROI,
                    measureParameter.PhysicalPerPixel);
                // These can be released here because MeasureUpperWall works on its own cropped
                // copies.
                imagePreprocessingResult.ImageRoiBinary?.Dispose();
                imagePreprocessingResult.ImageRoiCanny?.Dispose();
                return measureResult;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement MeasureApi error." + ex.Message + "," + ex.StackTrace);
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }
            finally
            {
                imageGray.Dispose();
            }
        }

        public static Image<Gray, byte> ImagePreprocessing(CarotidIntimaMeasureParameter measureParameter)
        {
            var imageGray = new Image<Gray, byte>(measureParameter.Image);

            OptimizeImageQuality(imageGray, measureParameter.ImageProcessState.ContrastChanged,
                measureParameter.ImageProcessState.SharpnessChanged);

            return imageGray;
        }

        private static void OptimizeImageQuality(Image<Gray, byte> imageGray, bool contrastChanged,
            bool sharpnessChanged)
        {
            if (!contrastChanged)
            {
                // Each pixel becomes 1.5·v − 10, saturated to a byte. For example, 100 becomes 140
                // and 180 becomes 255, because 260 is clipped.
                CvInvoke.cvConvertScale(imageGray, imageGray, 1.5, -10);
            }

            if (!sharpnessChanged)
            {
                // The weights sum to 1 (9 − 4·2), so flat areas keep their brightness while edges
                // are amplified.
                ConvolutionKernelF sharpenKernel = new ConvolutionKernelF(new float[,] { { 0, -2, 0 }, { -2, 9, -2 }, { 0, -2, 0 } });
                // An anchor of (-1, -1) centers the kernel, and the filter writes back into the
                // same image.
                CvInvoke.Filter2D(imageGray, imageGray, sharpenKernel, new Point(-1, -1), 0, BorderType.Default);
            }
        }

        /// <summary>
        /// 测量颈动脉外膜
        /// </summary>
        /// <param name="imageRoiBinary">ROI区域图像</param>
        /// <param name="imageRoiCanny"></param>
        /// <param name="originalImageRectRoi"></param>
        /// <param name="rectRoi"></param>
        /// <param name="physicalPerPixel"></param>
        /// <returns></returns>
        public CarotidIntimaMeasureResult MeasureUpperWall(Image<Gray, byte> imageRoiBinary,
            Image<Gray, byte> imageRoiCanny,
            Rectangle originalImageRectRoi,
            Rectangle rectRoi,
            float physicalPerPixel)
        {
            try
            {
                //ROI区域小于3x3
                if (rectRoi.Width < 3 || rectRoi.Height < 3)
                {
                    Logger.WriteLineError("CarotidUpperIntimaMeasurement MeasureUpperWall error.Selected roi is too small.");
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                // The lists and counters are cleared here because a recursive call after an ROI
                // shrink must start from nothing.
                _upperPoint.Clear();
                _lowerPoint.Clear();
                _invalidPitPointsNum = 0;
                _invalidSmoothedPointNum = 0;

                PhysicalPerPixel = physicalPerPixel;

                // This converts the physical limit to pixels. For example, a limit of 1.5 at 0.1
                // per pixel gives 15 pixels, capped at the ROI height so the window never leaves
                // the crop.
                var temp = UpperWallMaxIntimaThick * (1 / PhysicalPerPixel);
                MaxIntimaThickPix = Math.Min((int)temp, rectRoi.Height);
                MinIntimaThickPix = (int)(UpperMinIntimaThick * (1 / PhysicalPerPixel));

                // Copies left by an earlier or recursive call are released before they are
                // replaced.
                _imageRoiBinary?.Dispose();
                _imageRoiCanny?.Dispose();

                // Both crops share rectRoi, so a point (x, y) refers to the same pixel in each
                // image.
                _imageRoiBinary = imageRoiBinary.Copy(rectRoi);
                _imageRoiCanny = imageRoiCanny.Copy(rectRoi);

                // rectRoi is passed by reference because the callee may shrink its height and
                // return 2.
                var tempResult = GetUpperMeasureCarotidPoint(originalImageRectRoi, ref rectRoi, MaxIntimaThickPix);

                //rectRoi的高度已经修改
                if (tempResult == 2)
                {
                    // The recursion ends. A shrink happens only when maxY < height − 10, and the
                    // new height maxY + 9 is therefore at least 2 rows smaller. Repeated shrinks
                    // end in success, failure, or the 3×3 size check.
                    return MeasureUpperWall(imageRoiBinary, imageRoiCanny, originalImageRectRoi, rectRoi, physicalPerPixel);
                }

                //rectRoi的高度没有变化且获取测量点失败
                if (tempResult != 0)
                {
                    return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
                }

                //rectRoi的高度没有变化且成功获取测量点

                var tempStatistics = GetDataStatistics(_upperPoint, _lowerPoint, _invalidPitPointsNum, _invalidSmoothedPointNum);

                // A statistics error code is passed through as is, so the caller sees why the
                // measurement failed.
                if (tempStatistics.ErrorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return new CarotidIntimaMeasureResult(tempStatistics.ErrorCode);
                }

                // Pixel statistics are scaled by PhysicalPerPixel·10. For example, MaxThick = 8 at
                // 0.01 per pixel gives 0.8.
                var transformRatio = PhysicalPerPixel * 10;
                var maxThickness = (float)(tempStatistics.MaxThick * transformRatio);
                var minThickness = (float)(tempStatistics.MinThick * transformRatio);
                var avgThickness = (float)(tempStatistics.AverageThick * transformRatio);
                var validPointsNum = tempStatistics.ValidPointsNum;
                var sdThickness = tempStatistics.SdThickness;
                var thicknessStd = tempStatistics.ThicknessStd;

                // The point lists are copied, so the result does not change when the next
                // measurement clears the fields.
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Success,
                    new List<Point>(_upperPoint),
                    new List<Point>(_lowerPoint),
                    maxThickness,
                    minThickness,
                    avgThickness,
                    sdThickness,
                    validPointsNum,
                    thicknessStd);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"CarotidUpperIntimaMeasurement MeasureUpperWall error.{ex.Message},{ex.StackTrace}");
                return new CarotidIntimaMeasureResult(CarotidIntimaMeasureErrorCode.Failed);
            }
            finally
            {
                // The crops are released on every exit path. A recursive call has already disposed
                // its own crops, and these references point to them.
                _imageRoiCanny?.Dispose();
                _imageRoiBinary?.Dispose();
            }
        }

        /// <summary>
        /// 从Canny图像提取颈动脉内膜下轮廓点
        /// </summary>
        /// <param name="imageCanny"></param>
        /// <returns></returns>
        private List<Point> GetOriginalLowerPoint(Image<Gray, byte> imageCanny)
        {
            //思路：从下向上查找，遇到第一个白色点Canny去除杂质
            RemoveImpurity(imageCanny);

            // The list holds one point per column, with X equal to the column index.
            // ExcludeExceptionsPoints relies on this when it writes to wallPointList[point.X].
            var lowerPointList = new List<Point>();

            var dataList = new List<byte>();
            var widthEdge = imageCanny.Width;
            var heightEdge = imageCanny.Height;
            for (var i = 0; i < widthEdge; i++)
            {
                dataList.Clear();
                // The column is read bottom to top, so index 0 of dataList is the last row.
                for (var j = heightEdge - 1; j > -1; j--)
                {
                    dataList.Add(imageCanny.Data[j, i, 0]);
                }

                // For example, with height 50 and the lowest bright pixel at row 40, the scan
                // stops at k = 9 and returns 50 − 10 = 40. An empty column yields 50, one row past
                // the bottom.
                var yLowerPoint = GetUpperIntimaLowerEdgePoints(dataList);
                lowerPointList.Add(new Point(i, yLowerPoint));
            }
            return lowerPointList;
        }

        /// <summary>
        /// 获取颈动脉上的测量点（包括上下缘）
        /// </summary>
        /// <param name="originalImageRectRoi"></param>
        /// <param name="rectRoi"></param>
        /// <param name="thick"></param>
        /// <returns>0成功获取,1获取失败,2重新设置rectRoi的高度</returns>
        private int GetUpperMeasureCarotidPoint(Rectangle originalImageRectRoi, ref Rectangle rectRoi, int thick)
        {
            try
            {
                var upperPointListTemp = new List<Point>();
                var lowerPointListTemp = new List<Point>();

                //找到初始的用来平滑的内膜轮廓点
                var lowerPoints = GetOriginalLowerPoint(_imageRoiCanny);

                //去掉上下两点偏差较大的情况
                ExcludeExceptionsOnePoint(lowerPoints);
                //去除过长孤立直线
                ExcludeExceptionsPoints(lowerPoints);

                // The smoother's count of changed points is added to the running total. Its point
                // list replaces the raw boundary.
                var smoothResult = PointsSmooth.SmoothLine(lowerPoints);
                lowerPoints = smoothResult.Points.ToList();
                _invalidSmoothedPointNum = _invalidSmoothedPointNum + smoothResult.InvalidNumber;

                // The lowest boundary row (largest Y) sets how much of the crop below it is kept.
                var maxY = lowerPoints.Max(o => o.Y);

                //ROI区域底部与下壁的距离大于10就重新划分ROI区域
                if (_imageRoiBinary.Height - maxY > 10)
                {
                    // For example, with crop height 80 and maxY 50, the gap of 30 exceeds 10, so
                    // the height becomes 59. The retry then works on a tighter crop that ends 9
                    // rows below the boundary.
                    rectRoi = new Rectangle(rectRoi.Left, rectRoi.Top, rectRoi.Width, maxY + 9);
                    return 2;
                }

                //通过lowerPoints初步判断上壁点
                var upperPoints = GetUpperEdgePointsInUpperIntima(_imageRoiBinary, lowerPoints, thick);

                // An empty list is how GetUpperEdgePointsInUpperIntima reports a failed or invalid
                // search.
                if (upperPoints.Count == 0)
                {
                    return 1;
                }

                //通过lowerPoints修剪upperPoints
                smoothResult = PointsSmooth.SmoothLineUpperWall(upperPoints, lowerPoints);
                // The upper points are smoothed against the lower line, so the two curves are
                // handled as a pair.
                upperPoints = smoothResult.Points.ToList();
                _invalidSmoothedPointNum = _invalidSmoothedPointNum + smoothResult.InvalidNumber;

                // This forces at least MinIntimaThickPix between the two lines before the final
                // joint smoothing.
                RemoveInvalidUpperWallPoints(upperPoints, lowerPoints, out var invalidTempPointTemp);
                _invalidSmoothedPointNum = _invalidSmoothedPointNum + invalidTempPointTemp;

                // A non-success code here ends the attempt with 1. The caller treats that as
                // failure, without an ROI change.
                var errorCode = PointsSmooth.SmoothUpperIntimaTwoLine(upperPoints, lowerPoints, out var invalidTempPointsTemp);
                _invalidSmoothedPointNum = _invalidSmoothedPointNum + invalidTempPointsTemp;

                if (errorCode != CarotidIntimaMeasureErrorCode.Success)
                {
                    return 1;
                }

                // Only indices present in both lists become measurement pairs.
                var shortestNum = Math.Min(upperPoints.Count, lowerPoints.Count);

                //截取后的ROI区域所测量到的上下壁坐标点
                for (var i = 0; i < shortestNum; i++)
                {
                    // The upper Y is clamped at 0 and the lower Y at the last row of rectRoi, then
                    // both are shifted by rectRoi's offset.
                    var y1 = upperPoints[i].Y;
                    if (y1 < 0)
                    {
                        y1 = 0;
                    }
                    var y2 = lowerPoints[i].Y;
                    if (y2 > rectRoi.Height - 1)
                    {
                        y2 = rectRoi.Height - 1;
                    }
                    upperPointListTemp.Add(new Point(upperPoints[i].X + rectRoi.Left, y1 + rectRoi.Top));
                    lowerPointListTemp.Add(new Point(lowerPoints[i].X + rectRoi.Left, y2 + rectRoi.Top));
                }
                //清除上一次的测量结果
                _upperPoint.Clear();
                // These fields are replaced only after every step has succeeded, so a failed
                // attempt adds no points.
                _lowerPoint.Clear();
                //截取后的ROI区域就是真正的测量点
                for (var i = 0; i < shortestNum; i++)
                {
                    // In the second pass, the values are clamped against the original rectangle
                    // and shifted by its offset into full-image coordinates.
                    var y1 = upperPointListTemp[i].Y;
                    if (y1 < 0)
                    {
                        y1 = 0;
                    }
                    var y2 = lowerPointListTemp[i].Y;
                    if (y2 > originalImageRectRoi.Height - 1)
                    {
                        y2 = originalImageRectRoi.Height - 1;
                    }
                    _upperPoint.Add(new Point(upperPoints[i].X + originalImageRectRoi.Left, y1 + originalImageRectRoi.Top));
                    _lowerPoint.Add(new Point(lowerPoints[i].X + originalImageRectRoi.Left, y2 + originalImageRectRoi.Top));
                }

                // 0 signals that _upperPoint and _lowerPoint hold a complete result.
                return 0;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement GetUpperMeasureCarotidPoint error." + ex.Message + "," + ex.StackTrace);
                return 1;
            }
        }

        /// <summary>
        /// The upper list is assumed to have at least as many entries as the lower list, because
        /// the loop runs over the lower list's count.
        /// </summary>
        private void RemoveInvalidUpperWallPoints(IList<Point> upperPointListTemp,
            IReadOnlyList<Point> lowerPointListTemp, out int num)
        {
            num = 0;

            var count = lowerPointListTemp.Count;

            for (var j = 0; j < count; j++)
            {
                // Smaller Y is higher in the image. For example, with a lower point at 40 and
                // MinIntimaThickPix 5, the limit is 35. An upper point at 37 is moved up to 35 and
                // counted, while one at 30 is left alone.
                if (upperPointListTemp[j].Y <= Math.Max(lowerPointListTemp[j].Y - MinIntimaThickPix, 0))
                {
                    continue;
                }

                // The limit is floored at 0, so a boundary near the top of the crop cannot produce
                // a negative row.
                var p0 = new Point(upperPointListTemp[j].X, Math.Max(lowerPointListTemp[j].Y - MinIntimaThickPix, 0));
                upperPointListTemp[j] = p0;
                num++;
            }
        }

        /// <summary>
        /// 用上壁点和下壁点来划分上壁点的所在区域,依次得到所有上壁点
        /// </summary>
        /// <param name="imageRoiBinary">ROI区域的二值图像</param>
        /// <param name="lowerWallPoints"></param>
        /// <param name="thick">一般第一次测量传入内膜最大值，第二次测量传入内膜最大值和最小值的平均</param>
        private List<Point> GetUpperEdgePointsInUpperIntima(
            Image<Gray, byte> imageRoiBinary,
            IReadOnlyList<Point> lowerWallPoints,
            int thick)
        {
            try
            {
                // A zero or negative thickness means the pixel limits could not be derived, so no
                // search is made.
                if (thick <= 0)
                {
                    return new List<Point>();
                }

                // Crops shorter than MinRoiHeight are refused, and the caller turns the empty list
                // into a failure.
                if (imageRoiBinary.Height < MinRoiHeight)
                {
                    return new List<Point>();
                }

                // The start offset is the midpoint of the minimum and the given thickness. For
                // example, with a minimum of 5 and thick 15, the offset is 10.
                thick = (MinIntimaThickPix + thick) / 2;

                // Each initial upper point sits straight above its lower point by that offset,
                // floored at row 0. Both lists therefore have the same length and X values.
                var upperWall = lowerWallPoints.Select(point =>
                    new Point(point.X, Math.Max(0, point.Y - thick))
                ).ToList();

                //修剪测量点
                return UpperIntimaUpperEdgePointTrim(imageRoiBinary, upperWall, lowerWallPoints) != CarotidIntimaMeasureErrorCode.Success ?
                    new List<Point>() : upperWall;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement GetUpperEdgePointsInUpperIntima error." + ex.Message + "," + ex.StackTrace);
                return new List<Point>();
            }
        }

        /// <summary>
        /// 颈动脉内膜上壁点的修剪，修剪至颈动脉内膜管壁的真实位置
        /// </summary>
        /// <param name="imageRoiBinary"></param>
        /// <param name="upperWall"></param>
        /// <param name="lowerWall"></param>
        private CarotidIntimaMeasureErrorCode UpperIntimaUpperEdgePointTrim(
            Image<Gray, byte> imageRoiBinary,
            List<Point> upperWall,
            IReadOnlyList<Point> lowerWall)
        {
            try
            {
                //分为最大管壁厚度grossTrim
                var thickInterval = (MaxIntimaThickPix - MinIntimaThickPix) / 2;

                //1.Gross trim (grossTrim)
                var pointsList = new List<Point>();

                // Half the thickness range is searched above and below each initial point. For
                // example, with a maximum of 15 and a minimum of 5, the interval is 5, so for y =
                // 20 and a lower point at 40 the rows searched run from 25 up to 15.
                for (var i = 0; i < upperWall.Count; i++)
                {
                    var point = upperWall[i];
                    var x = point.X;
                    //这儿的a不按照规则写得更好看，和matlab版本保持一致
                    var yBot = Math.Min(lowerWall[i].Y, point.Y + thickInterval);
                    //yBot-i<=yTop
                    var yTop = Math.Max(0, point.Y - thickInterval);
                    // A zero-height window has no pixel pairs to compare, so the initial point is
                    // kept.
                    if (yTop == yBot)
                    {
                        pointsList.Add(upperWall[i]);
                        continue;
                    }

                    // The window length includes both ends, so rows 25 to 15 give 11 samples.
                    var temp = yBot - yTop + 1;
                    var yTemp = new int[temp];
                    for (var j = 0; j < temp; j++)
                    {
                        // yTemp[0] is the bottom row, and the index grows upward through the
                        // window.
                        yTemp[j] = Math.Max(yBot - j, 0);
                    }

                    var dataTemp = new byte[temp];
                    for (var j = 0; j < dataTemp.Length; j++)
                    {
                        dataTemp[j] = imageRoiBinary.Data[yTemp[j], x, 0];
                    }

                    var differValue = new int[temp - 1];
                    for (var j = 0; j < differValue.Length; j++)
                    {
                        // Each difference is the next row up minus the current row, so a positive
                        // value means the image gets brighter going upward.
                        differValue[j] = dataTemp[j + 1] - dataTemp[j];
                    }

                    var maxDiffer = 0;
                    var maxIndex = 0;
                    var isExist = false;
                    for (var j = 0; j < differValue.Length; j++)
                    {
                        var tempDiff = differValue[j];
                        // The strict comparison keeps the first, lowest position of the largest
                        // rise, and ignores steps that are flat or get darker.
                        if (tempDiff <= maxDiffer)
                        {
                            continue;
                        }

                        maxDiffer = tempDiff;
                        maxIndex = j;
                        isExist = true;
                    }

                    for (var j = 0; j < dataTemp.Length; j++)
                    {
                        if (dataTemp[j] > ImageThreshold)
                        {
                            dataTemp[j] = 255;
                        }

                        dataTemp[j] = 0;
                    }

                    // The boundary is placed at the darker pixel just below the strongest rise.
                    // For example, row 22 at 0 and row 21 at 200 gives row 22. With no rise at
                    // all, the point falls onto the lower boundary.
                    var upPoint = isExist
                        ? new Point(lowerWall[i].X, yTemp[maxIndex])
                        : lowerWall[i];

                    pointsList.Add(upPoint);
                }

                // The list passed in is updated in place, so the caller's reference now holds the
                // trimmed points.
                upperWall.Clear();
                upperWall.AddRange(pointsList);

                return CarotidIntimaMeasureErrorCode.Success;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement UpperIntimaUpperEdgePointTrim error." + ex.Message + "," + ex.StackTrace);
                return CarotidIntimaMeasureErrorCode.Failed;
            }
        }

        /// <summary>
        /// 获取下壁边缘坐标点
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        private static int GetUpperIntimaLowerEdgePoints(IReadOnlyList<byte> dataList)
        {
            // If no pixel passes the test, index stays 0 and the result equals the column height.
            var index = 0;

            var count = dataList.Count;

            for (var i = 0; i < count; i++)
            {
                //颈动脉白色点
                if (!(dataList[i] > 10))
                {
                    continue;
                }
                // index is one past the hit position, so count − index converts it back to a row
                // number counted from the top.
                index = i + 1;
                break;
            }

            var y = count - index;

            return y;
        }

        /// <summary>
        /// 对图片ROI区域进行预处理,将灰度图转为阈值化的二值化图像
        /// </summary>
        /// <param name="imageGray"></param>
        /// <param name="rectRoi"></param>
        /// <param name="subtractTheThreshold"></param>
        /// <returns></returns>
        public ImagePreprocessingResult ImagePreprocessingUpper(Image<Gray, byte> imageGray, Rectangle rectRoi, int subtractTheThreshold)
        {
            try
            {
                //截取出ROI区域的图像
                var imageRoiGray = imageGray.Copy(rectRoi);

                //获取该颈动脉图像的最佳阈值
                var threshold = ImageTools.GetThreshold(imageRoiGray);

                // The adjusted threshold is floored at 0, because a subtraction larger than the
                // threshold would otherwise go negative.
                threshold -= subtractTheThreshold;
                if (threshold < 0)
                    threshold = 0;

                // The threshold is stored for the base class and for the later boundary trimming,
                // so this method must run before MeasureUpperWall.
                ImageThreshold = threshold;

                //将灰度图转为阈值化的二值化图像
                var imageRoiBinary = new Image<Gray, byte>(imageRoiGray.Width, imageRoiGray.Height);
                // ToZero keeps pixels above the threshold at their gray value and sets the rest to
                // 0. The binary image still carries intensity, which the upward rise search relies
                // on.
                CvInvoke.Threshold(imageRoiGray, imageRoiBinary, threshold, 255, ThresholdType.ToZero);

                return new ImagePreprocessingResult(imageRoiGray, imageRoiBinary, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement ImagePreprocessingUpper error." + ex.Message + "," + ex.StackTrace);
                return new ImagePreprocessingResult(false);
            }
        }

        /// <summary>
        /// 去除过于奇异的点,扁平化点集
        /// </summary>
        /// <param name="wallPointList"></param>
        private void ExcludeExceptionsOnePoint(List<Point> wallPointList)
        {
            try
            {
                // Fewer than 3 points leave no middle point that has two neighbors.
                var count = wallPointList.Count;
                //当测量点数很少时，不要去除异常点
                if (count < 3)
                {
                    return;
                }

                // Flat top smoothly
                var newPointsList = new List<Point>();

                // The first point has only a right neighbor, so a jump of more than 2 rows
                // replaces it with that neighbor's Y and is counted.
                var oneY = wallPointList[0].Y;
                var twoY = wallPointList[1].Y;
                //第一个点去除过于奇异的点
                var diff2 = Math.Abs(oneY - twoY) > 2;
                if (diff2)
                {
                    wallPointList[0] = new Point(wallPointList[0].X, twoY);
                    _invalidSmoothedPointNum++;
                }

                // The new list's first point always takes the second point's Y.
                newPointsList.Add(new Point(wallPointList[0].X, twoY));

                //1到倒数第二个数，一次去除过于奇异的点
                for (var i = 1; i < count - 1; i++)
                {
                    // Neighbors are read from the unmodified list, so a corrected point does not
                    // affect the test for the next one.
                    var y = wallPointList[i].Y;
                    var leftY = wallPointList[i - 1].Y;
                    var rightY = wallPointList[i + 1].Y;

                    // Only an isolated spike that differs from both neighbors by more than 2 is
                    // changed. A step shared with one neighbor is kept.
                    var diff = Math.Abs(y - leftY) > 2 && Math.Abs(y - rightY) > 2;
                    if (diff)
                    {
                        // The spike is replaced by the integer mean of its neighbors. For example,
                        // 30, 36, 31 becomes 30, 30, 31, since 61 / 2 = 30.
                        newPointsList.Add(new Point(wallPointList[i].X, (leftY + rightY) / 2));
                        _invalidSmoothedPointNum++;
                    }
                    else
                    {
                        newPointsList.Add(new Point(wallPointList[i].X, wallPointList[i].Y));
                    }
                }

                //最后一个
                if (Math.Abs(wallPointList.Last().Y - wallPointList[count - 1].Y) > 2)
                {
                    newPointsList.Add(new Point(wallPointList[count - 1].X, wallPointList[count - 1].Y));
                    _invalidSmoothedPointNum++;
                }
                else
                {
                    // The last point is carried over as it stands.
                    newPointsList.Add(wallPointList.Last());
                }

                // The input list is updated in place, so the caller keeps the same list object.
                wallPointList.Clear();
                wallPointList.AddRange(newPointsList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement ExcludeExceptionsOnePoint error." + ex.Message + "," + ex.StackTrace);
            }
        }

        /// <summary>
        /// 去除组中轮廓线（长直线）中奇异的点
        /// </summary>
        /// <param name="wallPointList"></param>
        private void ExcludeExceptionsPoints(IList<Point> wallPointList)
        {
            try
            {
                var num = wallPointList.Count;

                if (num < 3)
                {
                    return;
                }

                // Keep lowest part only
                var collections = new List<List<Point>>();

                // The points are split into runs in which neighboring Y values differ by at most 2
                // rows.
                var segmentStart = 0;
                for (var i = 1; i < num; i++)
                {
                    if (Math.Abs(wallPointList[i].Y - wallPointList[i - 1].Y) <= 2)
                    {
                        continue;
                    }

                    // A run ends just before the first point that jumps by more than 2.
                    var segment = wallPointList.Skip(segmentStart).Take(i - segmentStart).ToList();
                    collections.Add(segment);
                    segmentStart = i;
                }

                var lastSegment = wallPointList.Skip(segmentStart).Take(wallPointList.Count - segmentStart).ToList();
                collections.Add(lastSegment);

                // A single run means there are no jumps left, which ends the recursion.
                if (segmentStart == 0)
                {
                    return;
                }

                // Only the first two runs are compared in each pass.
                var firstCount = collections[0].Count;
                var secondCount = collections[1].Count;
                var replacedPoints = new List<Point>();
                var replaceY = 0;

                // The shorter run is flattened to the Y of the longer run's edge point that
                // touches it.
                if (firstCount < secondCount)
                {
                    replacedPoints = collections[0];
                    replaceY = collections[1][0].Y;
                }

                if (firstCount == secondCount)
                {
                    // When the runs are the same length, the run whose touching edge is lower in
                    // the image (larger Y) is kept.
                    if (collections[0].Last().Y > collections[1][0].Y)
                    {
                        replacedPoints = collections[1];
                        replaceY = collections[0].Last().Y;
                    }
                    else
                    {
                        replacedPoints = collections[0];
                        replaceY = collections[1][0].Y;
                    }
                }

                if (firstCount > secondCount)
                {
                    replacedPoints = collections[1];
                    replaceY = collections[0].Last().Y;
                }

                // Every flattened point is counted as a smoothed point.
                _invalidSmoothedPointNum = _invalidSmoothedPointNum + replacedPoints.Count;
                foreach (var point in replacedPoints)
                {
                    // X is used as the list index, which holds because the points come one per
                    // column starting at 0.
                    wallPointList[point.X] = new Point(point.X, replaceY);
                }

                // Each pass removes the boundary between the first two runs and adds no new
                // boundary inside the flattened run, so the run count falls until one run is left.
                // For example, 10, 10, 30, 30, 30 becomes all 30s, with 2 points counted.
                ExcludeExceptionsPoints(wallPointList);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("CarotidUpperIntimaMeasurement ExcludeExceptionsPoints error." + ex.Message + "," + ex.StackTrace);
            }
        }
    }
}
