/*
 * Strain calculation parameters laid out for native interop. Every bool is marshalled as one byte
 * through I1. The stage and view type enums travel as their int values.
 */
using System.Runtime.InteropServices;

namespace Alsaren.DataTypes;

public struct CalcParams
{
    public int allFrameNumber; //采集序列中达到标准的帧数量阈值，采集小于该值的帧会扫到空间中卡顿，采空后清除。
    public int frameNumber; //采集序列中达到标准的帧数量阈值，采集小于该值的帧会扫到空间中卡顿，采空后清除。
    public int segNumber; //该切面超声探头所覆盖的ROI的返回段数量。
    public int pointsNumberPerLayer; //描述了心肌内膜和心肌外膜的节点数量。（比如心肌内膜用20个点描述，那么心肌外膜也有对应最中心20个点描述之间连线的平均决定了stActiveSegPoint到心肌内膜和心肌外膜的垂直线）
    public float frameTime; //相邻两帧时间间隔
    public float cmPerPixel; //垂直深度上一个像素对应的厘米值
    /// <summary>
    /// I1 makes each bool one byte instead of the default four-byte Win32 BOOL, which keeps later
    /// field offsets aligned with a one-byte native bool.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)] public bool advancedStrain; //是否进行自动点计算，目前永远为false
    [MarshalAs(UnmanagedType.I1)] public bool longAxis; //1：长轴切面 0:短轴切面
    [MarshalAs(UnmanagedType.I1)] public bool supportDisplacement; //是否支持3F和3FR指标的计算，目前永远为false
    [MarshalAs(UnmanagedType.I1)] public bool supportVvi; //是否支持vvi指标，恒为false
    [MarshalAs(UnmanagedType.I1)] public bool executeMouseStrain; //目前永远为false
    [MarshalAs(UnmanagedType.I1)] public bool isMouseStrain; //目前永远为false
    [MarshalAs(UnmanagedType.I1)] public bool isVetProduct; //永远为false
    public int vviDisplayPointsPerSeg; //该切面后续返回轮廓数据每个ROI对应的点数量（一般是10个）
    public SrProcessStage stage; //处理的阶段，一共三种，检测ED之前，ED与ES之间，以及ES检测后，检测ED之后的。
    /// <summary>
    /// SrViewType codes run from 0 (AP2) to 8 (RV).
    /// </summary>
    public SrViewType viewType; //检测切面的类型。
}
