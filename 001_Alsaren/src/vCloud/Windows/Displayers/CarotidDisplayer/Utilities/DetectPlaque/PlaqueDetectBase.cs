/*
 * Holds the steps shared by the wall plaque detectors: filling gaps in a line, ordering change
 * records by X, removing overlapping spans, and turning point spans into measured Plaque objects.
 * The subclasses call CompletionPointsInContour first, then RemoveSamePlaque on their candidate
 * spans, then GetPlaqueAttributes. That last step applies the size filter and uses Emgu for area
 * and bounding box. Each of these three steps catches its own exceptions, logs them and returns a
 * fallback instead of throwing.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using Alsaren.IUS.Common.Log;

    public class PlaqueDetectBase
    {
        /// <summary>
        /// Rebuilds the caller's list in place and also returns it as an array, inserting points
        /// between any two consecutive points that do not touch.
        /// </summary>
        protected Point[] CompletionPointsInContour(List<Point> pointList)
        {
            try
            {
                Point[] pointArr = pointList.ToArray();

                // The caller's list is cleared here; an empty input then throws at pointArr[0],
                // and the catch returns the now-empty list as an empty array.
                pointList.Clear();
                pointList.Add(pointArr[0]);
                int lastX = pointArr[0].X;
                int lastY = pointArr[0].Y;

                int count = pointArr.Length;

                for (int i = 1; i < count; i++)
                {
                    var thisX = pointArr[i].X;
                    var thisY = pointArr[i].Y;

                    var needAddFlag = false;
                    if (thisX == lastX && thisY != lastY && ((thisX - lastX) * (thisX - lastX) + (thisY - lastY) * (thisY - lastY)) > 1)
                    {
                        needAddFlag = true;
                    }
                    if (thisX != lastX && thisY == lastY && ((thisX - lastX) * (thisX - lastX) + (thisY - lastY) * (thisY - lastY)) > 1)
                    {
                        needAddFlag = true;
                    }
                    // A squared distance above 2 means the points are not 8-neighbours: (0,0) to
                    // (1,1) gives 2 and is left as is, while (0,0) to (3,0) gives 9 and is filled.
                    if (((thisX - lastX) * (thisX - lastX) + (thisY - lastY) * (thisY - lastY)) > 2)
                    {
                        needAddFlag = true;
                    }
                    if (needAddFlag)
                    {
                        pointList.AddRange(ImageTools.GetPointsInTwoPoint(pointArr[i - 1], pointArr[i]));
                    }
                    pointList.Add(pointArr[i]);
                    lastX = thisX;
                    lastY = thisY;
                }
                // Repeated points are removed before returning.
                return pointList.Distinct().ToArray();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("PlaqueDetectBase CompletionPointsInContour error," + ex.Message + "," + ex.StackTrace);
                return pointList.ToArray();
            }
        }

        /// <summary>
        /// Orders by X ascending and treats equal X as a tie; it is used with List.Sort.
        /// </summary>
        protected int CompareDiffResult(DiffResult res1, DiffResult res2)
        {
            if (res1.X < res2.X)
            {
                return -1;
            }
            else if (res1.X > res2.X)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Measures each span, taking width as last X minus first X and height as the Y range.
        /// Spans under 3 points, or with width 20 or less or height 10 or less, are dropped. For
        /// example, a span from X 100 to X 130 with Y from 200 to 215 passes with width 30 and
        /// height 15.
        /// </summary>
        protected List<Plaque> GetPlaqueAttributes(List<Point[]> plaquesList)
        {
            try
            {
                var resultPlaque = new List<Plaque>();
                foreach (var item in plaquesList)
                {
                    if (item.Length >= 3)
                    {
                        bool isUpper = this.IsUpperPlaque(item);
                        var maxY = item.Max(o => o.Y);
                        var minY = item.Min(o => o.Y);
                        int width = item.Last().X - item[0].X;
                        int height = maxY - minY;
                        if (width > 20 && height > 10)
                        {
                            // Points from ImageTools for the last and first point are appended, so
                            // the outline handed to ContourArea and the bounding rectangle runs
                            // back toward its start.
                            var leftPc = ImageTools.GetPointsInTwoPoint(item.Last(), item[0]);

                            List<Point> allList = item.ToList();
                            allList.AddRange(leftPc.ToList());

                            Point[] allArr = allList.ToArray();

                            // PlaqueArea is the Emgu contour area in square pixels;
                            // CarotidPlaqueAutoDetection scales it to physical units afterwards.
                            resultPlaque.Add(
                                new Plaque() { PlaquePixelWidth = width, PlaquePixelHeight = height, IsUpward = isUpper, PlaqueEdgePoints = allArr, PlaqueArea = (float)Emgu.CV.CvInvoke.ContourArea(new Emgu.CV.Util.VectorOfPoint(allArr)), ExternalRectangle = this.GetExternalRectangle(allArr)});
                        }
                    }
                }
                return resultPlaque;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("PlaqueDetectBase GetPlaqueAttributes error," + ex.Message + "," + ex.StackTrace);
                return new List<Plaque>();
            }
        }

        /// <summary>
        /// Returns true only when the middle point's Y is greater than both end points' Y; with
        /// image Y growing downward, the middle then sits below both ends.
        /// </summary>
        protected bool IsUpperPlaque(Point[] points)
        {
            if (points.Length < 3)
            {
                return false;
            }
            var count = points.Length;
            var point0 = points[0].Y;
            var endPoint = points[count - 1].Y;
            var centerPoint = points[count / 2].Y;

            if (centerPoint > point0 && centerPoint > endPoint)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the upright bounding box of the outline, computed by Emgu.
        /// </summary>
        private Rectangle GetExternalRectangle(Point[] points)
        {
            Emgu.CV.Util.VectorOfPoint ep = new Emgu.CV.Util.VectorOfPoint(points);
            Rectangle r = Emgu.CV.CvInvoke.BoundingRectangle(ep);
            return r;
        }

        /// <summary>
        /// Keeps spans in input order and drops any span that overlaps one already kept, judged by
        /// X only. A kept span that ends in (begin, end] of the new span, or starts in [begin,
        /// end), removes the new one. For example, keeping 10..50 and then seeing 40..80 drops the
        /// second, since 50 lies in (40, 80].
        /// </summary>
        protected List<Point[]> RemoveSamePlaque(List<Point[]> plaqueList)
        {
            try
            {
                var resultList = new List<Point[]>();
                bool needRemove = false;
                foreach (var item in plaqueList)
                {
                    // Empty spans are kept without any overlap test.
                    if (item.Length == 0)
                    {
                        resultList.Add(item);
                        continue;
                    }
                    else
                    {
                        int curBeginX = item[0].X;
                        int curEndX = item.Last().X;
                        needRemove = false;
                        for (int i = 0; i < resultList.Count; i++)
                        {
                            int beginX = resultList[i][0].X;
                            int endX = resultList[i].Last().X;
                            if (endX <= curEndX && endX > curBeginX)
                            {
                                needRemove = true;
                                break;
                            }
                            else if (beginX < curEndX && beginX >= curBeginX)
                            {
                                needRemove = true;
                                break;
                            }
                        }
                        if (!needRemove)
                        {
                            resultList.Add(item);
                        }
                    }
                }
                return resultList;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("PlaqueDetectBase RemoveSamePlaque error," + ex.Message + "," + ex.StackTrace);
                return new List<Point[]>();
            }
        }

        /// <summary>
        /// Holds one record per consecutive point pair: the first point's index and X, and the Y
        /// change to the next point.
        /// </summary>
        protected struct DiffResult
        {
            public int Index { get; }
            public int X { get; }
            public int DiffValue { get; }
            public DiffResult(int index, int x, int diffValue)
            {
                this.Index = index;
                this.X = x;
                this.DiffValue = diffValue;
            }
        }
    }
}
