/*
 * Describes a float parameter sampled at evenly spaced steps from Min to Max, where Max may be
 * below Min for a descending range. The constructor precomputes Values, which IRangeMeta exposes
 * along with the bounds. The static GetNearestIndex and GetFloorIndex search such an array in
 * either order, and ArrayMeta reuses GetNearestIndex.
 */
using System;
using System.Globalization;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// 定步长线段:[minValue,MaxValue, StepNumber] LinearSwitch
    /// </summary>
    public class LinearMeta : ParameterMeta, IRangeMeta
    {
        #region Private

        float IRangeMeta.Max
        {
            get { return Max; }
        }

        float IRangeMeta.Min
        {
            get { return Min; }
        }

        float[] IRangeMeta.Values
        {
            get { return Values; }
        }

        #endregion Private

        public float Max { get; private set; }
        public float Min { get; private set; }
        public int Steps { get; private set; }

        /// <summary>
        /// 数值列表表 [10,25,40]
        /// </summary>
        public float[] Values { get; private set; }

        public LinearMeta(string name, float min, float max, int steps)
        {
            //max可以的小于min，支持Linear降序
            if (min == float.MinValue || max == float.MinValue || steps <= 0)
            {
                throw new ArgumentException(string.Format("Invalid argument(Name:{0},min:{1},max:{2},steps:{3}", name, min, max, steps));
            }
            Min = min;
            Max = max;
            Steps = steps;
            Name = name;
            Values = new float[steps];
            for (int i = 0; i < steps; i++)
            {
                // A single step holds only min; otherwise the interval is split into steps-1 gaps,
                // so [-16,16,5] gives -16, -8, 0, 8, 16.
                var value = steps == 1 ? min : min + i * (max - min) / (steps - 1);
                Values[i] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("{3} [{0}..{1}] Steps:{2}", Min, Max, Steps, Name);
        }

        public override object GetDefault(string defaultValue)
        {
            var value = 0.0f;
            // Same parsing as ArrayMeta: invariant culture, thousands separators allowed, null
            // when the text is not a number.
            if (float.TryParse(defaultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return null;
        }

        public override ParameterBase CreateParameter()
        {
            var param = new FloatParameter(this);
            return param;
        }

        public override int GetSteps()
        {
            return Steps;
        }

        /// <summary>
        /// 返回数组元素和value最近的元素索引,如果RangeMeta的起止点同大小顺序相反，表示就近取索引
        /// </summary>
        public int NearIndexOf(float value)
        {
            return GetNearestIndex(Values, value);
        }

        #region 根据atValues数组获得等距步进的最近的索引值
        //传入的atValues必须是等步长的atValues 
        //例如：{0,1,2} return 2 (1.5--2, 1.49--1);
        //        {10,20,30)  return 2(17-2, 15-1); 
        public static int GetNearestIndex(float[] values, float value)
        {
            if (values.Length == 0)  return -1;

            // Order is decided from the first and last elements only; equal ends count as
            // ascending.
            bool descendSort = values[values.Length - 1] < values[0]; //降序

            int resultIndex = 0;
            if (!descendSort)
            {
                //升序
                float minDistance = Math.Abs(value - values[0]);            //升序排列最前面的元素
                for (int i = 1; i < values.Length; i++)
                {
                    float distance = Math.Abs(value - values[i]);

                    //后取优先 if (distance <= minDistance)
                    //用前取优先，以便于覆盖算法，理论上用前取优先更合理.if (distance < minDistance)        //最小值巡回
                    if (distance < minDistance)        //最小值巡回
                    {
                        resultIndex = i;
                        minDistance = distance;
                    }
                }
            }
            else
            {
                //low：Descending
                resultIndex = values.Length - 1;
                float minDistance = Math.Abs(value - values[resultIndex]);            //Descending最后面的元素
                for (int i = values.Length - 2; i >= 0; i--)
                {
                    float distance = Math.Abs(value - values[i]);

                    //后取优先 if (distance <= minDistance)
                    //用前取优先，以便于覆盖算法，理论上用前取优先更合理.if (distance < minDistance)        //最小值巡回
                    if (distance < minDistance)        //最小值巡回
                    {
                        resultIndex = i;
                        minDistance = distance;
                    }
                }
            }
            return resultIndex;
        }//GetNearestIndex.


        /// <summary>
        /// 传入的atValues必须是等步长的atValues;
        /// 根据atValues数组获得等距步进的下限索引值;
        /// 例如：{0,1,2} return 2 (2.5--2,  0.1--0)
        /// 举例：{40,30,20} return 2 (20.1--2, 39.1--1)
        /// </summary>
        public static int GetFloorIndex(float[] values, float value)
        {
            if (values.Length == 0) return -1;

            bool descendSort = values[values.Length - 1] < values[0]; //降序

            int resultIndex = 0;
            if (!descendSort)
            {
                //low
                for (int i = 1; i < values.Length; i++)
                {
                    var distance = value - values[i];
                    if (distance < 0)
                    {
                        //堵小不堵大
                        break;
                    }
                    resultIndex = i; //对于最大值来说，永远返回的是最后一个
                }
            }
            else
            {
                //low
                resultIndex = values.Length - 1;
                for (int i = values.Length - 2; i >= 0; i--)
                {

                    var distance = value - values[i];
                    if (distance < 0)
                    {
                        //堵小不堵大
                        break;
                    }
                    resultIndex = i;
                }
            }
            return resultIndex;

        }//GetFloorIndex

        #endregion

    }
}
