/*
 * Mutable holder for one breathing cycle: four timestamps filled in during calculation and the two
 * float results, Ci and Di, with no ordering checks.
 */
namespace Alsaren.DataTypes
{
    /// <summary>
    /// 呼吸周期数据信息（Ai）
    /// </summary>
    public class AiIVCCycleInfos
    {
        //计算过程中的变量
        public double StartTimeStamp { get; set; }
        public double EndTimeStamp { get; set; }
        public double ExpiratoryTimeStamp { get; set; }
        public double InspiratoryTimeStamp { get; set; }

        //计算结果
        public float Ci { get; set; }
        public float Di { get; set; }
    }
}
