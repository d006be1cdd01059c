namespace Alsaren.DataTypes;

/// <summary>
/// The names are the two detection modes; TimesPerSecond runs 20 times each second.
/// </summary>
public enum AiEnumDetectMode
{
    /// <summary>
    /// 默认检测模式
    /// 每秒检测20次
    /// </summary>
    TimesPerSecond,

    /// <summary>
    /// 根据周期性间隔的检测
    /// </summary>
    PeriodicIntervals,
}
