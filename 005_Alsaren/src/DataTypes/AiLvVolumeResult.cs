using Alsaren.Infrastructure;

namespace Alsaren.DataTypes
{
    /// <summary>
    /// Ai LV Volume 计算结果
    /// </summary>
    public struct AiLvVolumeResult
    {
        /// <summary>
        /// 目标类型
        /// </summary>
        public AiEnumFrameType FrameType { get; set; }

        /// <summary>
        /// Ai LV Volume测量辅助标记信息
        /// </summary>
        public AiLvVolumeMeasureMarks LvVolumeMarks { get; set; }

        /// <summary>
        /// 体积
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// As a struct, copies carry their own FrameType and Volume, but the EndPoints and
        /// ControlPoints arrays inside the marks are still shared.
        /// </summary>
        public AiLvVolumeResult(AiEnumFrameType frameType, double volume, AiLvVolumeMeasureMarks measureMarks)
        {
            FrameType = frameType;
            LvVolumeMarks = measureMarks;
            Volume = volume;
        }
    }
}
