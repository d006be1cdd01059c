namespace Alsaren.Models.SpecificImpl.PhysicalCoordinates
{
    /// <summary>
    /// 不同的坐标类型上下文
    /// </summary>
    public enum CoordinateContextType
    {
        /// <summary>
        /// 线性的组织
        /// </summary>
        LinearTissue,
        /// <summary>
        /// 凸状组织
        /// </summary>
        ConvexTissue,
        /// <summary>
        /// 体内组织和图.
        /// </summary>
        TissueTimeMotion,
        /// <summary>
        /// 多普勒.
        /// </summary>
        Doppler,
        /// <summary>
        /// 线性TV组织.
        /// </summary>
        LinearTvTissue,

        /// <summary>
        /// PwvTimeMotion.
        /// </summary>
        PwvTimeMotion,

        /// <summary>
        /// StrainRateTimeMotion.
        /// </summary>
        StrainRateTimeMotion
    }
}
