namespace Alsaren.vCloud.Common.Vid2.Visuals
{
    /// <summary>
    /// 主显示区显示模式.
    /// Tissue和Other画面布局关系.
    /// </summary>
    public enum AlsarenDisplayMode
    {
        /// <summary>
        /// 默认 - VID 2.2 DisplayMode UpDown13B
        /// </summary>
        Normal,

        /// <summary>
        /// VID 2.2 DisplayMode UpDown13B.
        /// </summary>
        UpDown13B,

        /// <summary>
        /// TIS 2.2 Updown44.
        /// </summary>
        UpDownHalfHalf,

        /// <summary>
        /// VID 2.2 DisplayMode UpDown23B.
        /// </summary>
        UpDown23B,

        /// <summary>
        /// VID 2.2 DisplayMode SideBySize44.
        /// </summary>
        SideBySideHalfHalf,

        /// <summary>
        /// VID 2.2 DisplayMode SideBySidea/3B.
        /// </summary>
        SideBySide14BOther,

        /// <summary>
        /// TIS 2.2 FullScreenOther.
        /// </summary>
        FullOther,

        /// <summary>
        /// TIS 2.2 没有对应值.
        /// </summary>
        FullTissue
    }
}
