using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas {
    /// <summary>
    /// 胎儿评估
    /// </summary>
    public static class EFWFormulas
    {

        /// <summary>
        /// Hadlock
        /// log10(EFW) = 1.3598+0.051*AC+0.1844*FL-0.0037*AC*FL </br>
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float Hadlock2(double ac, double fl)
        {
            // A zero AC or FL returns NaN rather than a weight from the constant term alone.
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0))
            {
                // Evaluates 10 to the fitted log; AC 30 and FL 6 give 10^3.3674 ≈ 2330.
                result = Math.Pow(10, 1.3598 + 0.051 * ac + 0.1844 * fl - 0.0037 * ac * fl);
            }

            return (float)result;
        }

        /// <summary>
        /// Hadlock
        /// log10(EFW) = 1.335-0.0034*AC*FL+0.0316*BPD+0.0457*AC+0.1623*FL
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="fl"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Hadlock3(double ac, double fl, double bpd)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = Math.Pow(10, 1.335 - 0.0034 * ac * fl + 0.0316 * bpd + 0.0457 * ac + 0.1623 * fl);
            }

            return (float)result;
        }



        /// <summary>
        /// Hadlock
        /// log10(EFW) = 1.182 + 0.0273*HC + 0.07057*AC - 0.00063*AC*AC - 0.0002184*AC*HC
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="hc"></param>
        /// <returns></returns>
        public static float Hadlock1(double ac, double hc)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !hc.AlmostEquals(0))
            {
                result = Math.Pow(10, 1.182 + 0.0273 * hc + (0.07057 * ac - 0.00063 * ac * ac) - 0.0002184 * ac * hc);
            }

            return (float)result;
        }

        /// <summary>
        /// Hadlock log10(EFW) = 1.326-0.00326*AC*FL+0.0107*HC+0.0438*AC+0.158*FL
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="fl"></param>
        /// <param name="hc"></param>
        /// <returns></returns>
        public static float Hadlock4(double ac, double fl, double hc)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0) && !hc.AlmostEquals(0))
            {
                result = Math.Pow(10, 1.326 - 0.00326 * ac * fl + 0.0107 * hc + 0.0438 * ac + 0.158 * fl);
            }

            return (float)result;
        }

        /// <summary>
        /// Hadlock log10(EFW) = 1.3596-0.00386*AC*FL+0.0064*HC+0.00061*BPD*AC+0.0424*AC+0.174*FL
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="fl"></param>
        /// <param name="hc"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Hadlock5(double ac, double fl, double hc, double bpd)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0) && !hc.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = Math.Pow(10, 1.3596 - 0.00386 * ac * fl + 0.0064 * hc + 0.00061 * bpd * ac + 0.0424 * ac + 0.174 * fl);
            }

            return (float)result;
        }

        /// <summary>
        /// Shepard log10(BWP ) = -1.7492 + 0.166 * (BPD) +0.046 × (AC) - 2.646 × (AC) × (BPD) / 1000
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Shepard(double ac, double bpd)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                // The product term is divided by 1000, so 2.646/1000 matches the -0.002646
                // coefficient in the log formula.
                result = Math.Pow(10, -1.7492 + 0.166 * bpd + 0.046 * ac - 2.646 * ac * bpd / 1000);
            }

            return (float)result;
        }

        /// <summary>
        /// Merz BW = 0.1 × AC3 cc
        /// </summary>
        /// <param name="ac"></param>
        /// <returns></returns>
        public static float Merz1(double ac)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0))
            {
                // Example: AC 30 gives 0.1 × 27000 = 2700.
                result = 0.1 * Math.Pow(ac, 3);
            }

            return (float)result;
        }

        /// <summary>
        /// Merz BW = -3 200.40479 + 157.07186 × (AC) + 15.90391 × (BPD)2
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Merz2(double ac, double bpd)
        {
            double result = double.NaN;
            // Inputs outside AC 21.8–36.5 and BPD 7.0–10.5 yield NaN, so the fit is only applied
            // within those bounds.
            if (21.8 <= ac && 36.5 >= ac
                && 7.0 <= bpd && 10.5 >= bpd)
            {
                // Linear in AC and quadratic in BPD; AC 30 and BPD 9 give about 2800.
                result = -3200.40479 + 157.07186 * ac + 15.90391 * bpd * bpd;
            }

            return (float)result;
        }

        /// <summary>
        /// Hansmann log10(BW) = 0.515263 – 1.05775 × (BPD) + 0.0930707 × (BPD)² + 0.649145 × (TTD) – 0.0205620 × (TTD)²
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="ttd"></param>
        /// <returns></returns>
        public static float Hansmann1(double bpd, double ttd)
        {
            double result = double.NaN;
            // Outside BPD 6.0–10.9 and TTD 4.9–12.1 the result stays NaN.
            if (6.0 <= bpd && 10.9 >= bpd
                && 4.9 <= ttd && 12.1 >= ttd)
            {
                // The polynomial is the log10 value; ten is raised to it to give the weight.
                result = Math.Pow(10, 0.515263 - 1.05775 * bpd + 0.0930707 * bpd * bpd + 0.649145 * ttd - 0.0205620 * ttd * ttd);
            }

            return (float)result;
        }

        /// <summary>
        /// Hansmann log10(BW) = -1.05775 × (BPD) + 0.0930707 × (BPD)² + 0.649145 × (THD) -0.0205620 × (THD)² + 0.515263
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="thd"></param>
        /// <returns></returns>
        public static float Hansmann2(double bpd, double thd)
        {
            double result = double.NaN;
            if (!bpd.AlmostEquals(0) && !thd.AlmostEquals(0))
            {
                // Same polynomial as Hansmann1, but with only a zero check instead of a range
                // check, and also raised as a power of ten to give the weight.
                result = Math.Pow(10, -1.05775 * bpd + 0.0930707 * bpd * bpd + 0.649145 * thd - 0.0205620 * thd * thd + 0.515263);
            }

            return (float)result;
        }

        /// <summary>
        /// Tokyo BW = 1.07 × BPD³ + 3.42 × (APTD) × (TTD) × (FL)
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="aptd"></param>
        /// <param name="ttd"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float Tokyo(double bpd, double aptd, double ttd, double fl)
        {
            double result = double.NaN;
            if (!bpd.AlmostEquals(0) && !aptd.AlmostEquals(0) && !ttd.AlmostEquals(0) && !fl.AlmostEquals(0))
            {
                result = 1.07 * Math.Pow(bpd, 3) + 3.42 * aptd * ttd * fl;
            }

            return (float)result;
        }

        /// <summary>
        /// Osaka BW = 1.25674 × BPD³ + 3.50665 × TFTA × FL + 6.3
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="fta"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float Osaka(double bpd, double fta, double fl)
        {
            double result = double.NaN;
            if (!bpd.AlmostEquals(0) && !fta.AlmostEquals(0) && !fl.AlmostEquals(0))
            {
                result = 1.25674 * Math.Pow(bpd, 3) + 3.50665 * fta * fl + 6.3;
            }

            return (float)result;
        }

        /// <summary>
        /// Campbell BW = exp( -4.564 + 0.282 × (AC) -0.00331 × (AC)²)
        /// </summary>
        /// <param name="ac"></param>
        /// <returns></returns>
        public static float Campbell(double ac)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0))
            {
                // Natural exponent, unlike the base-10 Hadlock forms.
                result = Math.Exp(-4.564 + 0.282 * ac - 0.00331 * ac * ac);
            }

            return (float)result;
        }

        /// <summary>
        /// Shinozuka
        /// BW= 1.07 BPD3 + 0.3 AC2 × FL
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float Shinozuka1(double ac, double bpd, double fl)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = 1.07 * Math.Pow(bpd, 3) + 0.3 * Math.Pow(ac, 2) * fl;
            }

            return (float)result;
        }

        /// <summary>
        /// Shinozuka
        /// BW = 1.07 BPD3 + 3.42 Axt FL
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="axt"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float Shinozuka2(double bpd, double axt, double fl)
        {
            double result = double.NaN;
            if (!axt.AlmostEquals(0) && !fl.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = 1.07 * Math.Pow(bpd, 3) + 3.42 * axt * fl;
            }

            return (float)result;
        }

        /// <summary>
        /// Shinozuka
        /// BW = 1.07 BPD3 + 2.91 Axt sl
        /// </summary>
        /// <param name="bpd"></param>
        /// <param name="axt"></param>
        /// <param name="sl"></param>
        /// <returns></returns>
        public static float Shinozuka3(double bpd, double axt, double sl)
        {
            double result = double.NaN;
            if (!axt.AlmostEquals(0) && !sl.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = 1.07 * Math.Pow(bpd, 3) + 2.91 * axt * sl;
            }

            return (float)result;
        }

        /// <summary>
        /// Shepard & Warsof
        /// log10BW = 1.7288+0.09184*BPD+0.02581*AC+0.00011*BPD*AC
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Shepard_Warsof(double ac, double bpd)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                // The BPD×AC term is added here, unlike the other log formulas where it is
                // subtracted.
                result = Math.Pow(10, 1.7288 + 0.09184 * bpd + 0.02581 * ac + 0.00011 * bpd * ac);
            }

            return (float)result;
        }

        /// <summary>
        /// Richards & Berkowitz
        /// log10(BW) = 1.2508 + 0.16600×BPD + 0.046×AC - 0.002646×BPD×AC　
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <returns></returns>
        public static float Richards_Berkowitz(double ac, double bpd)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = Math.Pow(10, 1.2508 + 0.166 * bpd + 0.046 * ac - 0.002646 * bpd * ac);
            }

            return (float)result;
        }

        /// <summary>
        /// JSUM
        /// BW = 1.07 × BPD³ + 0.3 × AC² × FL
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="bpd"></param>
        /// <param name="fl"></param>
        /// <returns></returns>
        public static float JSUM(double ac, double bpd, double fl)
        {
            double result = double.NaN;
            if (!ac.AlmostEquals(0) && !fl.AlmostEquals(0) && !bpd.AlmostEquals(0))
            {
                result = 1.07 * Math.Pow(bpd, 3) + 0.3 * Math.Pow(ac, 2) * fl;
            }

            return (float)result;
        }
    }
}
