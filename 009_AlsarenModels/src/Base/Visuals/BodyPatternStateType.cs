using System;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// None is 1, not 0, so it is a bit of its own; translation plus rotation of the mark is 12.
    /// </summary>
    [Flags]
    public enum BodyPatternStateType
    {
        /// <summary>
        /// 未调整
        /// </summary>
        None = 1,
        /// <summary>
        /// 图平移
        /// </summary>
        BodyPatternTranslation = 2,
        /// <summary>
        /// 指针平移
        /// </summary>
        MarkTranslation = 4,
        /// <summary>
        /// 指针旋转
        /// </summary>
        MarkRotation = 8
    }

}
