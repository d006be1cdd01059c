namespace Alsaren.DataTypes;

/// <summary>
/// Frame label in the cardiac cycle; every other frame is Others.
/// </summary>
public enum AiEnumFrameType
{
    /// <summary>
    /// 舒张末期
    /// </summary>
    EndDiastole,

    /// <summary>
    /// 收缩末期
    /// </summary>
    EndSystole,

    /// <summary>
    /// 其他
    /// </summary>
    Others,
}
