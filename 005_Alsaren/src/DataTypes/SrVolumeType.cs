namespace Alsaren.DataTypes;

/// <summary>
/// 容积类型
/// </summary>
public enum SrVolumeType
{
    /// <summary>
    /// 舒张末期容积
    /// </summary>
    EDV,

    /// <summary>
    /// 收缩末期容积
    /// </summary>
    ESV,
}
