/*
 * Turns control points into a dense polyline along a cardinal cubic curve, returning the points
 * and the total length and filling a caller-supplied array of sample points. Create walks the
 * control points and calls Segment for each consecutive pair, using the neighbouring points as
 * tangent sources. Segment appends interpolated points to the shared output list and reports the
 * index where its points begin. Create uses those start indices to take samples from each segment
 * in proportion to its share of the output. One or two points are sampled along a straight line
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Collections;

// References:
// Catmull-Rom Spline: http://mathworld.wolfram.com/Cubic-HermiteSpline.html

namespace Alsaren.Infrastructure.Utilities
{
    public static class Spline
    {
        /// <summary>
        /// Spreads samples evenly from start to end, including both ends. For example, 5 samples
        /// from (0,0) to (4,0) use a step of (1,0), giving x = 0, 1, 2, 3, 4. Arrays of length 0 or
        /// 1 are left as they are, which also avoids dividing by zero.
        /// </summary>
        private static void GenerateSamplePointsFromTraceLine(Point start, Point end, ref Point[] samplePoints)
        {
            if (samplePoints.Length > 1)
            {
                if (start == end)
                {
                    for (int i = 0; i < samplePoints.Length; i++)
                    {
                        samplePoints[i] = start;
                    }
                }
                else
                {
                    Vector vec = (end - start) / (samplePoints.Length - 1);
                    for (int i = 0; i < samplePoints.Length; i++)
                    {
                        samplePoints[i] = start + vec * i;
                    }
                }
            }
        }

        /// <summary>
        /// tension scales every tangent unless tensions is non-empty. In that case point i uses
        /// tensions[i mod Count] and the next point the following entry, wrapping around. tolerance
        /// sets the rough spacing of generated points and the distance under which a trailing point
        /// is dropped. samplePoints is read as soon as one point is given and is filled in place.
        /// </summary>
        public static IReadableList<Point> Create(IReadableList<Point> sourcePoints, double tension, IReadableList<double> tensions, bool isClosed, double tolerance,
                                                  bool closeByStraightLine, out double length, Point[] samplePoints)
        {
            // Segment appends a segment's end point but never its start, so the first source point
            // is added here.
            NotificationList<Point> targetPoints = new NotificationList<Point>(null, 4);
            length = 0.0;
            if (sourcePoints == null || sourcePoints.Count == 0)
                return targetPoints;

            targetPoints.Add(sourcePoints[0]);
            if (sourcePoints.Count == 1)
            {
                GenerateSamplePointsFromTraceLine(sourcePoints[0], sourcePoints[0], ref samplePoints);
                return targetPoints;
            }

            List<Point> newPoints = new List<Point>(sourcePoints);
            // Only applies with three or more points, so the two-point case is never reduced to
            // one.
            if (newPoints.Count > 2 && (newPoints[newPoints.Count - 1] - newPoints[newPoints.Count - 2]).Length < tolerance)
            {
                newPoints.RemoveAt(newPoints.Count - 1);
            }

            // two points
            if (newPoints.Count == 2)
            {
                // Open: each end point serves as its own neighbour. Closed: the curve runs from p0
                // to p1 and back, each leg using the opposite point as both outer neighbours.
                int start;
                if (!isClosed)
                {
                    length += Spline.Segment(targetPoints, newPoints[0], newPoints[0], newPoints[1], newPoints[1], tension,
                                     tension, tolerance, out start);
                }
                else
                {
                    length += Spline.Segment(targetPoints, newPoints[1], newPoints[0], newPoints[1], newPoints[0], tension,
                                     tension, tolerance, out start);
                    length += Spline.Segment(targetPoints, newPoints[0], newPoints[1], newPoints[0], newPoints[1], tension,
                                     tension, tolerance, out start);
                }
                // With two points, samples follow the straight chord, not the curve.
                GenerateSamplePointsFromTraceLine(newPoints[0], newPoints[1], ref samplePoints);
            }
            else
            {
                // Output indices where each segment's points begin, in order. A segment too short
                // to produce points adds no entry.
                List<int> segmentEndPoints = new List<int>();
                bool useTensions = tensions != null && tensions.Count > 0;
                for (int i = 0; i < newPoints.Count; i++)
                {
                    double previusTension = useTensions? tensions[i%tensions.Count]:tension;
                    double nextTension = useTensions? tensions[(i+1)%tensions.Count]:tension;
                    int start;
                    // Index i draws point i to point i+1 with neighbours i-1 and i+2. At i = 0 the
                    // previous neighbour is the last point when closed and p0 itself when open. At
                    // i = Count-2 the next neighbour is p0 when closed and the last point itself
                    // when open. At i = Count-1 a closing segment back to p0 is drawn only when
                    // closed.
                    if (i == 0)
                    {
                        // first
                        length += Segment(targetPoints, isClosed ? newPoints[newPoints.Count - 1] : newPoints[0],
                                                    newPoints[0], newPoints[1], newPoints[2], previusTension, nextTension,
                                                    tolerance, out start);
                        if (start != -1)
                        {
                            segmentEndPoints.Add(start);
                        }
                    }
                    else if (i == newPoints.Count - 2)
                    {
                        // last "real" y values
                        length += Segment(targetPoints, newPoints[i - 1], newPoints[i], newPoints[i + 1],
                                                    isClosed ? newPoints[0] : newPoints[i + 1], previusTension, nextTension, tolerance,
                                                    out start);
                        if (start != -1)
                        {
                            segmentEndPoints.Add(start);
                        }
                    }
                    else if (i == newPoints.Count - 1)
                    {
                        // A straight closing edge adds its length but no points, so the returned
                        // polyline ends at the last source point.
                        if (isClosed)
                        {
                            if (closeByStraightLine)
                            {
                                length += (newPoints[i] - newPoints[0]).Length;
                            }
                            else
                            {
                                length += Segment(targetPoints, newPoints[i - 1], newPoints[i],
                                                            newPoints[0], newPoints[1], previusTension, nextTension, tolerance,
                                                            out start);
                                if (start != -1)
                                {
                                    segmentEndPoints.Add(start);
                                }
                            }
                        }
                    }
                    else
                    {
                        length += Segment(targetPoints, newPoints[i - 1], newPoints[i],
                                                    newPoints[i + 1], newPoints[i + 2], previusTension, nextTension, tolerance,
                                                    out start);
                        if (start != -1)
                        {
                            segmentEndPoints.Add(start);
                        }
                    }
                }

                // Compares the remaining output points (count) with the remaining slots. When
                // points outnumber slots, a segment gives about segmentLength / ratio evenly
                // spaced points; otherwise all its points are copied.
                if (samplePoints.Length > 0)
                {
                    // Each segment needs at least one slot. More segments than slots leads to the
                    // NotSupportedException below.
                    if (segmentEndPoints.Count <= samplePoints.Length)
                    {
                        int k = 0;
                        int count = targetPoints.Count;
                        for (int i = 0; i < segmentEndPoints.Count; i++)
                        {
                            // A segment ends where the next one begins, and the last runs to the
                            // end of the output. targetPoints[0] belongs to no segment and is
                            // never sampled.
                            int j = (i == segmentEndPoints.Count - 1) ? targetPoints.Count : segmentEndPoints[i + 1];
                            int segmentStart = segmentEndPoints[i];
                            int segmentLength = j - segmentStart;
                            double rest = samplePoints.Length - k;
                            // Example: 100 points left and 10 slots give ratio 10, so a 35-point
                            // segment gets Math.Round(3.5) = 4 samples, rounding away from zero.
                            double ratio = (1.0 * count) / rest;
                            if (ratio >= 1.0)
                            {
                                int sampleCount = (int)Math.Round(segmentLength / ratio, MidpointRounding.AwayFromZero);
                                if (sampleCount <= 1)
                                {
                                    // A segment worth at most one sample gives its last point.
                                    samplePoints[k++] = targetPoints[(segmentStart + segmentLength) - 1];
                                    if (k == samplePoints.Length)
                                    {
                                        return targetPoints;
                                    }
                                }
                                else
                                {
                                    // Example: segmentLength 35 and sampleCount 4 give step 8 and
                                    // a first offset of 35 % 4 + 7 = 10. Offsets 10, 18, 26 and 34
                                    // are taken, the last being the segment's final point.
                                    int step = segmentLength / sampleCount;
                                    for (int n = (segmentLength % sampleCount) + (step - 1); n < segmentLength; n += step)
                                    {
                                        samplePoints[k++] = targetPoints[segmentStart + n];
                                        if (k == samplePoints.Length)
                                        {
                                            return targetPoints;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int m = 0; m < segmentLength; m++)
                                {
                                    samplePoints[k++] = targetPoints[segmentStart + m];
                                    if (k == samplePoints.Length)
                                    {
                                        return targetPoints;
                                    }
                                }
                            }
                            // Shrinks the remaining count so the next ratio reflects only the
                            // points still unassigned.
                            count -= segmentLength;
                        }

                        // Fills leftover slots by inserting midpoints, walking back from the end
                        // and wrapping to the end after reaching the start. For example, A,B,C
                        // into 5 slots becomes A,B,mid(B,C),C and then A,mid(A,B),B,mid(B,C),C.
                        if (k > 1 && k < samplePoints.Length)
                        {
                            //interpolate the rest of the points as a last resort
                            List<Point> tp = new List<Point>(samplePoints.Take(k));
                            int pos = tp.Count - 1;
                            while (tp.Count < samplePoints.Length)
                            {
                                Vector v = (tp[pos] - tp[pos - 1]) / 2;
                                tp.Insert(pos, tp[pos - 1] + v);
                                --pos;
                                if (pos == 0)
                                    pos = tp.Count - 1;
                            }

                            for (int i = 0; i < samplePoints.Length; i++)
                                samplePoints[i] = tp[i];
                        }
                    }
                    else
                    {
                        throw new NotSupportedException("Too many trace point segments.");
                    }
                }
            }
            return targetPoints;
        }


        /// <summary>
        /// Appends cubic Hermite points between pt1 and pt2 using tangents t1*(pt2-pt0) and
        /// t2*(pt3-pt1). It returns the polyline length, or the chord length when no points are added, and segmentStart is
        /// the index of the first point added, or -1.
        /// </summary>
        private static double Segment(IList<Point> points, Point pt0, Point pt1, Point pt2, Point pt3, double t1, double t2,
                                      double tolerance, out int segmentStart)
        {
            // Stays -1 when the loop adds nothing, which tells Create to skip this segment.
            segmentStart = -1;
            double length = (pt1 - pt2).Length;
            double tangent1X = t1 * (pt2.X - pt0.X);
            double tangent1Y = t1 * (pt2.Y - pt0.Y);
            double tangent2X = t2 * (pt3.X - pt1.X);
            double tangent2Y = t2 * (pt3.Y - pt1.Y);
            // Coefficients of P(t) = a t³ + b t² + c t + d, chosen so that P(0) = pt1, P(1) = pt2,
            // P′(0) = tangent1 and P′(1) = tangent2.
            double ax = ((tangent1X + tangent2X) + (2.0 * pt1.X)) - (2.0 * pt2.X);
            double ay = ((tangent1Y + tangent2Y) + (2.0 * pt1.Y)) - (2.0 * pt2.Y);
            double bx = (((-2.0 * tangent1X) - tangent2X) - (3.0 * pt1.X)) + (3.0 * pt2.X);
            double by = (((-2.0 * tangent1Y) - tangent2Y) - (3.0 * pt1.Y)) + (3.0 * pt2.Y);
            double cx = tangent1X;
            double cy = tangent1Y;
            double dx = pt1.X;
            double dy = pt1.Y;
            // Example: a 10 by 5 offset with tolerance 1 gives 15 steps. Points are then added for
            // t = 1/14 through 14/14, which is 14 points ending exactly at pt2. Fewer than 2 steps
            // add nothing.
            int steps = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
            for (int i = 1; i < steps; i++)
            {
                double t = ((double)i) / ((double)(steps - 1));
                Point point = new Point((((ax * t) * t) * t) + (((bx * t) * t) + (cx * t)) + dx,
                                        (((ay * t) * t) * t) + (((by * t) * t) + (cy * t)) +
                                        dy);
                if (i == 1)
                {
                    // The first added point is measured from pt1 and replaces the chord length.
                    // Each later point adds its distance from the previous output point.
                    length = (point - pt1).Length;
                }
                else
                {
                    length += (point - points[points.Count - 1]).Length;
                }

                if (segmentStart == -1)
                {
                    segmentStart = points.Count;
                }
                points.Add(point);
            }
            return length;
        }
    }
}
