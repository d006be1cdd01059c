/*
 * Static grayscale helpers for Emgu CV images that share no state and work only on their
 * arguments. One picks a binarization level from the pixel histogram by repeatedly averaging the
 * means of the dark and bright halves. Two zero the span that a point set covers in each column or
 * row of a rectangle, one steps a pixel path between two points, and one extracts contours. The
 * threshold helper logs and returns 0, and the path helper logs and returns an empty list, when an
 * exception escapes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Alsaren.IUS.Common.Log;
using System.Drawing;
using vCloud.Windows.Displayers.CarotidDisplayer.MathTools;
using Emgu.CV.Util;
using Point = System.Drawing.Point;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public class ImageTools
    {
        /// <summary>
        /// Returns a gray level found by iterative mean splitting. The highest used level sets the
        /// start, T = (1 + max) / 2. Each pass splits the counts into levels above T and levels at
        /// or below T, and T becomes the average of the two integer means. The loop stops once a
        /// pass moves T by 10 or less. Example: with half the pixels at 20 and half at 200, max is
        /// 200 and T starts at 100. The means 200 and 20 give 110, the move is 10, so 110 is
        /// returned.
        /// </summary>
        public static int GetThreshold(CvArray<byte> image)
        {
            try
            {
                // Histogram of gray levels; a byte indexes it directly, so the index never leaves
                // 0..255.
                int[] g = new int[256];
                var pixels = image.Bytes;
                foreach (var pixel in pixels)
                {
                    g[(int)pixel]++;
                }
                int k;
                int gLength1 = 0, gLength2 = 0;
                // The total value of the pixel gray value in gLength1 and gLength2
                int gValue1 = 0, gValue2 = 0;
                // max gray value
                int maxGrayValue = 0;

                // The scan stops above level 1, so an image whose pixels are all 0 or 1 leaves
                // maxGrayValue at 0 and returns 0.
                for (int i = g.Length - 1; i > 1; i--)
                {
                    if (g[i] != 0)
                    {
                        maxGrayValue = i;
                        break;
                    }
                }

                //max value is zero
                if (maxGrayValue == 0)
                {
                    return 0;
                }

                int T = (1 + maxGrayValue) / 2;
                do
                {
                    // The sums are reset on each pass, so each pass averages over the current split
                    // only.
                    gLength1 = 0;
                    gLength2 = 0;
                    gValue1 = 0;
                    gValue2 = 0;
                    for (int i = 0; i < 256; i++)
                    {
                        int count = g[i];
                        if (i > T)
                        {
                            gLength1 += count;
                            gValue1 += count * i;
                        }
                        else
                        {
                            gLength2 += count;
                            gValue2 += count * i;
                        }
                    }

                    // When every pixel falls on one side of T, that side's mean would divide by
                    // zero, so the current T is returned instead.
                    if (gLength2 == 0)
                    {
                        return T;
                    }
                    if (gLength1 == 0)
                    {
                        return T;
                    }

                    // Integer division truncates each mean before averaging, so T stays a whole
                    // gray level.
                    int averageValue = (gValue1 / gLength1 + gValue2 / gLength2) / 2;
                    // k keeps the previous threshold so the loop condition can measure how far
                    // this pass moved T.
                    k = T;
                    T = averageValue;
                } while (Math.Abs(k - T) > 10);
                return T;
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo("ImageTools GetThreshold," + ex.Message + "," + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// For each column j in [rect.Left, rect.Left + rect.Width), finds the smallest and largest
        /// Y among points with X == j, then sets every pixel of that column between them,
        /// inclusive, to 0. Despite the names, topPoint holds the largest Y and downPoint the
        /// smallest. A column with no matching point, or whose matching points all have Y == 0, is
        /// left unchanged because topPoint stays 0. Every column scans the whole point array, so
        /// the cost is columns times points.
        /// </summary>
        public static void ChangeImageW(Image<Gray, byte> image, Point[] points, Rectangle rect)
        {
            int right = rect.Left + rect.Width;
            int left = rect.Left;
            for (int j = left; j < right; j++)
            {
                int topPoint = 0;
                int downPoint = Int32.MaxValue;
                foreach (Point p in points)
                {
                    if (p.X == j)
                    {
                        int y = p.Y;
                        if (y > topPoint)
                        {
                            topPoint = y;
                        }
                        if (y < downPoint)
                        {
                            downPoint = y;
                        }
                    }
                }
                if (topPoint > 0)
                {
                    for (int i = downPoint; i <= topPoint; i++)
                    {
                        // Data is indexed [row, column, channel], so i is the row and j the
                        // column.
                        image.Data[i, j, 0] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Row-wise counterpart of ChangeImageW. For each row in [rect.Top, rect.Top +
        /// rect.Height), it zeroes pixels from the smallest to the largest X of the points on that
        /// row. A row whose points all have X == 0 is skipped, because rightPoint stays 0.
        /// </summary>
        public static void ChangeImageH(Image<Gray, byte> image, Point[] points, Rectangle rect)
        {
            int bottom = rect.Top + rect.Height;
            int top = rect.Top;
            for (int i = top; i < bottom; i++)
            {
                int rightPoint = 0;
                int leftPoint = Int32.MaxValue;
                foreach (Point p in points)
                {
                    if (p.Y == i)
                    {
                        int x = p.X;
                        if (rightPoint < x)
                        {
                            rightPoint = x;
                        }
                        if (leftPoint > x)
                        {
                            leftPoint = x;
                        }
                    }
                }
                if (rightPoint > 0)
                {
                    for (int j = leftPoint; j <= rightPoint; j++)
                    {
                        image.Data[i, j, 0] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the points strictly between p1 and p2, ordered from p1 toward p2. The path moves
        /// diagonally for min(|dx|, |dy|) steps and then straight along the longer axis. It is
        /// built as if p2 lay right of and below p1, then mirrored about p1. Example: (0,0) to
        /// (4,2) gives (1,1), (2,2), (3,2). (5,5) to (2,5) is built as (6,5), (7,5) and mirrored to
        /// (4,5), (3,5). Equal or adjacent points give an empty list.
        /// </summary>
        public static List<Point> GetPointsInTwoPoint(Point p1, Point p2)
        {
            try
            {
                if (p1 == p2)
                {
                    return new List<Point>();
                }
                int left = p1.X;
                int top1 = p1.Y;
                int right = p2.X;
                int bottom = p2.Y;
                // right1 and bottom1 place a mirror image of p2 right of and below p1, so the
                // building code below only handles non-negative offsets.
                int right1 = left + Math.Abs(right - left);
                int bottom1 = top1 + Math.Abs(bottom - top1);

                List<Point> points = new List<Point>();
                // Vertical case: width is 0, so the later diagonal and straight loops add nothing
                // and only these points remain.
                if (left == right1)
                {
                    if (bottom1 - top1 == 1)
                    {
                        return new List<Point>();
                    }
                    for (int i = top1 + 1; i < bottom1; i++)
                    {
                        points.Add(new Point(left, i));
                    }
                }
                if (top1 == bottom1)
                {
                    if (right1 - left == 1)
                    {
                        return new List<Point>();
                    }
                    for (int i = left + 1; i < right1; i++)
                    {
                        points.Add(new Point(i, top1));
                    }
                }
                // Diagonal neighbours have nothing between them.
                if (right1 - left == 1 && bottom1 - top1 == 1)
                {
                    return new List<Point>();
                }

                int width = right1 - left;
                int height = bottom1 - top1;
                int middle = Math.Min(width, height);
                // Diagonal leg; i starts at 1 and stops before middle, so neither endpoint is
                // included. When width equals height, this leg is the whole path and ends just
                // before p2.
                for (int i = 1; i < middle; i++)
                {
                    points.Add(new Point(left + i, top1 + i));
                }
                // Horizontal leg from the end of the diagonal to just before p2's column. The
                // height > 0 test keeps a purely horizontal pair from being added a second time.
                if (width > height && height > 0)
                {
                    for (int i = left + middle; i < right1; i++)
                    {
                        points.Add(new Point(i, top1 + middle));
                    }
                }
                // Vertical leg from the end of the diagonal to just before p2's row; width > 0
                // keeps a purely vertical pair from being added twice.
                if (width < height && width > 0)
                {
                    for (int i = top1 + middle; i < bottom1; i++)
                    {
                        points.Add(new Point(left + middle, i));
                    }
                }

                // p2 really lies right of and below p1, so no mirroring is needed.
                if (right > left && bottom > top1)
                {
                    return points;
                }
                // The remaining cases reflect each point to match the side p2 lies on: about p1's
                // row (y becomes 2*top1 - y), about its column (x becomes 2*left - x), or both.
                if (right >= left && bottom < top1)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i] = new Point(points[i].X, 2 * top1 - points[i].Y);
                    }
                }
                if (right < left && bottom >= top1)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i] = new Point(2 * left - points[i].X, points[i].Y);
                    }
                }
                if (right < left && bottom < top1)
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        points[i] = new Point(2 * left - points[i].X, 2 * top1 - points[i].Y);
                    }
                }
                return points;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(
                    "ImageTools GetPointsInTwoPoint error." + ex.Message + "," + ex.StackTrace);
                return new List<Point>();
            }

        }
        /// <summary>
        /// Retrieves contours as a two-level hierarchy (Ccomp) with every boundary point kept
        /// (ChainApproxNone); the hierarchy Mat is not returned.
        /// </summary>
        public static VectorOfVectorOfPoint FindContours(Image<Gray, byte> image)
        {
            VectorOfVectorOfPoint contours = new VectorOfVectorOfPoint();
            Mat hierarchy = new Mat();
            CvInvoke.FindContours(image, contours, hierarchy, RetrType.Ccomp,
                                  ChainApproxMethod.ChainApproxNone);
            return contours;
        }
    }
}
