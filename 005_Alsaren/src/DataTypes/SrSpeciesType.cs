namespace Alsaren.DataTypes;

/// <summary>
/// 检测的物种
/// </summary>
public enum SrSpeciesType
{
    /// <summary>
    /// 不指定
    /// </summary>
    Unspecified = 0,

    /// <summary>
    /// 人
    /// </summary>
    Human,

    /// <summary>
    /// 小鼠
    /// </summary>
    Mouse,

    /// <summary>
    /// 大鼠
    /// </summary>
    Rat,
}
