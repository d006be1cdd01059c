/*
 * Scans the upper wall line for bumps with the signs reversed from the lower detector: a span
 * begins where Y rises for three steps and ends where Y falls for three steps. DetectPlaque fills
 * gaps in the line, and GetPointDiff turns it into per-step Y changes. The begin and end scans
 * find those runs, and the pairing step slices the points between them. The base class then drops
 * overlapping spans and measures the rest.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;

    public class UpperIntimaPlaqueDetect : PlaqueDetectBase
    {
        public List<Plaque> DetectPlaque(List<Point> points)
        {
            Point[] contourPointsFilling = this.CompletionPointsInContour(points);

            var resultList = this.DetectUpperIntimaPlaque(contourPointsFilling);

            return resultList;
        }

        private List<Plaque> DetectUpperIntimaPlaque(Point[] points)
        {
            List<Point[]> allPlaquesList = this.GetUpperAllPlaque(points);
            List<Point[]> resultPlaquesList = this.RemoveSamePlaque(allPlaquesList);

            return this.GetPlaqueAttributes(resultPlaquesList);
        }

        /// <summary>
        /// Each begin, in scan order, takes the first end to its right; when that end lies past the
        /// next begin's X, the begin is left unpaired, which keeps spans from crossing a later
        /// begin.
        /// </summary>
        private List<Point[]> GetUpperAllPlaque(Point[] points)
        {
            if (points.Length < 3)
            {
                return new List<Point[]>();
            }

            DiffResult[] pointDiff = this.GetPointDiff(points);

            var beginPoints = this.GetBeginIndex(pointDiff);
            var endPoints = this.GetEndIndex(pointDiff);
            var resultPlaqueList = new List<Point[]>();
            if (beginPoints.Count == 0 || endPoints.Count == 0)
            {
                return resultPlaqueList;
            }
            for (int i = 0; i < beginPoints.Count; i++)
            {
                for (int j = 0; j < endPoints.Count; j++)
                {
                    if (beginPoints[i].X < endPoints[j].X)
                    {
                        if (i != beginPoints.Count - 1)
                        {
                            if (endPoints[j].X > beginPoints[i + 1].X)
                            {
                                break;
                            }
                        }

                        // Index is the position of a pair's first point, so a begin of 4 and an
                        // end of 12 take the 9 points 4 through 12.
                        resultPlaqueList.Add(
                            points.Skip(beginPoints[i].Index).Take(endPoints[j].Index - beginPoints[i].Index + 1).ToArray());
                        break;
                    }
                }
            }

            return resultPlaqueList;
        }

        /// <summary>
        /// Walks left to right for three consecutive positive Y changes and records the first of
        /// them as a begin; unlike the lower detector, no 30-pixel spacing is applied here.
        /// </summary>
        private List<DiffResult> GetBeginIndex(DiffResult[] pointDiff)
        {
            var beginPointList = new List<DiffResult>();

            for (int i = 0; i < pointDiff.Length - 3; i++)
            {
                int diff1 = pointDiff[i].DiffValue;
                int diff2 = pointDiff[i + 1].DiffValue;
                int diff3 = pointDiff[i + 2].DiffValue;

                if (diff1 > 0 && diff2 > 0 && diff3 > 0)
                {
                    beginPointList.Add(pointDiff[i]);
                    // Skips to the first zero change at or after i + 2, or to Length - 4 if there
                    // is none, so one rising run gives one begin.
                    for (int j = i + 2; j < pointDiff.Length - 3; j++)
                    {
                        if (pointDiff[j].DiffValue == 0)
                        {
                            i = j;
                            break;
                        }
                        else if (j == pointDiff.Length - 4)
                        {
                            i = j;
                            break;
                        }
                    }
                }
            }
            return beginPointList;
        }

        /// <summary>
        /// Walks right to left for three consecutive negative Y changes, recording the rightmost as
        /// an end and skipping ends within 30 pixels in X of the last one recorded.
        /// </summary>
        private List<DiffResult> GetEndIndex(DiffResult[] pointDiff)
        {
            var endPointList = new List<DiffResult>();
            for (int i = pointDiff.Length - 1; i > 1; i--)
            {
                int diff1 = pointDiff[i].DiffValue;
                int diff2 = pointDiff[i - 1].DiffValue;
                int diff3 = pointDiff[i - 2].DiffValue;

                if (diff1 < 0 && diff2 < 0 && diff3 < 0)
                {
                    if (endPointList.Count > 0)
                    {
                        int beginX = endPointList.Last().X;
                        if (Math.Abs(pointDiff[i].X - beginX) > 30)
                        {
                            endPointList.Add(pointDiff[i]);
                        }
                    }
                    else
                    {
                        endPointList.Add(pointDiff[i]);
                    }
                    // Jumps back to the first zero change at or below i - 2, or to 2, so one
                    // falling run gives one end.
                    for (int j = i - 2; j > 1; j--)
                    {
                        if (pointDiff[j].DiffValue == 0)
                        {
                            i = j;
                            break;
                        }
                        else if (j == 2)
                        {
                            i = j;
                            break;
                        }
                    }
                }
            }

            // Sorting by X turns the right-to-left collection into the left-to-right order the
            // pairing loop needs.
            endPointList.Sort(this.CompareDiffResult);
            return endPointList;
        }

        /// <summary>
        /// Makes one change record per consecutive pair, so the result has one fewer entry than the
        /// input; it needs at least one point, which the three-point check in GetUpperAllPlaque
        /// ensures.
        /// </summary>
        private DiffResult[] GetPointDiff(Point[] points)
        {
            var count = points.Length;
            var pointDiff = new DiffResult[count - 1];
            for (int i = 0; i < count - 1; i++)
            {
                pointDiff[i] = new DiffResult(i, points[i].X, points[i + 1].Y - points[i].Y);
            }
            return pointDiff;
        }
    }
}
