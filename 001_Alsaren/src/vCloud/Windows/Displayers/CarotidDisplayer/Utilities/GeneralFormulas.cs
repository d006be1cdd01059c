/*
 * Computes summary statistics of a list of thickness measurements: extremes, mean and a population
 * standard deviation.
 */
using System;
using System.Collections.Generic;

namespace vCloud.Windows.Displayers.CarotidDisplayer.Utilities
{
    public class GeneralFormulas
    {
        /// <summary>
        /// 计算厚度的统计量
        /// </summary>
        /// <param name="thicknessList">厚度测量值</param>
        /// <returns>是否计算成功</returns>
        public static bool StatisticsThickness(List<float> thicknessList,out float max ,out float min, out float average, out float variance)
        {
            max = 0.0f;
            min = 0.0f;
            average = 0.0f;
            variance = 0.0f;

            // Null input or fewer than two values return false, with every output left at 0.
            if (thicknessList != null && thicknessList.Count > 1)
            {
                // max is seeded from the first value and min from the second before every element
                // is scanned. Each element either raises max or, failing that, is tested against
                // min.
                max = thicknessList[0];

                min = thicknessList[1];
                float sum = 0.0f;
                // The variance output receives the population standard deviation, not its square.
                // For example, 1, 2 and 3 give average 2 and sqrt(2/3), about 0.816.
                variance = StandardDeviation(thicknessList);
                foreach (float thickness in thicknessList)
                {
                    if (thickness > max)
                    {
                        max = thickness;
                    }
                    else if (thickness < min)
                    {
                        min = thickness;
                    }
                    sum += thickness;
                }
                average = sum / thicknessList.Count;
               
                
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 计算标准偏差
        /// </summary>
        /// <param name="thickness"></param>
        private static float StandardDeviation(IList<float> thickness)
        {
            // Sums in double, then accumulates squared deviations from the float mean in float and
            // divides by the count, not the count minus one. Null or empty input returns 0.
            double tempValue = 0;
            float standardDeviation=0.0f;//标准偏差
            float average = 0.0f;

            if (thickness != null && thickness.Count>0)
            {
                for (int i = 0; i < thickness.Count; i++)
                {
                    tempValue = tempValue + thickness[i];
                }
                average = (float)(tempValue / thickness.Count);
                
                foreach(float thicknessvalue in thickness)
                {
                    standardDeviation += (float)Math.Pow(thicknessvalue - average, 2);
                }
                standardDeviation = (float)Math.Sqrt(standardDeviation / thickness.Count);
            }
            
            return standardDeviation;
        }
    }
}
