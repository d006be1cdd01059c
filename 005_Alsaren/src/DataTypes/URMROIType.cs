namespace Alsaren.DataTypes;

/// <summary>
/// URM采集相关结构体;
/// </summary>
public enum URMROIType
{
    /// <summary>
    /// 矩形
    /// </summary>
    URMRect = 1,

    /// <summary>
    /// 沿线
    /// </summary>
    URMTrace = 2,

    /// <summary>
    /// 椭圆
    /// </summary>
    URMEllipse = 3,

    /// <summary>
    /// 椭圆壳
    /// </summary>
    URMShell = 4,
}
