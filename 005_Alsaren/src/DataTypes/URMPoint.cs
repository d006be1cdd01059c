using System;

namespace Alsaren.DataTypes;

/// <summary>
/// URM阀值曲线点;
/// </summary>
[Serializable]
public struct URMPoint
{
    /// <summary>
    /// 点X
    /// </summary>
    public float X;

    /// <summary>
    /// 点Y
    /// </summary>
    public float Y;

    /// <summary>
    /// 速度V
    /// </summary>
    public float vel;
}
