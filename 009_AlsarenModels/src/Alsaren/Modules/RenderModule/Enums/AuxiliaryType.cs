namespace Alsaren.Modules.RenderModule.Enums
{
    /// <summary>
    /// 辅助线类型
    /// </summary>
    public enum AuxiliaryType
    {
        /// <summary>
        /// 小的十字交叉
        /// </summary>
        SmallCross,

        /// <summary>
        /// 大的十字交叉
        /// </summary>
        BigCross,

        /// <summary>
        /// 极小的十字交叉
        /// </summary>
        MicroCross,

        // Written for the build: the render module's (016) names: no line and the time-motion vertical line as new
        // members, and the measure cursor (small cross), its half-size cross-section cursor, the crosshair across the area.
        None, TimeMotionVerticalLine,
        MeasureAuxiliary = SmallCross, CrossSection = MicroCross, MeasureAuxiliaryCross = BigCross
    }
}
