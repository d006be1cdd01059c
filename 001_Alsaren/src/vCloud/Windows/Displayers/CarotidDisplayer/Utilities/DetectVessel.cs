/*
 * Finds one vessel-like dark band in a grayscale image and returns its upper and lower boundary
 * points, one per column. GetVessel first binarizes and cleans the image, then scans every column
 * for dark runs lying between bright pixels. It chains runs in neighbouring columns into candidate
 * lines and measures each line's width, mean height, area and height spread. Candidates that are
 * too narrow, too thin or too close to the top are dropped, and the one with the largest area is
 * returned, unless a near-equal second candidate has a steadier height. Exceptions are logged and
 * turned into empty or partial results rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public class DetectVessel
    {
        /// <summary>
        /// These are the filters applied in GetVessel: a candidate must span more than 21 columns,
        /// have a mean height above 50 pixels and have a bounding box starting below row 40.
        /// </summary>
        private const int MinVesselWidth = 21;
        private const int MinVesselHeight = 50;
        private const int MinVesselPositionY = 40;

        /// <summary>
        /// DiffHeight is the height under which both a line and a run are accepted as neighbours
        /// without the ratio test. DiffArea and DiffStd decide when the second-largest candidate
        /// replaces the largest.
        /// </summary>
        private const int DiffHeight = 5;
        private const int DiffArea = 200;
        private const float DiffStd = 0.2f;

        /// <summary>
        /// 灰度图像
        /// </summary>
        /// <param name="imgGray"></param>
        /// <returns></returns>
        public EdgeLines GetVessel(Image<Gray, byte> imgGray)
        {
            try
            {
                // imgMain is a new binarized image that is disposed after detection. The
                // equalization in ImagePreprocessing writes into imgGray itself, so the caller's
                // image is changed by this call.
                using (Image<Gray, byte> imgMain = ImagePreprocessing(imgGray))
                {
                    //查找所有轮廓线
                    var allEdgePoints = GetAllEdgePoints(imgMain);

                    var allVesselEdgeLines = GetAllVesselEdgeLines(allEdgePoints, imgMain.Width);

                    CalculationVesselLinesAttributes(allVesselEdgeLines);

                    // The filters use strict comparisons, so for example a candidate exactly 21
                    // columns wide is rejected.
                    var temp = allVesselEdgeLines.Where(m => m.VesselWidth > MinVesselWidth && m.AvgHeight > MinVesselHeight && m.VesselRectangle.Top > MinVesselPositionY).ToList();

                    //筛选绘制的轮廓线
                    if (temp.Count==0)
                    {
                        return new EdgeLines
                        {
                            UpperLinePoints = new List<Point>(),
                            LowerLinePoints = new List<Point>()
                        };
                    }

                    //血管静脉识别
                    temp = temp.OrderByDescending(o => o.Area).ToList();

                    // For example, areas 5000 and 4850 differ by 150, which is under 200. If their
                    // HeightStd values are 3.0 and 2.5, the difference of 0.5 exceeds 0.2, so the
                    // second, steadier candidate is returned.
                    if (temp.Count > 1 && temp[0].Area - temp[1].Area < DiffArea && temp[0].HeightStd - temp[1].HeightStd > DiffStd)
                    {
                        return new EdgeLines
                        {
                            UpperLinePoints = temp[1].StartLine,
                            LowerLinePoints = temp[1].EndLine
                        };
                    }

                    return new EdgeLines
                    {
                        UpperLinePoints = temp[0].StartLine,
                        LowerLinePoints = temp[0].EndLine
                    };
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel GetVessel error,{e.Message},{e.StackTrace}");

                // Unlike the no-candidate case above, this result leaves both point lists unset.
                return new EdgeLines();
            }
        }

        /// <summary>
        /// 图像预处理
        /// </summary>
        /// <param name="imgGray">灰度图像</param>
        /// <returns></returns>
        private Image<Gray, byte> ImagePreprocessing(Image<Gray, byte> imgGray)
        {
            // imgOutput is returned even when a step fails, holding whatever the completed steps
            // wrote.
            Image<Gray, byte> imgOutput = new Image<Gray, byte>(imgGray.Width, imgGray.Height);

            try
            {
                CvInvoke.EqualizeHist(imgGray, imgGray);

                // The threshold is computed by ImageTools from the equalized image, so the
                // equalization has to happen first.
                int threshold = ImageTools.GetThreshold(imgGray);

                CvInvoke.Threshold(imgGray, imgOutput, threshold, 255, ThresholdType.Binary);

                CvInvoke.MedianBlur(imgOutput, imgOutput, 3);

                // On a 0/255 image, BinaryInv at 100 swaps black and white, so the first
                // RemoveNonVessel works on the inverted components. The second inversion restores
                // the polarity before the impurity pass.
                CvInvoke.Threshold(imgOutput, imgOutput, 100.0, 255.0, ThresholdType.BinaryInv);

                RemoveNonVessel(imgOutput, false);

                CvInvoke.Threshold(imgOutput, imgOutput, 100.0, 255.0, ThresholdType.BinaryInv);

                RemoveNonVessel(imgOutput, true);

                return imgOutput;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel ImagePreprocessing error,{e.Message},{e.StackTrace}");

                return imgOutput;
            }
        }

        /// <summary>
        /// 计算血管线得属性参数
        /// </summary>
        /// <param name="allVesselLines"></param>
        private void CalculationVesselLinesAttributes(List<VesselEdgeLines> allVesselLines)
        {
            // Rebuilds every candidate with its measurements. The list holds structs, and setting
            // fields through the List indexer is not allowed for a struct, so each element is
            // replaced as a whole.
            int count = allVesselLines.Count;
            for (int i = 0; i < count; i++)
            {
                List<Point> upper = allVesselLines[i].StartLine;
                List<Point> lower = allVesselLines[i].EndLine;
                // GetAllVesselEdgeLines adds one start and one end point per column, so both lists
                // have the same length and that count is the width in columns.
                int vesselWidth = upper.Count;
                int[] diff = new int[vesselWidth];

                int sum = 0, minY = int.MaxValue, maxY = 0;
                for (int j = 0; j < vesselWidth; j++)
                {
                    int upY = upper[j].Y;
                    int lowY = lower[j].Y;
                    if (upY < minY)
                    {
                        minY = upY;
                    }
                    if (lowY > maxY)
                    {
                        maxY = lowY;
                    }
                    diff[j] = lowY - upY;
                    sum += diff[j];
                }

                // For example, heights 20, 22 and 24 give Area 66, AvgHeight 22 and HeightStd
                // sqrt((4+0+4)/3), about 1.63. The deviation uses the population formula, dividing
                // by the column count.
                float average = (float)sum / diff.Length;

                float heightStd = 0;
                for (int j = 0; j < vesselWidth; j++)
                {
                    float temp = diff[j] - average;
                    heightStd += temp * temp;
                }

                heightStd = (float)Math.Sqrt(heightStd / vesselWidth);

                // The rectangle runs horizontally from the first to the last column, so its width
                // is one less than VesselWidth. Vertically it runs from the highest upper point to
                // the lowest lower point.
                allVesselLines[i] = new VesselEdgeLines
                {
                    StartLine = upper,
                    EndLine = lower,
                    AvgHeight = average,
                    HeightStd = heightStd,
                    Area = sum,
                    VesselWidth = vesselWidth,
                    VesselRectangle = new Rectangle(new Point(upper[0].X, minY), new Size(upper.Last().X - upper[0].X, maxY - minY))
                };
            }
        }

        /// <summary>
        /// 识别下列图像的上下轮廓线
        /// </summary>
        private List<EdgePoints>[] GetAllEdgePoints(Image<Gray, byte> imageGray)
        {
            try
            {
                // Columns are processed in parallel. Each iteration writes only its own slot w of
                // dataArray and allEdgePoints, so the arrays need no locking.
                ParallelOptions po = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };

                int width = imageGray.Width;

                int height = imageGray.Height;

                var allEdgePoints = new List<EdgePoints>[width];

                byte[][] dataArray = new byte[width][];

                Parallel.For(0, width, po, w =>
                {
                    dataArray[w] = new byte[height];
                    // Row 0 is neither copied nor scanned, since GetOneRowEdgePoints also starts
                    // at 1.
                    for (int i = 1; i != height; i++)
                    {
                        dataArray[w][i] = imageGray.Data[i, w, 0];
                    }

                    allEdgePoints[w] = GetOneRowEdgePoints(dataArray[w], w);
                });

                return allEdgePoints;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel GetAllEdgePoints error,{e.Message},{e.StackTrace}");

                // An exception from any column arrives here wrapped by Parallel.For. The empty
                // array then makes GetAllVesselEdgeLines fail on its first index and return an
                // empty list, so GetVessel gets no candidates.
                return new List<EdgePoints>[0];
            }
        }

        /// <summary>
        /// Finds dark runs (values of at most 100) bounded by bright pixels above and below within
        /// one column. A bright pixel arms tag, the first dark pixel after a bright one becomes the
        /// run's start, and the last dark pixel before the next bright one closes the run and
        /// disarms tag. For example, values 200, 200, 0, 0, 0, 200 at rows 1 to 6 give one run from
        /// row 3 to row 5. Dark runs before any bright pixel, or with no bright pixel after them,
        /// are not reported.
        /// </summary>
        private List<EdgePoints> GetOneRowEdgePoints(byte[] dataArray, int w)
        {
            Point startPoint = new Point(0, 0);

            bool tag = false;

            int length = dataArray.Length;

            List<EdgePoints> temp = new List<EdgePoints>();

            int threshold = 100;

            for (int i = 1; i < length - 1; i++)
            {
                if (dataArray[i] > threshold)
                {
                    if (!tag)
                    {
                        tag = true;
                    }
                }
                else
                {
                    if (tag)
                    {
                        byte val1 = dataArray[i - 1];
                        byte val2 = dataArray[i + 1];

                        if (val1 > threshold)
                        {
                            startPoint = new Point(w, i);
                        }

                        if (val2 > threshold)
                        {
                            temp.Add(new EdgePoints
                            {
                                StartPoint = startPoint,
                                EndPoint = new Point(w, i)
                            });
                            tag = false;
                        }
                    }
                }
            }

            return temp;
        }

        /// <summary>
        /// 获取所有的轮廓线
        /// </summary>
        /// <param name="allEdgePoints">所有轮廓出现过的点集</param>
        /// <param name="width"></param>
        /// <returns></returns>
        private List<VesselEdgeLines> GetAllVesselEdgeLines(List<EdgePoints>[] allEdgePoints, int width)
        {
            try
            {
                // Runs shorter than 16 pixels are skipped before matching, so they neither start
                // nor extend a line.
                int minLineHeight = 16;

                List<VesselEdgeLines> allVesselLines = new List<VesselEdgeLines>();

                // Columns are visited left to right, so a line grows only by a run in the column
                // directly after its last point. Each line gains at most one run per column,
                // because after the first one its last X already equals w.
                for (int w = 0; w < width; w++)
                {
                    foreach (var points in allEdgePoints[w])
                    {
                        if (points.EndPoint.Y - points.StartPoint.Y < minLineHeight)
                        {
                            continue;
                        }

                        int index = GetTheClosestContours(allVesselLines, points);

                        // A run with no matching line in the previous column starts a new
                        // candidate, so a gap of one column splits a band into separate lines.
                        if (index == -1)
                        {
                            allVesselLines.Add(new VesselEdgeLines
                            {
                                StartLine = new List<Point> { points.StartPoint },
                                EndLine = new List<Point> { points.EndPoint }
                            });
                        }
                        else
                        {
                            // The List fields are reference types, so appending through the copied
                            // struct still updates the stored line.
                            allVesselLines[index].StartLine.Add(points.StartPoint);
                            allVesselLines[index].EndLine.Add(points.EndPoint);
                        }
                    }
                }

                return allVesselLines;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel GetAllVesselEdgeLines error,{e.Message},{e.StackTrace}");

                return new List<VesselEdgeLines>();
            }
        }

        /// <summary>
        /// 获取与之最靠近的直线
        /// </summary>
        /// <param name="linePoints"></param>
        /// <param name="edgePoints"></param>
        /// <returns></returns>
        private int GetTheClosestContours(List<VesselEdgeLines> linePoints, EdgePoints edgePoints)
        {
            try
            {
                // Returns the index of the line whose last run overlaps this run the most, or -1
                // if none does. Ties keep the earlier line because the comparison is strict.
                int curCount = linePoints.Count;

                if (curCount == 0)
                {
                    return -1;
                }

                int maxY = -1, index = -1;

                for (int i = 0; i < curCount; i++)
                {
                    Point startPoint = linePoints[i].StartLine.Last();
                    Point endPoint = linePoints[i].EndLine.Last();

                    // Overlap is the shared row range. For example, a line ending at rows 30 to 60
                    // and a run at rows 40 to 70 give startY 40 and endY 60, an overlap of 20.
                    int startY = Math.Max(startPoint.Y, edgePoints.StartPoint.Y);

                    int endY = Math.Min(endPoint.Y, edgePoints.EndPoint.Y);

                    // Besides overlapping, the run must sit exactly one column to the right of the
                    // line's last point.
                    if (startY < endY && edgePoints.StartPoint.X == startPoint.X + 1)
                    {
                        var curLineH = endPoint.Y - startPoint.Y;
                        var curPointH = edgePoints.EndPoint.Y - edgePoints.StartPoint.Y;

                        // Height similarity uses integer division. With a line height of 20, a run
                        // of 39 gives 20/39 = 0 and 39/20 = 1, both under 2, so it matches; a run
                        // of 40 gives 40/20 = 2 and is rejected. When both heights are below
                        // DiffHeight, this ratio test is skipped.
                        if (curPointH < DiffHeight && curLineH < DiffHeight)
                        {
                            var tempMaxY = endY - startY;
                            if (tempMaxY > maxY)
                            {
                                maxY = tempMaxY;
                                index = i;
                            }
                        }
                        else if (curLineH / curPointH < 2 && curPointH / curLineH < 2)
                        {
                            var tempMaxY = endY - startY;
                            if (tempMaxY > maxY)
                            {
                                maxY = tempMaxY;
                                index = i;
                            }
                        }
                    }
                }

                return index;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel GetTheClosestContours error,{e.Message},{e.StackTrace}");

                return -1;
            }
        }

        /// <summary>
        /// 移除噪点
        /// </summary>
        /// <param name="image"></param>
        /// <param name="isRemoveImpurity"></param>
        private void RemoveNonVessel(Image<Gray, byte> image, bool isRemoveImpurity)
        {
            try
            {
                // Contours come from ImageTools.FindContours on the current polarity of image, so
                // the caller's inversions decide which regions are examined.
                var contours = ImageTools.FindContours(image);

                // This is integer division, so a 640-pixel-wide image gives a minimum component
                // width of 128.
                int minWidth = image.Width / 5;
                if (isRemoveImpurity)
                {
                    // 去除杂质
                    FillSmallArea(contours, image, rect => rect.Width < minWidth);
                }
                else
                {
                    //移除触碰上边界的连通域血管
                    FillSmallArea(contours, image, rect => rect.Width < minWidth || rect.Height < MinVesselHeight);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"DetectVessel RemoveNonVessel error,{e.Message},{e.StackTrace}");
            }
        }

        /// <summary>
        /// 消除小连通域
        /// </summary>
        /// <param name="contours"></param>
        /// <param name="image"></param>
        /// <param name="condition"></param>
        private void FillSmallArea(VectorOfVectorOfPoint contours, Image<Gray, byte> image, Func<Rectangle, bool> condition)
        {
            // Each component whose bounding box meets condition is handed to ImageTools with its
            // contour points, and the image is changed in place. Boxes taller than they are wide
            // go to ChangeImageH, and all others, including squares, go to ChangeImageW.
            for (int i = 0; i < contours.Size; i++)
            {
                VectorOfPoint countor = contours[i];
                var rect = CvInvoke.BoundingRectangle(countor);

                if (condition(rect))
                {
                    Point[] data = countor.ToArray();

                    if (rect.Height > rect.Width)
                    {
                        ImageTools.ChangeImageH(image, data, rect);
                    }
                    else
                    {
                        ImageTools.ChangeImageW(image, data, rect);
                    }
                }
            }
        }

        /// <summary>
        /// One dark run in a column: StartPoint and EndPoint share the column X and give its top
        /// and bottom rows.
        /// </summary>
        private struct EdgePoints
        {
            public Point StartPoint;

            public Point EndPoint;
        }

        /// <summary>
        /// A candidate vessel built column by column, with StartLine holding upper boundary points
        /// and EndLine lower ones, aligned by index and column. The remaining fields are filled by
        /// CalculationVesselLinesAttributes, with Area the sum of per-column heights.
        /// </summary>
        private struct VesselEdgeLines
        {
            public List<Point> StartLine;
            public List<Point> EndLine;
            public Rectangle VesselRectangle;
            public float HeightStd;
            public float AvgHeight;
            public int VesselWidth;
            public int Area;
        }
    }
}
