/*
 * Scans the lower wall line for bumps, which are stretches where Y falls for at least three steps
 * and later rises for at least three steps, and returns them as measured Plaque objects.
 * DetectPlaque fills gaps in the line, and GetPointDiff turns it into per-step Y changes. The
 * begin and end scans find the falling and rising runs, and the pairing step slices the point runs
 * between them. The base class then drops overlapping spans and measures what remains.
 */
namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities.DetectPlaque
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;

    public class LowerIntimaPlaqueDetect : PlaqueDetectBase
    {
        public List<Plaque> DetectPlaque(List<Point> points)
        {
            Point[] contourPointsFilling = this.CompletionPointsInContour(points);

            var resultList = this.DetectLowerIntimaPlaque(contourPointsFilling);

            return resultList;
        }

        private List<Plaque> DetectLowerIntimaPlaque(Point[] points)
        {
            List<Point[]> allPlaquesList = this.GetLowerAllPlaque(points);
            List<Point[]> resultPlaquesList = this.RemoveSamePlaque(allPlaquesList);

            return this.GetPlaqueAttributes(resultPlaquesList);
        }

        /// <summary>
        /// Pairs each begin, in scan order, with the first end lying to its right; the pair is
        /// dropped if that end lies beyond the next begin's X, so a span never swallows a later
        /// begin.
        /// </summary>
        private List<Point[]> GetLowerAllPlaque(Point[] points)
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

                        // DiffResult.Index equals the index of its first point, so a begin Index
                        // of 10 and an end Index of 25 take 16 points, 10 through 25 inclusive.
                        resultPlaqueList.Add(
                            points.Skip(beginPoints[i].Index).Take(endPoints[j].Index - beginPoints[i].Index + 1).ToArray());
                        break;
                    }
                }
            }

            return resultPlaqueList;
        }

        /// <summary>
        /// Looks left to right for three consecutive negative Y changes and records the first of
        /// them as a begin.
        /// </summary>
        private List<DiffResult> GetBeginIndex(DiffResult[] pointDiff)
        {
            var beginPointList = new List<DiffResult>();
            var endX = 0;
            // The loop stops three short of the end so that i + 2 stays in range.
            for (int i = 0; i < pointDiff.Length - 3; i++)
            {
                int diff1 = pointDiff[i].DiffValue;
                int diff2 = pointDiff[i + 1].DiffValue;
                int diff3 = pointDiff[i + 2].DiffValue;

                if (diff1 < 0 && diff2 < 0 && diff3 < 0)
                {
                    if (beginPointList.Count > 0)
                    {
                        // A later begin within 30 pixels in X of the flat point that closed the
                        // previous descent is skipped.
                        if (Math.Abs(pointDiff[i].X - endX) > 30)
                        {
                            beginPointList.Add(pointDiff[i]);
                        }
                    }
                    else
                    {
                        beginPointList.Add(pointDiff[i]);
                    }
                    // Skips ahead to the first zero change at or after i + 2, which ends this
                    // descent and stores its X, or to Length - 4 when none is found, so one
                    // descent yields one begin.
                    for (int j = i + 2; j < pointDiff.Length - 3; j++)
                    {
                        if (pointDiff[j].DiffValue == 0)
                        {
                            i = j;
                            endX = pointDiff[j].X;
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
        /// Mirrors the begin scan: walks right to left for three consecutive positive Y changes and
        /// records the rightmost as an end.
        /// </summary>
        private List<DiffResult> GetEndIndex(DiffResult[] pointDiff)
        {
            var endPointList = new List<DiffResult>();
            for (int i = pointDiff.Length - 1; i > 1; i--)
            {
                int diff1 = pointDiff[i].DiffValue;
                int diff2 = pointDiff[i - 1].DiffValue;
                int diff3 = pointDiff[i - 2].DiffValue;

                if (diff1 > 0 && diff2 > 0 && diff3 > 0)
                {
                    if (endPointList.Count > 0)
                    {
                        int beginX = endPointList.Last().X;
                        // Ends within 30 pixels in X of the last recorded end are skipped.
                        if (Math.Abs(pointDiff[i].X - beginX) > 30)
                        {
                            endPointList.Add(pointDiff[i]);
                        }
                    }
                    else
                    {
                        endPointList.Add(pointDiff[i]);
                    }
                    // Jumps back to the first zero change at or below i - 2, or to 2, so one rise
                    // yields one end.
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

            // Ends are collected right to left, so sorting by X puts them in the left-to-right
            // order the pairing loop expects.
            endPointList.Sort(this.CompareDiffResult);
            return endPointList;
        }

        /// <summary>
        /// Produces one entry per consecutive pair, so the result is one shorter than the input;
        /// points (5,10) and (6,8) give Index 0, X 5 and DiffValue -2.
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
