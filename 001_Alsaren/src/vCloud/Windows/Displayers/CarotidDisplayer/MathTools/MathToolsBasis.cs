/*
 * Small numeric helpers for rounding, tolerance comparison, radian conversion, power-of-two sizing
 * and standard deviation.
 */
using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;

namespace vCloud.Windows.Displayers.CarotidDisplayer.MathTools
{
    public class MathToolsBasis
    {
        public static float Precision = 0.0001f;

        public static float NegPrecision = -0.0001f;

        public static int GetMinPowOfTwo(int inputValue)
        {
            // Starts at 2^4, so any input up to 16 gives 16; 100 gives 128, and 128 gives 128.
            for (var i = 4; i < Int32.MaxValue; i++)
            {
                var num = (int) Math.Pow(2, i);
                if (num >= inputValue)
                    return num;
            }

            return 64;
        }

        public static bool TwoDoubleEqual(double d1,double d2)
        {
            // Values count as equal when their difference is under Precision in absolute value.
            return Math.Abs(d1 - d2) < Precision;
        }

        public static int DoubleToInt(double d)
        {
            // Math.Round rounds halves to even here, so 2.5 gives 2 and 3.5 gives 4.
            return (int) Math.Round(d);
        }

        public static int GetUpperInt(double value)
        {
            return (int) Math.Ceiling(value);
        }

        public static int GetLowerInt(double value)
        {
            return (int)Math.Floor(value);
        }


        #region 计算弧度对应的角度值
        public static double ChangeRadianToAngle(double radian)
        {
            // Example: pi gives 180 and pi/2 gives 90.
            return ((radian / 2 / Math.PI) * 360);
        }
        #endregion


        #region 求数组标准差方法
        /// <summary>
        /// 求数组标准差方法
        /// </summary>
        /// <returns>返回标准差</returns>
        #endregion
        public static float GetStandardDeviation(int[] data)
        {
            // An empty array returns 0 instead of dividing by zero.
            if (data.Length ==0)
            {
                return 0;
            }
            else
            {
                var avg = data.Average();

                // This is the population deviation, dividing by the count: {1, 3} has mean 2 and
                // gives sqrt((1+1)/2) = 1.
                return (float) Math.Sqrt(data.Sum(d => Math.Pow(d - avg, 2))/data.Length);
            }
        }
    }
}
