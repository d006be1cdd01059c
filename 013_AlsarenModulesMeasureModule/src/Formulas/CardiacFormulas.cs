using System;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Modules.MeasureModule.Formulas {
    /// <summary>
    /// 心脏测量公式
    /// </summary>
    public static class CardiacFormulas
    {
        #region BSA 公式
        /// <summary>
        /// DuBois BSA公式(身高单位：cm，体重单位：kg)
        /// BSA (m²) = 0.007184 × Weight (kg)^0.425 × Height (cm)^0.725
        /// </summary>
        /// <param name="weight">体重 kg</param>
        /// <param name="height">身高 cm</param>
        /// <returns></returns>
        public static double BSA(double weight, double height)
        {
            // The float literal 0.007184f and the float-precision exponents are widened to double,
            // so the result differs slightly from the exact DuBois constants; e.g. 70 kg and 175
            // cm give about 1.85 m².
            return (0.007184f * Math.Pow(weight, 0.42500001192092896) * Math.Pow(height, 0.7250000238418579));
        }

        /// <summary>
        /// BSA公式(体重单位：kg)
        /// BSA (m²) = 0.1 Weight²/³ 
        /// </summary>
        /// <param name="weight">体重 kg</param>
        /// <returns></returns>
        public static double BSA(double weight)
        {
            // Exponent 0.667 approximates two thirds at float precision; 64 kg gives about 0.1 ×
            // 16 = 1.6.
            return 0.1f * Math.Pow(weight, 0.6669999957084656);
        }
        #endregion BSA 公式

        //<param name="lvidd">Left ventricular internal diameter in diastole, LVIDd (mm) </param>
        //<param name="lvids">Left ventricular internal diameter in systole, LVIDs (mm) </param>
        /// <summary>
        /// LV Fractional Shortening (FS%) FS% = (LVIDd-LVIDs)/LVIDd*100
        /// </summary>
        /// <returns></returns>
        public static float PercentFS(float lvidd, float lvids)
        {
            float result = float.NaN;
            // A zero in either diameter yields NaN rather than dividing by zero or reporting a
            // 100% shortening.
            if (!lvidd.AlmostEquals(0, 1E-06f) && !lvids.AlmostEquals(0, 1E-06f))
            {
                // Example: LVIDd 50 and LVIDs 30 give (50 - 30) / 50 × 100 = 40.
                result = (lvidd - lvids) / lvidd * 100;
            }

            return result;
        }

        //<param name="ivss">Interventricular septal thickness in systole, IVSs (mm) </param>
        //<param name="ivsd">Interventricular septal thickness in diastole, IVSd (mm) </param>
        /// <summary>
        /// Percent IVS Change (Hyperplasia) (IVS%) IVS% = (IVSs-IVSd)/IVSd*100
        /// </summary>
        /// <returns></returns>
        public static float PercentIVS(float ivss, float ivsd)
        {
            float result = float.NaN;
            // Both thicknesses must be nonzero; otherwise the result stays NaN so the caller can
            // tell it was not computed.
            if (!ivss.AlmostEquals(0, 1E-06f) && !ivsd.AlmostEquals(0, 1E-06f))
            {
                // Example: IVSs 12 and IVSd 10 give 20; a thinner systolic wall gives a negative
                // value.
                result = (ivss - ivsd) / ivsd * 100;
            }

            return result;
        }

        //<param name="lvpws">Left ventricular posterior wall thickness in systole, LVPWs (mm) </param>
        //<param name="lvpwd">Left ventricular posterior wall thickness in diastole, LVPWd (mm) </param>
        /// <summary>
        /// Percent LVPW Change LVPW% = (LVPWs-LVPWd)/LVPWd*100
        /// </summary>
        /// <returns></returns>
        public static float PercentLVPW(float lvpws, float lvpwd)
        {
            float result = float.NaN;
            if (!lvpws.AlmostEquals(0, 1E-06f) && !lvpwd.AlmostEquals(0, 1E-06f))
            {
                result = (lvpws - lvpwd) / lvpwd * 100;
            }

            return result;
        }


        //LV Volume
        /// <summary>
        /// EDV_Cube
        /// </summary>
        /// <param name="lvidd"></param>
        /// <returns></returns>
        public static float EDV_Cube(float lvidd)
        {
            float result = float.NaN;
            // AlmostEquals is called here with its default tolerance, unlike the explicit 1E-06
            // used by the percent formulas.
            if (!lvidd.AlmostEquals(0))
            {
                // The cube assumes the ventricle is a sphere-like body whose volume scales with
                // diameter³; 5 gives 125 in the cubed input unit.
                result = (float)Math.Pow(lvidd, 3);
            }

            return result;
        }

        /// <summary>
        /// ESV_Cube Volume
        /// </summary>
        /// <param name="lvids"></param>
        /// <returns></returns>
        public static float ESV_Cube(float lvids)
        {
            float result = float.NaN;
            if (!lvids.AlmostEquals(0))
            {
                result = (float)Math.Pow(lvids, 3);
            }

            return result;
        }

        /// <summary>
        /// EDV_Teichholz
        /// </summary>
        /// <param name="lvidd"></param>
        /// <returns></returns>
        public static float EDV_Teichholz(float lvidd)
        {
            float result = float.NaN;
            if (!lvidd.AlmostEquals(0))
            {
                // EDV_Teichholz = 7 * LVIDd3 / (2.4 + LVIDd)
                result = (float)(7 * Math.Pow(lvidd, 3) / (2.4 + lvidd));
            }

            return result;
        }

        /// <summary>
        /// ESV_Teichholz
        /// </summary>
        /// <param name="lvids"></param>
        /// <returns></returns>
        public static float ESV_Teichholz(float lvids)
        {
            float result = float.NaN;
            if (!lvids.AlmostEquals(0))
            {
                // ESV_Teichholz = 7 * LVIDs3 / (2.4 + LVIDs)
                result = (float)(7 * Math.Pow(lvids, 3) / (2.4 + lvids));
            }

            return result;
        }

        /// <summary>
        /// SV
        /// </summary>
        /// <param name="edv"></param>
        /// <param name="esv"></param>
        /// <returns></returns>
        public static float SV(float edv, float esv)
        {
            // Not guarded; NaN from either volume passes straight through.
            return edv - esv;
        }

        /// <summary>
        /// EF = (EDV-ESV)/EDV * 100%
        /// </summary>
        /// <param name="edv"></param>
        /// <param name="esv"></param>
        /// <returns></returns>
        public static float EF(float edv, float esv)
        {
            // A zero EDV produces infinity or NaN, since there is no zero check here.
            return (edv - esv) / edv * 100;
        }

        /// <summary>
        /// CO
        /// </summary>
        /// <param name="sv">SV</param>
        /// <param name="hr">HR</param>
        /// <returns></returns>
        public static float CO(float sv, float hr)
        {
            // Division by 1000 converts SV × HR into the larger volume unit per minute; SV 70 and
            // HR 72 give 5.04.
            double result = sv * hr / 1000.0;
            return (float)result;
        }

        /// <summary>
        /// SI
        /// </summary>
        /// <param name="sv"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float SI(float sv, float bsa)
        {
            double result = sv / bsa;
            return (float)result;
        }

        /// <summary>
        /// CI
        /// </summary>
        /// <param name="sv"></param>
        /// <param name="bsa"></param>
        /// <param name="hr"></param>
        /// <returns></returns>
        public static float CI(float sv, float bsa, float hr)
        {
            // Equals CO divided by BSA; a zero BSA yields infinity.
            double result = sv * hr / 1000.0 / bsa;
            return (float)result;
        }

        /// <summary>
        /// LVIDd Index
        /// </summary>
        /// <param name="lvidd"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVIDdIndex(float lvidd, float bsa)
        {
            return lvidd / bsa;
        }


        //LV Mass
        /// <summary>
        /// LVd Mass (g)(Devereux): LVd Mass = [(IVSd+LVIDd+LVPWd)³ – LVIDd³] – 13.6
        /// </summary>
        /// <param name="ivsd"></param>
        /// <param name="lvidd"></param>
        /// <param name="lvpwd"></param>
        /// <returns></returns>
        public static float LVdMass(float ivsd, float lvidd, float lvpwd)
        {
            // The bracket is scaled by 1.04 before the 13.6 is subtracted, and the whole is
            // divided by 1000; e.g. IVSd 10, LVIDd 50, LVPWd 10 give (1.04 × (216000 - 125000) -
            // 13.6) / 1000 ≈ 94.6.
            double result = (1.04 * (Math.Pow(ivsd + lvidd + lvpwd, 3) - Math.Pow(lvidd, 3)) - 13.6) / 1000;
            return (float)result;
        }
        /// <summary>
        /// LVd MassIndex (Devereux): LVd MassIndex = LVd Mass/BSA
        /// </summary>
        /// <param name="lvdmass"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVdMassIndex(float lvdmass, float bsa)
        {
            return lvdmass / bsa;
        }
        /// <summary>
        /// LVd Mass (g)(ASE): LVd Mass = 0.8 × {1.04[(LVIDd + IVSd + LVPWd)³ – (LVIDd)³]} + 0.6
        /// </summary>
        /// <param name="ivsd"></param>
        /// <param name="lvidd"></param>
        /// <param name="lvpwd"></param>
        /// <returns></returns>
        public static float LVdMass_ASE(float ivsd, float lvidd, float lvpwd)
        {
            // Same cube difference as the Devereux form, scaled by 0.8 and offset by 0.6 before
            // the final /1000; the example above gives about 75.7.
            double result = (1.04 * (Math.Pow(ivsd + lvidd + lvpwd, 3) - Math.Pow(lvidd, 3)) * 0.8 + 0.6) / 1000;
            return (float)result;
        }
        /// <summary>
        /// LVd MassIndex (ASE): LVd MassIndex = LVd Mass/BSA
        /// </summary>
        /// <param name="lvdmass"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVdMassIndex_ASE(float lvdmass, float bsa)
        {
            return lvdmass / bsa;
        }

        /// <summary>
        /// LVIDs Index
        /// </summary>
        /// <param name="lvids"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVIDsIndex(float lvids, float bsa)
        {
            return lvids / bsa;
        }

        //LV Mass
        /// <summary>
        /// LVs Mass (g)(Devereux): LVs Mass = [(IVSs+LVIDs+LVPWs)³ – LVIDs³] – 13.6
        /// </summary>
        /// <param name="ivss"></param>
        /// <param name="lvids"></param>
        /// <param name="lvpws"></param>
        /// <returns></returns>
        public static float LVsMass(float ivss, float lvids, float lvpws)
        {
            // Systolic counterpart of LVdMass with the same constants and /1000 scaling.
            double result = (1.04 * (Math.Pow(ivss + lvids + lvpws, 3) - Math.Pow(lvids, 3)) - 13.6) / 1000;
            return (float)result;
        }
        /// <summary>
        /// LVs MassIndex (Devereux): LVs MassIndex = LVs Mass/BSA
        /// </summary>
        /// <param name="lvsmass"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVsMassIndex(float lvsmass, float bsa)
        {
            return lvsmass / bsa;
        }
        /// <summary>
        /// LVs Mass (g)(ASE): LVs Mass = 0.8 × {1.04[(LVIDs + IVSs + LVPWs)³ – (LVIDs)³]} + 0.6
        /// </summary>
        /// <param name="ivss"></param>
        /// <param name="lvids"></param>
        /// <param name="lvpws"></param>
        /// <returns></returns>
        public static float LVsMass_ASE(float ivss, float lvids, float lvpws)
        {
            double result = (1.04 * (Math.Pow(ivss + lvids + lvpws, 3) - Math.Pow(lvids, 3)) * 0.8 + 0.6) / 1000;
            return (float)result;
        }
        /// <summary>
        /// LVs MassIndex (ASE): LVs MassIndex = LVs Mass/BSA
        /// </summary>
        /// <param name="lvsmass"></param>
        /// <param name="bsa"></param>
        /// <returns></returns>
        public static float LVsMassIndex_ASE(float lvsmass, float bsa)
        {
            return lvsmass / bsa;
        }

        /// <summary>
        /// Relative Wall Thickness (RWT): RWT = 2×LVPWd/LVIDd
        /// </summary>
        /// <param name="lvpwd">LVPWd</param>
        /// <param name="lvidd">LVIDd</param>
        /// <returns></returns>
        public static float RWT(float lvpwd, float lvidd)
        {
            // A zero LVIDd yields infinity; the inputs are not checked.
            return 2 * lvpwd / lvidd;
        }

        //---------------------------------------------------------------------------------
        // left ventricle ejection fraction volume
        /// <summary>
        /// l = length
        /// a = Vertical distance between left ventricular outflow
        /// a1 = Area of each disk
        /// b1 = Distance from the midpoint of each disk to the top
        /// https://wenku.baidu.com/view/405e38fa6f1aff00bed51ed4?pcf=2&bfetype=new&from_mobile=1&_wkts_=1652778923455
        /// </summary>
        /// <param name="l"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public static float LvSimsonVolume(float l, float[] a, float[] b, int num = 20)
        {
            double result = double.NaN;
            // Both arrays must hold at least num entries; a shorter array throws
            // IndexOutOfRangeException, and num ≤ 0 gives a volume of 0.
            if (a != null && b != null)
            {
                double sum = 0.0;
                for (int i = 0; i < num; ++i)
                {
                    // Each disk contributes a[i] × b[i] × (l / num), so the slice height is the
                    // total length split evenly over num disks.
                    sum += a[i] * b[i] * l / num;
                }
                // π/4 × diameter product is the area of an elliptical disk with those two
                // diameters.
                result = Math.PI / 4.0 * sum;
            }
            return (float)result;
        }

        /// <summary>
        /// 单平面法计算左心室射血分数:
        /// CollC1 + CollC2 + CollC3 ＋ CollC4 = pi/(4*n)*(A1/L)*((A1/L＋A2/L＋…＋(An/L)2
        /// In this equation:
        /// A1 – An Represents the measured areas of the series of disks
        /// L indicates the length of the long axis of the left ventricle
        /// n represents the number of disks
        /// Volume = A * A / L * 0.85
        /// </summary>
        /// <param name="area"></param>
        /// <param name="l"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        public static float LvSinglePlaneVolume(float area, float l, out double d)
        {
            double result = double.NaN;
            // The out value is 4/π × A / L; e.g. area 30 and length 8 give about 4.77.
            d = (1.2732395447351628) * (area / l);// this is 4/pi * A / L
            // Area-length estimate 0.85 × A² / L; the same inputs give 0.85 × 900 / 8 ≈ 95.6.
            result = 0.85 * area * area / l;
            return (float)result;
        }

        /// <summary>
        /// 多区域法计算计算左心室射血分数:
        /// Volume = A1 * A2 / L * 0.85
        /// </summary>
        /// <param name="a1"></param>
        /// <param name="a2"></param>
        /// <param name="l"></param>
        /// <returns></returns>
        public static float LvMultiAreaDistacneVolume(float a1, float a2, float l)
        {
            // With a1 equal to a2 this reduces to the single-plane area-length result.
            double result = 0.85 * a1 * a2 / l;
            return (float)result;
        }

        //---------------------------------------------------------------------------------
        // LV Mean Velocity of Circumferential Fiber Shortening

        /// <summary>
        /// LV Mean Velocity of Circumferential Fiber Shortening MVcf= (LVIDd-LVIDs)/(LVIDd×PEap)
        /// </summary>
        /// <param name="lvidd">Left ventricular internal diameter in diastole, LVIDd (mm) </param>
        /// <param name="lvids">Left ventricular internal diameter in systole, LVIDs (mm) </param>
        /// <param name="lvet">Systolic Ejection Time, SEt (ms)</param>
        /// <returns></returns>
        public static float MVcfMeanVcf(float lvidd, float lvids, float lvet)
        {
            // The ejection time is taken as an absolute value so a negative duration from a
            // reversed caliper still gives a positive rate; zero time yields infinity.
            float result = (lvidd - lvids) / lvidd / Math.Abs(lvet);
            return result;
        }

        /// <summary>
        /// MVA = 22 / PHT / 100
        /// </summary>
        /// <param name="mvPht"></param>
        /// <returns></returns>
        public static float MvaByPht(float mvPht)
        {
            // Example: PHT 220 gives 22 / 220 / 100 = 0.001, so the result depends on the unit the
            // caller passes PHT in.
            double result = 22.0 / mvPht / 100.0;
            return (float)result;
        }

        #region DecT (DecT = 0.29 × PHT)
        /// <summary>
        /// DecT = PHT (ms)/0.29
        /// </summary>
        /// <param name="pht"></param>
        /// <returns></returns>
        public static float DecTByPht(float pht)
        {
            // Divides by 0.29, the inverse of PhtByDecT, so the two round-trip; PHT 58 gives 200.
            double result = pht / 0.29;
            return (float)result;
        }

        /// <summary>
        ///  PHT (ms) = 0.29 × DecT(ms)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static float PhtByDecT(float dt)
        {
            double result = 0.29 * dt;
            return (float)result;
        }
        #endregion DecT (DecT = 0.29 × PHT)

        /// <summary>
        /// Tei指数:（ICT + IRT）/ET ＝（a-b）/ b
        /// </summary>
        /// <param name="co"></param>
        /// <param name="et"></param>
        /// <returns></returns>
        public static float TeiIndex(float co, float et)
        {
            float result = float.NaN;
            if (!et.AlmostEquals(0, 1E-06F))
            {
                // Absolute values make the index independent of Doppler trace sign; e.g. co 400
                // and et 300 give 0.333.
                result = Math.Abs((Math.Abs(co) - Math.Abs(et)) / et);
            }

            return result;
        }

        /// <summary>
        /// S=π(d/2)2((PA2)/(PA2+PA1))=π(d2/4)((PA2)/(PA2+PA1))
        /// </summary>
        /// <param name="otvti"></param>
        /// <param name="otDiam"></param>
        /// <param name="vti"></param>
        /// <returns></returns>
		public static float FlowAreaByVTI(float otDiam, float otvti, float vti)
        {
            // 0.78539… is π/4, so this is outflow area times the ratio of the two VTIs; a zero vti
            // yields infinity.
            double result = 0.7853981633974483 * Math.Pow(otDiam, 2) * otvti / vti;
            return (float)result;
        }

        /// <summary>
        /// MR 血流速度 (mL /s)
        /// </summary>
        /// <param name="mrRadius"></param>
        /// <param name="mrAlsVel"></param>
        /// <returns></returns>
        public static float MRFlowRate(float mrRadius, float mrAlsVel)
        {
            // 2πr² is the area of a hemispherical shell, multiplied by the aliasing velocity to
            // get flow.
            double result = 2 * Math.PI * Math.Pow(mrRadius, 2) * mrAlsVel;
            return (float)result;
        }

        /// <summary>
        /// MR 回流分数 (%)
        /// </summary>
        /// <param name="mrFlow"></param>
        /// <param name="mvSv"></param>
        /// <returns></returns>
        public static float MRFraction(float mrFlow, float mvSv)
        {
            float result = float.NaN;
            if (!mvSv.AlmostEquals(0, 1E-06F))
            {
                // A zero stroke volume gives NaN instead of an infinite fraction.
                result = mrFlow / mvSv * 100;
            }

            return result;
        }
        /// <summary>
        /// 有效反流孔面积(cm^2) ERO = Sproximal/MR Vmax（ Sproximal = 2×π×R^2×Vc）
        ///https://wenku.baidu.com/view/70d9c6451a37f111f1855b0c?pcf=2&bfetype=new&from_mobile=1&_wkts_=1652776849927
        /// </summary>
        /// <param name="mrRadius"></param>
        /// <param name="mrAlsVel"></param>
        /// <param name="mrVmax"></param>
        /// <returns></returns>
        public static float MREROA(float mrRadius, float mrAlsVel, float mrVmax)
        {
            double result = double.NaN;
            if (!mrVmax.AlmostEquals(0, 1E-06F))
            {
                // The peak velocity is used as an absolute value so a negative Doppler sign does
                // not flip the area; e.g. r 0.8, Va 40, Vmax 500 give about 0.32.
                result = (2.0 * Math.PI * Math.Pow(mrRadius, 2) * mrAlsVel) / Math.Abs(mrVmax);
            }

            return (float)result;
        }

        /// <summary>
        /// 反流量(mL) 反流量RV = ERO × Vs
        /// </summary>
        /// <param name="mrEROA"></param>
        /// <param name="mrVti"></param>
        /// <returns></returns>
        public static float MRRV(float mrEROA, float mrVti)
        {
            return mrEROA * mrVti;
        }
    }
}
