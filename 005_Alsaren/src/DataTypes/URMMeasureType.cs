namespace Alsaren.DataTypes;

/// <summary>
/// 弹性测量的类型
/// </summary>
public enum URMMeasureType
{
    /// <summary>
    /// 曲率
    /// </summary>
    URMCurvature,

    /// <summary>
    /// 密度。
    /// </summary>
    URMDen,

    /// <summary>
    /// 分形维度。
    /// </summary>
    URMFracetalDim,

    /// <summary>
    /// 位置速度。
    /// </summary>
    URMLocationVel,

    /// <summary>
    /// 速度。
    /// </summary>
    URMVel,

    /// <summary>
    /// 密度测量项，弹性成像
    /// </summary>
    URMDenMeasure,

    /// <summary>
    /// 速度测量项，弹性成像测量
    /// </summary>
    URMVelMeasure,

    /// <summary>
    /// 血管内膜测量项，低成像测量
    /// </summary>
    URMVesselMeasure,

    /// <summary>
    /// 再贯注测量项，超声造影
    /// </summary>
    URMPerfusion,

    /// <summary>
    /// 直方图测量项，超声造影
    /// </summary>
    URMHist,

    /// <summary>
    /// 沿线曲率测量项，弹性成像测量
    /// </summary>
    URMTraceCurvature,

    /// <summary>
    /// These two values are not documented.
    /// </summary>
    URMDenVelMeasure,
    URMMeanCurvature,
}
