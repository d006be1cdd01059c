/*
 * Static helpers for tolerant floating-point comparison, angle conversion, rectangle overlap and
 * line-geometry intersection. The public GetIntersectionPoints overloads flatten a WPF Geometry
 * and walk its segments. Each segment is solved against the input line in Ax+By=C form, and a hit
 * is kept only when it lies inside that segment's bounding box. Near-equal hits are then merged,
 * and the result comes back as a NotificationList with no callback. The comparisons rest on
 * AlmostEquals, whose default precision is 1e-6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Models.Base.Utilities
{
    public static class NumericTools
    {
        #region Fields
        public const int FloatDigits = 6;
        #endregion       


        #region Methods
        /// <summary>
        /// Two NaNs count as equal, and any other pair is equal when its absolute difference is at
        /// most |precision|. For example, 1.0 and 1.0000005 differ by 5e-7 and compare equal. A NaN
        /// against a number compares false, because the difference is NaN.
        /// </summary>
        public static bool AlmostEquals(this double double1, double double2, double precision = 1e-6)
        {
            return (double.IsNaN(double1) && double.IsNaN(double2)) || Math.Abs(double1 - double2) <= Math.Abs(precision);
        }

        /// <summary>
        /// The difference is taken in float arithmetic, and only the NaN test widens the values to
        /// double.
        /// </summary>
        public static bool AlmostEquals(this float float1, float float2, float precision = 1e-6f)
        {
            return (double.IsNaN(float1) && double.IsNaN(float2)) || Math.Abs(float1 - float2) <= Math.Abs(precision);
        }


        /// <summary>
        /// Each axis is tested on its own, so this bounds a square around the point, not a circle.
        /// </summary>
        public static bool AlmostEquals(this Point p1, Point p2, double precision = 1e-6)
        {
            return AlmostEquals(p1.X, p2.X, precision) && AlmostEquals(p1.Y, p2.Y, precision);
        }

        public static bool AlmostEquals(this DPoint p1, DPoint p2, double precision = 1e-6)
        {
            return AlmostEquals(p1.X, p2.X, precision) && AlmostEquals(p1.Y, p2.Y, precision);
        }

        /// <summary>
        /// Returns true when double1 is strictly greater, or within precision below double2. For
        /// example, 0.9999995 is not less than 1.
        /// </summary>
        public static bool AlmostNotLessThan(this double double1, double double2, double precision = 1e-6)
        {
            if (double1 > double2)
            {
                return true;
            }

            return AlmostEquals(double1, double2, precision);
        }

        /// <summary>
        /// Mirrors AlmostNotLessThan: true when double1 is strictly smaller than double2, or within
        /// precision of it.
        /// </summary>
        public static bool AlmostNotGreaterThan(this double double1, double double2, double precision = 1e-6)
        {
            if (double1 < double2)
            {
                return true;
            }

            return AlmostEquals(double1, double2, precision);
        }


        /// <summary>
        /// Compares the sums of width and height, not each dimension. For example, 10x1 is not less
        /// than 5x5, because 11 &gt;= 10.
        /// </summary>
        public static bool NotLessThan(this Int32Size size1, Int32Size size2)
        {
            return size1.Height + size1.Width >= size2.Height + size2.Width;
        }

        public static bool NotLessThan(this IntSize size1, IntSize size2)
        {
            return size1.Height + size1.Width >= size2.Height + size2.Width;
        }

        /// <summary>
        /// Multiplies by π/180, so 180 becomes π.
        /// </summary>
        public static double ToRadians(this double angle)
        {
            // ReSharper disable once PossibleLossOfFraction
            return (angle * Math.PI)/(180.0D);
        }

        /// <summary>
        /// Multiplies by 180/π, so π/2 becomes 90.
        /// </summary>
        public static double ToDegrees(this double angle)
        {
            // ReSharper disable once PossibleLossOfFraction
            return (angle/Math.PI)*(180.0d);
        }

        /// <summary>
        /// The tests use strict inequalities, so rectangles that only share an edge do not
        /// intersect. For example, X=0 with Width=10 against X=10 fails, because 0+10 &gt; 10 is
        /// false.
        /// </summary>
        public static bool Intersect(Int32Rect source, Int32Rect dest)
        {
            return (((source.X < (dest.X + dest.Width))
            && ((source.X + source.Width) > dest.X))
            && (source.Y < (dest.Y + dest.Height)))
            && ((source.Y + source.Height) > dest.Y);
        }

        public static bool Intersect(IntRect source, IntRect dest)
        {
            return source.X < dest.X + dest.Width &&
                   source.X + source.Width > dest.X &&
                   source.Y < dest.Y + dest.Height &&
                   source.Y + source.Height > dest.Y;
        }


        /// <summary>
        /// 获取直线与曲线交点，这是不准确的
        /// </summary>
        private static IReadableList<Point> GetIntersectionPoints(LineGeometry line, PathGeometry pathGeometry, double tolerance)
        {
            // Hits are gathered here, and an exact duplicate is skipped by Point equality.
            var allResult = new List<Point>();
            foreach (var pathFigure in pathGeometry.Figures)
            {
                // startPoint follows the previous vertex, so each segment runs from where the last
                // one ended.
                var startPoint = pathFigure.StartPoint;

                foreach (var pathSegment in pathFigure.Segments)
                {
                    // Each polyline point forms one edge with the point before it.
                    if (pathSegment is PolyLineSegment)
                    {
                        foreach (var pointTmp in ((PolyLineSegment)pathSegment).Points)
                        {
                            Point intersectionPoint;
                            if (GetIntersectionPoint(line, new LineGeometry(startPoint, pointTmp), out intersectionPoint)
                                && !allResult.Contains(intersectionPoint))
                            {
                                allResult.Add(intersectionPoint);
                            }
                            startPoint = pointTmp;
                        }
                    }
                    else
                    {
                        // Any segment that is not a polyline is cast to LineSegment, and the cast
                        // throws for other segment types, so the geometry must be flattened first.
                        var LineSegment = (LineSegment)pathSegment;
                        Point intersectionPoint;
                        if (GetIntersectionPoint(line, new LineGeometry(startPoint, LineSegment.Point), out intersectionPoint)
                            && !allResult.Contains(intersectionPoint))
                        {
                            allResult.Add(intersectionPoint);
                        }
                        startPoint = LineSegment.Point;
                    }
                }
            }
            // Tolerant merging runs only when there are more than two hits. With two or fewer,
            // near-equal hits are kept as they are.
            if (allResult.Count > 2)
            {
                // Distinct keeps the first hit of each group that PointCompare treats as equal,
                // and it keeps the order of the hits.
                var allDistinctResult = allResult.Distinct(new PointCompare(tolerance));
                return new NotificationList<Point>(allDistinctResult);
            }
            return new NotificationList<Point>(allResult);
        }

        /// <summary>
        /// get Intersection points of line and geometry, This method is inaccuracy.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="geometry"></param>
        /// <param name="tolerance"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IReadableList<Point> GetIntersectionPoints(LineGeometry line,
                                                           Geometry geometry, double tolerance, ToleranceType type)
        {
            // The caller's tolerance drives both the flattening and the merging of hits, where
            // PointCompare caps it at 0.01.
            var pathGeometry = geometry.GetFlattenedPathGeometry(tolerance, type);
            return GetIntersectionPoints(line, pathGeometry, tolerance);
        }

        public static IReadableList<Point> GetIntersectionPoints(LineGeometry line, Geometry geometry)
        {
            // The merge tolerance here is the standard flattening tolerance, which PointCompare
            // caps at 0.01.
            var pathGeometry = geometry.GetFlattenedPathGeometry();
            return GetIntersectionPoints(line, pathGeometry, Geometry.StandardFlatteningTolerance);
        }
        /// <summary>
        /// get intersections point of two line, but not include endpoint of edge
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="edge"></param>
        /// <param name="interSectionPoint"></param>
        /// <returns></returns>
        private static bool GetIntersectionPoint(LineGeometry ray, LineGeometry edge, out Point interSectionPoint)
        {
            // The out value is set before any early return, so it is always assigned.
            interSectionPoint = new Point();
            var param1 = new LineParam(ray);
            var param2 = new LineParam(edge);
            //Ax+By = C
            var denominator = param1.A * param2.B - param2.A * param1.B;
            // A zero determinant means the lines are parallel or coincident, so overlapping
            // collinear edges report no hit.
            if (denominator.AlmostEquals(0))
            {
                return false;
            }
            // Solves the two equations by Cramer's rule. For example, the ray (0,0)-(2,2) gives
            // A=2, B=-2, C=0, and the edge (0,2)-(2,0) gives A=-2, B=-2, C=-4. The denominator is
            // -8, so x = (0-8)/-8 = 1 and y = (-8-0)/-8 = 1.
            var xx = (param2.B * param1.C - param1.B * param2.C) / denominator;
            var yy = (param1.A * param2.C - param2.A * param1.C) / denominator;
            interSectionPoint = new Point(xx, yy);
            // Only the edge is bounded, so the ray acts as an infinite line through its two
            // points.
            return onSegment(edge, interSectionPoint);
        }

        /// <summary>
        /// The point already lies on the edge's line, so a bounding-box test with a 1e-6 margin is
        /// enough to place it on the segment.
        /// </summary>
        private static bool onSegment(LineGeometry line, Point pt)
        {
            return pt.X.AlmostNotLessThan(Math.Min(line.StartPoint.X, line.EndPoint.X))
                && pt.X.AlmostNotGreaterThan(Math.Max(line.StartPoint.X, line.EndPoint.X))
                && pt.Y.AlmostNotLessThan(Math.Min(line.StartPoint.Y, line.EndPoint.Y))
                && pt.Y.AlmostNotGreaterThan(Math.Max(line.StartPoint.Y, line.EndPoint.Y));
        }

        struct LineParam
        {
            /// <summary>
            /// AX + By = C
            /// </summary>
            /// <param name="p1"></param>
            /// <param name="p2"></param>
            public LineParam(Point p1, Point p2)
                : this()
            {
                // A and B form a normal to p1-p2, and C makes p1 satisfy Ax+By=C. For (0,0)-(2,2)
                // this gives 2x-2y=0.
                A = p2.Y - p1.Y;
                B = p1.X - p2.X;
                C = A * p1.X + B * p1.Y;
            }
            public LineParam(LineGeometry line)
                : this(line.StartPoint, line.EndPoint)
            { }

            public double A { get; private set; }
            public double B { get; private set; }
            public double C { get; private set; }
        }


        private class PointCompare : IEqualityComparer<Point>
        {
            readonly double _tolerance;
            public PointCompare(double tolerance)
            {
                // The tolerance is capped at 0.01 so that a coarse flattening tolerance does not
                // merge hits that are far apart.
                _tolerance = Math.Min(tolerance, 0.01);
            }
            public bool Equals(Point x, Point y)
            {
                return x.X.AlmostEquals(y.X, _tolerance) && x.Y.AlmostEquals(y.Y, _tolerance);
            }

            public int GetHashCode(Point obj)
            {
                // The hash is constant because tolerant equality cannot be hashed consistently, so
                // every pair falls through to Equals.
                return 0;
            }
        }
        #endregion
    }
}
