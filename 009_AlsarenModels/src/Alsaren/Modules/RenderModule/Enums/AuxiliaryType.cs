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
        MicroCross
    }
}
