/*
 * Holds the gain and the minimum and maximum bounds of transformed data. Update copies all three
 * values from another instance into this one.
 */
namespace Alsaren
{
    public class LogParamInfo
    {
        /// <summary>
        /// 数据变换后的增益
        /// </summary>
        public double Mu { get; set; }

        /// <summary>
        /// 数据变换后的最小
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// 数据变换后的最大值
        /// </summary>
        public double MaxValue { get; set; }

        public void Update(LogParamInfo source)
        {
            Mu = source.Mu;
            MinValue = source.MinValue;
            MaxValue = source.MaxValue;
        }
    }
}
