/*
 * Equality helpers: an element-wise comparison of vectors of lists, and an absolute-tolerance
 * check for doubles.
 */
using System;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;
using Alsaren.ScanHq.Utilities;
using Alsaren;

namespace Alsaren.Utilities
{
    public static class EqualityComparerEx
    {
        public const double _eps = 1e-6;
        public const double EPS = 1e-6;

        /// <summary>
        /// Equal vectors match at once; otherwise the counts must match and each pair of lists must
        /// satisfy the lists' own Equals.
        /// </summary>
        public static bool IsEqualTo<T>(this Vector<IReadableList<T>> LL1, Vector<IReadableList<T>> LL2)
        {
            if (LL1.Equals(LL2)) return true;
            if (LL1.Count != LL2.Count) return false;

            for (var j = 0; j < LL1.Count; j++)
                if (!LL1[j].Equals(LL2[j])) return false;

            return true;
        }

        /// <summary>
        /// The comparison is strict, so a difference equal to eps counts as not equal;
        /// NumericTools.AlmostEquals uses &lt;= instead.
        /// </summary>
        public static bool AlmostEquals(double d0, double d1, double eps = EPS)
        {
            if (Math.Abs(d0 - d1) < eps) return true;
            return false;
        }
    }
}
