/*
 * Tolerance-based comparisons for doubles, floats, points and vectors, plus angle conversion, a
 * size comparison and a rectangle overlap test. The ordering helpers build on AlmostEquals, so
 * they share its 1e-6 default.
 */
using System;
using Alsaren.DataManager.Memory;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.ScanHq.Utilities;
using Alsaren;

namespace Alsaren.Utilities
{
    public static class NumericTools
    {
        public const int FloatDigits = 6;

        /// <summary>
        /// Two NaNs count as equal, while a NaN against any number does not. The sign of precision
        /// is ignored. Two equal infinities compare unequal, because their difference is NaN.
        /// </summary>
        public static bool AlmostEquals(this double double1,
            double double2,
            double precision = 1E-06)
        {
            return (double.IsNaN(double1) && double.IsNaN(double2)) ||
                   Math.Abs(double1 - double2) <= Math.Abs(precision);
        }

        public static bool AlmostEquals(this float float1,
            float float2,
            float precision = 1E-06f)
        {
            return double.IsNaN(float1) && double.IsNaN(float2) || Math.Abs(float1 - float2) <= Math.Abs(precision);
        }

        public static bool AlmostEquals(this DPoint p1, DPoint p2, double precision = 1E-06)
        {
            return AlmostEquals(p1.X, p2.X, precision) && AlmostEquals(p1.Y, p2.Y, precision);
        }

        /// <summary>
        /// Uses a fixed tolerance of 1e-6 per element; two nulls are equal through ReferenceEquals.
        /// </summary>
        public static bool AlmostEquals(this Vector<double> v1, Vector<double> v2)
        {
            if (ReferenceEquals(v1, v2)) return true;
            if (v1 == null || v2 == null) return false;
            if (v1.Count != v2.Count) return false;
            for (var i = 0; i < v1.Count; i++)
                if (!AlmostEquals(v1[i], v2[i], 1E-06))
                    return false;
            return true;
        }

        /// <summary>
        /// Example: 0.9999995 against 1.0 is within 1e-6, so it counts as not less.
        /// </summary>
        public static bool AlmostNotLessThan(this double double1,
            double double2,
            double precision = 1E-06)
        {
            if (double1 > double2) return true;
            return AlmostEquals(double1, double2, precision);
        }

        public static bool AlmostNotGreaterThan(this double double1,
            double double2,
            double precision = 1E-06)
        {
            if (double1 < double2) return true;
            return AlmostEquals(double1, double2, precision);
        }

        /// <summary>
        /// Compares only the sum of height and width: a size of width 10 and height 1 against 5 by
        /// 5 gives 11 &gt;= 10, so the result is true.
        /// </summary>
        public static bool NotLessThan(this IntSize size1, IntSize size2)
        {
            return size1.Height + size1.Width >= size2.Height + size2.Width;
        }

        public static double ToRadians(double angle)
        {
            return angle * Math.PI / 180.0;
        }

        public static double ToDegrees(double angle)
        {
            return angle / Math.PI * 180.0;
        }

        /// <summary>
        /// Uses strict comparisons, so rectangles that only share an edge, such as X 0 with width
        /// 10 and X 10, do not intersect.
        /// </summary>
        public static bool Intersect(IntRect source, IntRect dest)
        {
            return source.X < dest.X + dest.Width &&
                   source.X + source.Width > dest.X &&
                   source.Y < dest.Y + dest.Height &&
                   source.Y + source.Height > dest.Y;
        }
    }
}
