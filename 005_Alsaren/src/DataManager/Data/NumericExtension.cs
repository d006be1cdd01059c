namespace Alsaren.DataManager.Data
{
    using System;

    public static class NumericExtension
    {
        /// <summary>
        /// An absolute tolerance, not a relative one: 1e-13 suits values near unit scale, but for
        /// large values it behaves like exact equality.
        /// </summary>
        private const double NearlyEqualLimit = 1e-13;

        /// <summary>
        /// Compares this double instance to a specified double object and indicates whether they are
        /// nearly equal.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>Whether the val1 and val are nearly equal</returns>
        public static bool NearlyEqual(this double a, double b)
        {
            // NaN never compares nearly equal, not even to itself.
            return Math.Abs(a - b) < NearlyEqualLimit;
        }
    }
}
