namespace Alsaren.DataTypes
{
    /// <summary>
    /// LV Volume测量辅助标记
    /// </summary>
    public struct AiLvVolumeMeasureMarks
    {
        /// <summary>
        /// 取样线及顶点上界测量标记坐标
        /// </summary>
        public DPoint ApexPoint { get; set; }

        /// <summary>
        /// 端点测量标记坐标
        /// </summary>
        public DPoint[] EndPoints { get; set; }

        /// <summary>
        /// 控制点
        /// </summary>
        public DPoint[] ControlPoints { get; set; }
    }
}
