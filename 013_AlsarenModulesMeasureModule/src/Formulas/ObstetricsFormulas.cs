using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas {
    public static class ObstetricsFormulas
    {
        /// <summary>
        /// Gestational Sac Mean Diameter
        /// GestationalSac平均直径
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="d3"></param>
        /// <returns></returns>
        public static float GSMean(double d1, double d2, double d3)
        {
            double result = double.NaN;
            if (!d1.AlmostEquals(0) && !d2.AlmostEquals(0) && !d3.AlmostEquals(0))
            {
                result = (d1 + d2 + d3) / 3.0;
            }

            return (float)result;
        }

        /// <summary>
        /// Gestational Sac Max Diameter
        /// GestationalSac最大直径
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="d3"></param>
        /// <returns></returns>
        public static float GSMax(double d1, double d2, double d3)
        {
            double result = double.NaN;
            // Only one nonzero diameter is needed here, unlike GSMean, which needs all three.
            if (!d1.AlmostEquals(0) || !d2.AlmostEquals(0) || !d3.AlmostEquals(0))
            {
                result = Math.Max(d1, Math.Max(d2, d3));
            }

            return (float)result;
        }

        /// <summary>
        /// HC
        /// </summary>
        /// <param name="bpd">Biparietal diameter</param>
        /// <param name="ofd">Occipitofrontal diameter</param>
        /// <returns></returns>
        public static float HC(double bpd, double ofd)
        {
            double result = 0;
            if (!bpd.AlmostEquals(0) && !ofd.AlmostEquals(0))
            {
                // 2.325 × √(BPD² + OFD²) approximates the ellipse circumference; BPD 9 and OFD 11
                // give about 33.0.
                result = 2.325 * Math.Sqrt(Math.Pow(bpd, 2) + Math.Pow(ofd, 2));
            }

            return (float)result;
        }
    }
}
