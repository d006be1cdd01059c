/*
 * One heart cycle between two R peaks, with its heart rate, a validity flag, a PWV trigger point
 * and the screen position of its R-peak label. Id, both R peaks and the heart rate are fixed at
 * construction. Clone makes a copy with new points and X values. SetStartRPeakPoint turns
 * FixedStartRPeakX into a screen position and RegionX through a caller-supplied transform, and
 * ParseIndex reads a number from Id after its first character.
 */
using Alsaren.DataTypes;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// 心动周期实体类
    /// </summary>
    public class HeartCycle
    {
        //心动周期最大合理值
        public static readonly int MaxValidHeartRate = 200;
       /// <summary>
        /// ID
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// RPeak
        /// </summary>
        public DPoint StartRPeak { get; }

        /// <summary>
        /// RPeak(下一个RPeak)
        /// </summary>
        public DPoint EndRPeak { get; }

        /// <summary>
        /// 心率
        /// </summary>
        public float HeartRate { get; }

        /// <summary>
        /// 是否是有效的值
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// PWV测量触发点位置
        /// </summary>
        public DPoint DopTraceTrigPoint { get; set; }

        /// <summary>
        /// 界面绘制的RPeak标签X坐标
        /// </summary>
        public double FixedStartRPeakX { get; set; }

        /// <summary>
        /// Region区域horizontal属性
        /// </summary>
        public double RegionX { get; set; }

        /// <summary>
        /// 界面绘制的RPeak标签坐标
        /// </summary>
        public DPoint FixedStartRPeakPos { get; set; }

        /// <summary>
        /// StartRPeak点是否显示
        /// </summary>
        public bool IsStartRPeakVisible { get; set; }

        /// <summary>
        /// DopTraceTrigPoint点是否显示
        /// </summary>
        public bool IsDopTraceTrigPointVisible { get; set; }

        /// <summary>
        /// Maps an X value to a position and a number; SetStartRPeakPoint stores Item1 in
        /// FixedStartRPeakPos and Item2 in RegionX.
        /// </summary>
        public delegate System.Tuple<DPoint, double> TransformDelegate(double value);

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="id">心动周期对象ID</param>
        /// <param name="startRPeak">RPeak</param>
        /// <param name="endRPeak">RPeak(下一个RPeak)</param>
        /// <param name="heartRate">心率</param>
        public HeartCycle(string id, DPoint startRPeak, DPoint endRPeak, float heartRate)
        {
            // An empty Id is rejected too, with ArgumentNullException. This guarantees that the
            // Remove call in ParseIndex always has a character to drop.
            if (string.IsNullOrEmpty(id))
            {
                throw new System.ArgumentNullException("HeartCycle:id");
            }

            Id = id;
            StartRPeak = startRPeak;
            EndRPeak = endRPeak;
            HeartRate = heartRate;
            // Both points start at DPoint.Zero. FixedStartRPeakX starts at 0 rather than NaN, so
            // SetStartRPeakPoint does act on a fresh instance.
            DopTraceTrigPoint = DPoint.Zero;
            FixedStartRPeakPos = DPoint.Zero;
        }

        /// <summary>
        /// 复制实例
        /// </summary>
        /// <param name="startRPeak">RPeak</param>
        /// <param name="endRPeak">RPeak(下一个RPeak)</param>
        /// <param name="dopTraceTrigTime">PWV测量触发点位置</param>
        /// <param name="fixedStartRPeakX">界面绘制的RPeak标签的X坐标</param>
        /// <param name="regionX">Region区域的horizontal属性</param>
        /// <returns>实例</returns>
        public HeartCycle Clone(DPoint startRPeak, DPoint endRPeak, DPoint dopTraceTrigTime, double fixedStartRPeakX, double regionX)
        {
            // Id, HeartRate, IsValid and both visibility flags come from this instance; the points
            // and X values come from the arguments. FixedStartRPeakPos is not copied and stays
            // DPoint.Zero until SetStartRPeakPoint runs on the copy.
            HeartCycle heartCycle = new HeartCycle(Id, startRPeak, endRPeak, HeartRate);
            heartCycle.IsValid = IsValid;
            heartCycle.DopTraceTrigPoint = dopTraceTrigTime;
            heartCycle.IsStartRPeakVisible = IsStartRPeakVisible;
            heartCycle.IsDopTraceTrigPointVisible = IsDopTraceTrigPointVisible;
            heartCycle.FixedStartRPeakX = fixedStartRPeakX;
            heartCycle.RegionX = regionX;
            return heartCycle;
        }

        /// <summary>
        /// 获取心动周期的定所位置
        /// </summary>
        /// <returns>定所位置</returns>
        public int ParseIndex()
        {
            int index;
            // Drops the first character and parses the rest: "C12" gives 12, while "C" or "Cx"
            // fails to parse and yields -1.
            if (int.TryParse(Id.Remove(0, 1), out index))
            {
                return index;
            }

            return -1;
        }

        /// <summary>
        /// 设置 RPeak 标签坐标值
        /// </summary>
        /// <param name="method">转换委托</param>
        public void SetStartRPeakPoint(HeartCycle.TransformDelegate method)
        {
            // Does nothing for a null transform or a NaN FixedStartRPeakX, leaving both target
            // fields unchanged.
            if (method != null && !double.IsNaN(FixedStartRPeakX))
            {
                // The transform is invoked once for each of the two fields, both times with
                // FixedStartRPeakX.
                FixedStartRPeakPos = method(FixedStartRPeakX).Item1;
                RegionX = method(FixedStartRPeakX).Item2;
            }
        }
    }
}
