namespace Alsaren.Acq;

/// <summary>
/// 服务出错信息id
/// </summary>
public enum ServiceErrorMsgId
{
    /// <summary>
    /// 无消息
    /// </summary>
    None = 0,

    // 外围硬件错误, 接收小于4000
    /// <summary>
    /// 旧版硬件超时
    /// </summary>
    Error_OldHwTimeout = 10,

    // 采集路由的错误消息, 小于10000
    /// <summary>
    /// 采集计算错误
    /// </summary>
    Error_AcqCalc = 11,

    /// <summary>
    /// 等待第一帧超时
    /// </summary>
    Error_FirstImageTimeout = 12,

    /// <summary>
    /// 采集后续处理失败
    /// </summary>
    Error_PostProcessing = 13,

    /// <summary>
    /// 硬件不存在
    /// </summary>
    Error_HwNotExists = 14,

    /// <summary>
    /// 硬件初始化错误
    /// </summary>
    Error_HwInitError = 15,

    /// <summary>
    /// 执行采集时,读取硬件数据接收器错误
    /// </summary>
    Error_HwDataReciverError = 16,

    /// <summary>
    /// 射频故障
    /// </summary>
    Error_RfBroken = 17,

    /// <summary>
    /// 射频带宽测试失败
    /// </summary>
    Error_RfSpeedTestError = 18,

    /// <summary>
    /// Pcie带宽测试失败
    /// </summary>
    Error_PCIETestError = 19,

    /// <summary>
    /// Pcie链路状态错误
    /// </summary>
    Error_PCIELinkStatusError = 20,

    /// <summary>
    /// Dma文件测试失败
    /// </summary>
    Error_DDRTestError = 21,

    /// <summary>
    /// 写DMA文件失败(文件读写空间不足)
    /// </summary>
    Error_WriteDMAError = 22,

    /// <summary>
    /// GPU反复错误较多, Busy
    /// </summary>
    Error_GpuBusy = 30,

    /// <summary>
    /// GPU过热
    /// </summary>
    Error_GpuOverheat = 31,

    /// <summary>
    /// GPU低频
    /// </summary>
    Error_GpuUnderClock = 32,

    /// <summary>
    /// 电源无法识别（更新了新的J24板，还需升级电源版本）
    /// </summary>
    Error_InvalidPowerVersion = 1000,

    /// <summary>
    /// 键盘丢失
    /// </summary>
    Error_KeyboardLost = 2000,

    /// <summary>
    /// 显示器DDCCI错误
    /// </summary>
    Error_MonitorDDCCIError = 2100,

    /// <summary>
    /// 显示器背光控制失败
    /// </summary>
    Error_MonitorBacklightError = 2101,

    /// <summary>
    /// 触摸屏DDCCI错误
    /// </summary>
    Error_TouchDDCCIError = 2102,

    /// <summary>
    /// 触摸屏背光控制失败
    /// </summary>
    Error_TouchBacklightError = 2103,

    /// <summary>
    /// 显示器检测失败
    /// </summary>
    Error_MonitorDetectionError = 2104,

    /// <summary>
    /// 触摸屏MIPI链接失败
    /// </summary>
    Error_TouchMIPIError = 2105,

    /// <summary>
    /// 触摸屏无效(显示器内置触控)
    /// </summary>
    Error_TouchInvalid = 2106,

    /// <summary>
    /// CPU温度过高
    /// </summary>
    Error_CpuTemperatureHighError = 2107,

    /// <summary>
    /// vinnotest工具检测到硬件错误
    /// </summary>
    Error_AlsarenTestError = 2333,

    /// <summary>
    /// 掉电保护被激活
    /// </summary>
    Error_PowerFailure = 9000,

    // 客户端错误, 大于10000
    /// <summary>
    /// 硬件超时，可能是硬件没有送数据或送数据过慢
    /// </summary>
    Error_HwTimeout = 10000,
}
