/*
 * Stateless measurement formulas: ellipse perimeter and area, sphere and ellipsoid volumes,
 * stenosis percent, slope, heart rate, Doppler-style velocity statistics, pressure gradients,
 * velocity-time integrals, flow volume and thickness statistics. The only shared state is three
 * read-only volume coefficients that callers can pass to the three-axis Volume overload. Perimeter
 * delegates the general case to EllipseCircum, the out-parameter VTI sums Pressure per point, and
 * StatisticsThickness gets its spread from StandardDeviation. Many methods return 0, NaN or false
 * instead of throwing when input is null, empty, zero or out of range, and every public result is
 * returned as float.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas {
    internal static class GeneralFormulas
    {
        /// <summary>
        /// 浅层器官体积系数 (0.7)
        /// </summary>
        public static readonly double BladderVolumeCoefficient = 0.7;
        /// <summary>
        /// 甲状腺体积系数 (0.479)
        /// </summary>
        public static readonly double ThyroidVolumeCoefficient = 0.479;
        /// <summary>
        /// 系数 π/6
        /// </summary>
        public static readonly double VolumeCofficient = Math.PI / 6;
        /// <summary>
        /// 周长 Ellipse Perimeter
        /// </summary>
        /// <param name="d1">轴1</param>
        /// <param name="d2">轴2</param>
        /// <returns></returns>
        public static float Perimeter(double d1, double d2)
        {
            // Stays 0 when either axis is about zero, so a degenerate ellipse yields 0 rather than
            // NaN.
            double result = 0.0;
            if (!d1.AlmostEquals(0) && !d2.AlmostEquals(0))
            {
                // Equal axes form a circle, so the perimeter is the diameter times π: for d1 = d2
                // = 10 this gives about 31.42.
                if (d1.AlmostEquals(d2))
                {
                    result = d1 * Math.PI;
                }
                else if (d1 < 0.001 * d2)
                {
                    // A ratio below 1:1000 is treated as a flat line traced out and back, e.g. d1
                    // = 0.005, d2 = 10 gives 2 × 10 = 20.
                    result = 2 * d2;
                }
                else if (d2 < 0.001 * d1)
                {
                    result = 2 * d1;
                }
                else
                {
                    // Works on semi-axes, ordered so that da is the longer one whichever argument
                    // holds it.
                    double da = d1 > d2 ? d1 / 2 : d2 / 2;
                    double db = d1 < d2 ? d1 / 2 : d2 / 2;
                    if (da < 0.0001)
                        result = 0.0;
                    else
                    {
                        // qc here is the eccentricity, so b = 1 − qc² is (db/da)²; for d1 = 10, d2
                        // = 6: da = 5, db = 3, qc = 0.8, b = 0.36, and the square root passed on
                        // is 0.6, the axis ratio.
                        double qc = Math.Sqrt(da * da - db * db) / da; //扁平挤压程度
                        double b = 1.0 - qc * qc;
                        // EllipseCircum returns a dimensionless factor; scaling by four times the
                        // semi-major axis gives the full perimeter, so a 0 from a non-converging
                        // iteration makes Perimeter return 0.
                        result = 4.0 * da * EllipseCircum(Math.Sqrt(b), b);
                    }
                }
            }

            return (float)result;
        }

        ///  <summary>
        /// Circumference of ellipse calculation
        ///  </summary>
        ///  <param name="qc">补模数</param>
        /// <param name="b">补模数的平方</param>
        ///  <returns></returns>
        private static double EllipseCircum(double qc, double b)
        {
            // Iterative refinement that converges on the elliptic integral factor; a, p, e and em
            // are updated together on each pass and must keep this order of assignments.
            int count = 0;
            double a = 1d;
            double p = 1d;
            double e = qc;
            double em = 1d;
            double f, g;
            while (true)
            {
                count++;

                // Caps the loop at 1000 passes; on hitting the cap it logs and returns 0 instead
                // of a partial value.
                if (count >= 1000)
                {
                    Logger.ForceWriteLine("EllipseCircum: jump to loop when count >= 1000");
                    return 0;
                }

                f = a;
                a += b / p;
                g = e / p;
                b += f * g;
                // Doubles b after adding f × g, part of the recurrence rather than a repeated
                // line.
                b += b;
                p = g + p;
                g = em;
                em += qc;
                // Stops once the previous em and the current qc agree within a relative 0.0003;
                // for a circle-like input (ratio near 1) this happens on the first pass.
                if (Math.Abs(g - qc) <= g * 0.0003)
                {
                    break;
                }

                // Prepares the next pass: qc becomes twice the square root of e, and e is then
                // rebuilt from it and the updated em.
                qc = Math.Sqrt(e);
                qc += qc;
                e = qc * em;
            }
            // 1.5707963267949 is π/2; combining the converged terms with it yields the factor that
            // Perimeter multiplies by 4 × da.
            return 1.5707963267949 * (b + a * em) / (em * (em + p));
        }


        /// <summary>
        /// Ellipse Area
        /// </summary>
        /// <param name="d1">(Long Axis)</param>
        /// <param name="d2">(Short Axis)</param>
        /// <returns></returns>
        public static float Area(double d1, double d2)
        {
            double result = 0.0;
            if (!d1.AlmostEquals(0) && !d2.AlmostEquals(0))
            {
                // Unlike Perimeter, a ratio under 1:1000 gives area 0; otherwise it is π × d1 × d2
                // / 4, e.g. 4 and 2 give 2π ≈ 6.28.
                if (d1 < 0.001 * d2 || d2 < 0.001 * d1)
                    result = 0.0;
                else
                    result = 0.25 * d1 * d2 * Math.PI;
            }

            return (float)result;
        }

        /// <summary>
        /// Volume
        /// </summary>
        /// <param name="d">直径 Diameter</param>
        /// <returns></returns>
        public static float Volume(double d)
        {
            double result = 0.0;
            if (!d.AlmostEquals(0))
            {
                // Uses the diameter directly: d = 2 gives 8π/6 ≈ 4.19.
                result = Math.Pow(d, 3) * Math.PI / 6;//当三轴相等时计算结果为球体积
            }

            return (float)result;
        }

        /// <summary>
        /// Volume
        /// </summary>
        /// <param name="d1">Long Axis/Long Diameter</param>
        /// <param name="d2">Short Axis/Short Diameter</param>
        /// <returns></returns>
        public static float Volume(double d1, double d2)
        {
            double result = 0.0;
            if (!d1.AlmostEquals(0) && !d2.AlmostEquals(0))
            {
                // Squares the larger diameter and multiplies by the smaller one, so argument order
                // does not matter: (4, 2) and (2, 4) both give 16 × 2 × π/6 ≈ 16.76.
                if (d1 > d2)
                {
                    result = d1 * d1 * d2 * Math.PI / 6;
                }
                else
                {
                    result = d1 * d2 * d2 * Math.PI / 6;
                }
            }

            return (float)result;
        }

        /// <summary>
        /// Volumetric 3D
        /// </summary>
        /// <param name="d1">长轴(Long Axis/Long Diameter)</param>
        /// <param name="d2">短轴(Short Axis/Short Diameter)</param>
        /// <param name="d3">Approximately centimeters decrease to double / average approximately of the lengths of 
        /// the 3 diameters (A-A-A[i.e., A3]), or 3 × A³.</param>
        /// <param name="coefficient"></param>
        /// <returns></returns>
        public static float Volume(double d1, double d2, double d3, double coefficient)
        {
            // The coefficient is applied as given, e.g. VolumeCofficient (π/6) with axes 3, 4, 5
            // gives 60 × 0.5236 ≈ 31.42; ThyroidVolumeCoefficient or BladderVolumeCoefficient
            // scale the same product instead.
            double result = 0.0;
            if (!d1.AlmostEquals(0) && !d2.AlmostEquals(0) && !d3.AlmostEquals(0))
            {
                //当三轴相等时计算结果为球体积
                result = d1 * d2 * d3 * coefficient;
            }

            return (float)result;
        }


        /// <summary>
        /// Stenosis
        /// </summary>
        /// <param name="d1">d1,近度</param>
        /// <param name="d2">d2,远度</param>
        /// <returns></returns>
        public static float Stenosis(double d1, double d2)
        {
            double a, b;
            // Orders the two diameters so a is the smaller and b the larger, making the percentage
            // independent of argument order.
            if (d1 > d2)
            {
                a = d2;
                b = d1;
            }
            else
            {
                a = d1;
                b = d2;
            }

            // Percent reduction of the smaller diameter against the larger: 6 and 8 give (1 −
            // 0.75) × 100 = 25; two zeros give NaN.
            return (((float)(1.0 - a / b)) * 100);
        }

        //slope

        /// <summary>
        /// Slope
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static float Slope(Point p1, Point p2)
        {
            double h = p2.Y - p1.Y;
            // The horizontal run is taken as an absolute value while the rise stays signed, so
            // swapping the points flips the sign: (1,2)→(3,6) gives 2, (3,6)→(1,2) gives −2;
            // points with equal X divide by zero.
            double l = Math.Abs(p2.X - p1.X);
            double result = h / l;
            return (float)result;
        }

        /// <summary>
        /// HR
        /// </summary>
        /// <param name="heartCycle">HeartCycle</param>
        /// <param name="timeSpan">time</param>
        /// <returns></returns>
        public static float HR(int heartCycle, double timeSpan)
        {
            // Cycles per 60 units of timeSpan, so timeSpan in seconds yields beats per minute: 2
            // cycles over 1.6 s gives 75; Math.Round uses banker's rounding, so 72.5 becomes 72.
            double result = (Math.Round((double)heartCycle * 60 / timeSpan, 0));
            return ((float)result);
        }


        /// <summary>
        /// Average Velocity
        /// </summary>
        /// <returns></returns>
        public static float AverageVelocity( IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }

            // Averages the signed values first and then takes the magnitude, so [−10, 20] gives 5,
            // not 15.
            double result = Math.Abs(velocities.Average());
            return (float)result;
        }

        /// <summary>
        /// Peak Systolic/Peak Velocity
        /// </summary>
        /// <returns></returns>
        public static float PS( IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Keeps the signed value with the largest magnitude, the first one on ties: [30, −50]
            // gives −50; all zeros give 0.
            double result = 0.0;
            foreach (double item in velocities)
            {
                if (Math.Abs(item) > Math.Abs(result))
                {
                    result = item;
                }
            }
            return (float)result;
        }
        public static float VelocityMin( IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }
            // Starting from double.MaxValue lets the first element win, then the signed value with
            // the smallest magnitude is kept: [−3, 5] gives −3.
            double result = double.MaxValue;
            foreach (double item in velocities)
            {
                if (Math.Abs(item) < Math.Abs(result))
                {
                    result = item;
                }
            }
            return (float)result;
        }

        /// <summary>
        /// Pulsatility Index
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="md_ed"></param>
        /// <param name="tamax"></param>
        /// <returns></returns>
        public static float PI(double ps, double md_ed, double tamax)
        {
            //PI = (ES-ED)/TAmax
            double result = (ps - md_ed) / tamax;
            // Signed (ps − md_ed) / tamax without absolute values, so callers must pass consistent
            // signs; a zero tamax divides by zero.
            return (float)result;
        }

        /// <summary>
        /// Resistivity Index
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="md_ed"></param>
        /// <returns></returns>
        public static float RI(double ps, double md_ed)
        {

            // Magnitudes are used so negative-direction traces compare like positive ones: ps =
            // 100, ed = 25 gives 0.75.
            ps = Math.Abs(ps);
            md_ed = Math.Abs(md_ed);
            //RI = (ES-ED)/ES
            double result = (ps - md_ed) / ps;
            // A negative index means |ed| exceeded |ps|; it is logged and reported as NaN. A zero
            // ps ends as NaN as well, via 0/0 or this branch.
            if( result < 0)
            {
                Logger.WriteLineInfo("ResistivityIndex: RI value is less than 0.");
                return float.NaN;
            }
            return (float)result;
        }

        /// <summary>
        /// The result of this function has to multiply 60 second to generate flow volume
        /// </summary>
        /// <param name="flowArea"></param>
        /// <param name="tamean"></param>
        /// <returns></returns>
        public static float FlowVolTAMEAN(float flowArea, float tamean)
        {
            double result = flowArea * tamean;
            return (float)result;
        }

        /// <summary>
        /// The result of this function has to multiply 60 second to generate flow volume
        /// </summary>
        /// <param name="flowArea"></param>
        /// <param name="tamean"></param>
        /// <param name="coefficient"></param>
        /// <returns></returns>
        public static float FlowVolTAMAX(float flowArea, float tamean, double coefficient)
        {
            // Only coefficients from 0.5 to 1 are accepted; FlowVolCoefficient exceeds 1 once the
            // angle passes roughly 55°, and such values come back here as NaN.
            if (coefficient < 0.5 || coefficient > 1)
                return float.NaN;

            // Uses the magnitude of the velocity, whereas FlowVolTAMEAN keeps its sign.
            double result = flowArea * Math.Abs(tamean) * coefficient;
            return (float)result;
        }

        /// <summary>
        /// coefficient is computed by a formula using the beam correction angle
        /// </summary>
        /// <param name="angleCorrection"> in degrees<=60</param>
        /// <returns></returns>
        public static float FlowVolCoefficient(float angleCorrection)
        {
            if (angleCorrection < -60 || angleCorrection > 60)
                return float.NaN;

            // Converts degrees to radians and divides 0.57 by the cosine: 0° gives 0.57, 60° gives
            // 1.14.
            return (float)(0.57 / Math.Cos(angleCorrection * Math.PI / 180.0));
        }

        /// <summary>
        /// minOfmeanPG
        /// </summary>
        /// <param name="velocities"></param>
        /// <returns></returns>
        public static float MeanPG( IList<double> velocities)
        {
            if (velocities == null || velocities.Count == 0)
            {
                return float.NaN;
            }

            // Averages the per-sample gradients, each 4 × (v × 0.01)², rather than squaring the
            // mean velocity: [100, 300] gives 4 × (1 + 9) / 2 = 20, not 16; each term matches
            // Pressure.
            double result = (4.0 * velocities.Average(x => Math.Pow(x * 0.01, 2)));
            return (float)result;
        }

        /// <summary>
        /// maxOfmeanPG
        /// </summary>
        /// <param name="v1"></param>
        /// <param name="v2"></param>
        /// <returns></returns>
        public static float MaxPG(double v1, double v2)
        {
            // Gradient difference between two velocities, as a magnitude: 300 and 100 give 4 × |9
            // − 1| = 32, and swapping them gives the same.
            double result = (4.0 * Math.Abs(Math.Pow(v1 * 0.01, 2) - Math.Pow(v2 * 0.01, 2)));
            return (float)result;
        }


        /// <summary>
        /// SV_diam
        /// </summary>
        /// <param name="diam"></param>
        /// <param name="vti"></param>
        /// <returns></returns>
        public static float SV_Diam(double diam, double vti)
        {
            // Circular cross-section π d²/4 times the integral: diameter 2 and VTI 20 give π × 4 ×
            // 20 / 4 ≈ 62.83.
            double result = ((Math.PI * Math.Pow(diam, 2) * vti) / 4);
            return (float)result;
        }

        /// <summary>
        /// VTI
        /// </summary>
        /// <param name="tracePoints"></param>
        /// <returns></returns>
        public static float VTI( IList<Point> tracePoints)
        {
            if (tracePoints == null || tracePoints.Count == 0)
            {
                return float.NaN;
            }

            // Number of segments, one fewer than points; a single point leaves the loop unrun and
            // returns 0.
            int count = tracePoints.Count - 1; // 获取的数量
            double result = 0.0;
            for (int i = 0; i < count; ++i)
            {
                // Trapezoid rule: segment height is the mean of the two Y values and width the
                // absolute X gap, so points (0,0), (1,100), (2,0) give 50 + 50 = 100.
                double velocity = Math.Abs(tracePoints[i].Y + tracePoints[i + 1].Y) / 2.0;// 中值速度
                double time = Math.Abs(tracePoints[i].X - tracePoints[i + 1].X);// cm
                result += velocity * time;
            }
            return (float)result;
        }

        /// <summary>
        /// VTI 峰值速度 包络差值 TAMEAN TAMAX
        /// </summary>
        /// <param name="tracePoints"></param>
        /// <param name="tiEnv"></param>
        /// <param name="timeAveragedVelocity"></param>
        /// <param name="pv"></param>
        /// <param name="meanPG"></param>
        /// <returns></returns>
        public static float VTI(
            IList<Point> tracePoints,
            out float tiEnv,
            out float timeAveragedVelocity,
            out float pv,
            out float meanPG)
        {
            // Outputs are set before the null check, so on empty input callers see tiEnv and pv as
            // 0 and timeAveragedVelocity and meanPG as NaN.
            tiEnv = 0;
            timeAveragedVelocity = float.NaN;
            pv = 0;
            meanPG = float.NaN;
            if (tracePoints == null || tracePoints.Count == 0)
            {
                return float.NaN;
            }

            int count = tracePoints.Count - 1;// 获取的数量
            double result = 0.0;
            double minx = 0;
            double maxx = 0;
            double velocitySum = 0;
            double pg = 0;
            for (int i = 0; i < count; ++i)
            {
                Point cur = tracePoints[i];
                Point next = tracePoints[i + 1];
                // Peak velocity keeps the signed Y of largest magnitude; the loop checks only each
                // segment's first point, so the last point is checked after it.
                if (Math.Abs(pv) < Math.Abs(cur.Y))
                {
                    pv = (float)cur.Y;
                }

                double velocity = Math.Abs(cur.Y + next.Y) / 2.0;// 中值速度
                double time = Math.Abs(cur.X - next.X);// cm
                velocitySum += velocity;
                result += velocity * time;
                pg += Pressure(cur.Y);
                // On the first segment both bounds are seeded from the first two points; later
                // passes widen them with each next point only, since each current point was
                // already seen.
                if (i == 0)
                {
                    minx = cur.X;
                    maxx = next.X;
                }
                else
                {
                    minx = Math.Min(minx, next.X);
                    maxx = Math.Max(maxx, next.X);
                }
            }

            // Adds the last point's gradient, which the loop skips, so pg covers every point.
            pg += Pressure(tracePoints[count].Y);
            if (Math.Abs(pv) < Math.Abs(tracePoints[count].Y))
            {
                pv = (float)tracePoints[count].Y;
            }

            // The mean gradient divides by the point count, while the time-averaged velocity
            // divides by the segment count; for the three-point example this gives meanPG = 4/3 ≈
            // 1.33 and timeAveragedVelocity = 100/2 = 50.
            meanPG = (float)(pg / tracePoints.Count);
            // With a single point count is 0, so this is 0/0 and yields NaN.
            timeAveragedVelocity = (float)(velocitySum / count);
            // Horizontal extent of the trace, 2 in the three-point example; a single point leaves
            // both bounds at 0.
            tiEnv = (float)Math.Abs(maxx - minx);
            return (float)result;
        }

        /// <summary>
        /// TiENV 速度追踪 包络的左右最小坐标差
        /// </summary>
        /// <param name="tracePoints"></param>
        /// <returns></returns>
        public static float TiEnv( IEnumerable<Point> tracePoints)
        {
            if (tracePoints == null)
            {
                return float.NaN;
            }

            // Sentinels start at the opposite extremes so any real point replaces them; unlike
            // VTI, points need not be in X order.
            double minX=double.MaxValue;
            double maxX=double.MinValue;
            foreach( var item in tracePoints)
            {
                minX = Math.Min(minX, item.X);
                maxX = Math.Max(maxX, item.X);
            }

            // Still holding a sentinel means the sequence was empty, which is reported as NaN.
            if (minX.AlmostEquals(double.MaxValue, 1E-06) || maxX.AlmostEquals(double.MinValue, 1E-06))
            {
                return float.NaN;
            }
            return (float)(Math.Abs(maxX - minX));
        }



        /// <summary>
        /// pressure
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static float Pressure(double v)
        {
            // Same scaled-square formula as MeanPG and MaxPG: v = 250 gives 4 × 2.5² = 25.
            double result = 4.0 * Math.Pow(v * 0.01, 2);
            return (float)result;
        }

        #region 厚度计算

        /// <summary>
        /// 统计厚度
        /// </summary>
        /// <param name="thicknessList"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <param name="average"></param>
        /// <param name="variance"></param>
        /// <returns></returns>
        public static bool StatisticsThickness(
            List<float> thicknessList,
            out float max, out float min, out float average, out float variance)
        {
            max = 0;
            min = 0;
            average = 0;
            variance = 0;
            // Needs at least two entries, since min is seeded from the second; otherwise all
            // outputs stay 0 and false is returned.
            if (thicknessList != null && thicknessList.Count > 1)
            {
                max = thicknessList[0];
                min = thicknessList[1];
                float sum = 0;
                // The variance output receives the population standard deviation from
                // StandardDeviation, not its square.
                variance = StandardDeviation(thicknessList);
                foreach (float item in thicknessList)
                {
                    if (item > max)
                    {
                        max = item;
                    }
                    else if (item < min)
                    {
                        min = item;
                    }

                    sum += item;
                }

                // Plain mean over every entry, e.g. [2, 4] gives 3.
                average = sum / thicknessList.Count;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 标准差 Standard Deviation
        /// </summary>
        /// <param name="thickness"></param>
        /// <returns></returns>
        private static float StandardDeviation( IList<float> thickness)
        {
            float variance = 0.0f;
            if (thickness != null && thickness.Count > 0)
            {
                double num = 0;
                for (int i = 0; i < thickness.Count; ++i)
                {
                    num += thickness[i];
                }

                float average = (float)(num / thickness.Count);
                foreach (float item in thickness)
                {
                    variance += (float)Math.Pow(item - average, 2);
                }

                // Divides by the count, not count − 1: [2, 4] has mean 3, squared deviations
                // summing to 2, and gives √(2/2) = 1; a null or empty list gives 0.
                variance = (float)Math.Sqrt(variance / thickness.Count);
            }

            return variance;
        }

        #endregion
    }
}
