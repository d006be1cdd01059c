/*
 * Declares integer-backed enums for imaging modes, display types, connection kinds, processor
 * commands and a bit mask of modes a processor may be added under. Values are fixed explicitly or
 * by implicit increment, so inserting a member inside an implicitly numbered run shifts every
 * later value.
 */
namespace Alsaren.DataManager.Infrastructure
{
    // application models (managed by view)
    public enum FImModesEnum : int
    {
        eNone = 0,
        eTissue = 1,
        eTissueHybrid = 2,
        eVFU = 3,
        eFlow = 4,
        ePDI = 5,
        eTVI = 6,

        eStrain = 7,
        eElasto = 8,
        eDopplerCW = 9,
        eDopplerPW = 10,

        eMModeTissue = 11,
        eMModeFlow = 12,
        eMModePDI = 13,
        eTherapyI = 14,

        eMModeTvi = 15,
        eMModeStrain = 16,
        eAMModeTissue = 17,
        eAMModeFlow = 18,

        eAMModeTvi = 19,
        eAMModeStrain = 20,
        eAMModePDI = 21,
        ePPI = 22,
        eTDI = 23,

        eTest = 24,
        /// <summary>
        /// Equals the number of modes above it (0 through 24); new modes must go before it and
        /// raise it.
        /// </summary>
        eNumOfModes = 25  // can not add modes after this line
    }

    /// <summary>
    /// Descriptor of display packages.
    /// </summary>
    public enum DisplayTypeEnum : int
    {
        NotUsed = 0,
        Velocity,
        Intensity,
        VarianceChaos,
        AdvancedVelocity,
        SignedIntensity,
        MDFlow
    }

    /// <summary>
    /// Model data links
    /// </summary>
    public enum ConnectionTypeEnum : int
    {
        /// <summary>
        /// Values are grouped by tens: tissue 1-3, flow 11-14, Doppler 21-22, RAF 32-35 with 33
        /// unused, rendering 41-45, trace 51.
        /// </summary>
        Empty = 0,     // add other enum  > 0

        _2DTissue = 1,
        MModeTissue,
        _3DTissue,

        _2DFlow = 11,
        MModeFlow,
        NoMModeFlow,
        _3DFlow,

        Doppler = 21,
        DopplerAudio,

        // RAF connections
        _2DFlowRAF = 32,
        MModeFlowRAF = 34,
        DopplerRAF = 35,

        RenderCache = 41,
        DTRendering = 44,
        TMRendering,

        Trace = 51,
    }

    public enum ProcessorCmdEnum : int
    {
        DisplayInterval = 0,
        FileSaveEnd,
        FileSaveStart,
        Flush,
        FrameProcessing,
        FramesInterval,
        RenderManager,
        GraphicsReset,
        Id,
        InputItem,
        InputType,
        LiveTmBaseTime,
        MaxRefreshRate,
        MinRefreshRate,
        Record,
        InputCount,
        OutputCount,
        Omittable,
        OutputItem,
        OutputType,
        ScrollTimeMotion,
        ViewPortOrigin,
        /// <summary>
        /// Implicit numbering runs from 0 and ends at 22 here.
        /// </summary>
        AlsarenNativeDebug,
    }

    /// <summary>
    ///  This is simple bit mask that defines under which modes processor can be added
    /// </summary>
    public enum ProcessUnitOptions
    {
        /// <summary>
        /// Masks combine bits 0 to 5: RealTimeOnly is 3, RealTime 7, MM 8, DynCtrlOnly 12,
        /// NoDynCtrl 13, ThreeD 19, VFURad 24, STIC 46; for example RealTime &amp; MM is 0 while
        /// DynCtrlOnly &amp; MM is 8.
        /// </summary>
        RealTimeOnly = (1 << 0) | (1 << 1),
        RealTime = (1 << 0) | (1 << 1) | (1 << 2),
        MM = (1 << 3),
        DynCtrlOnly = (1 << 2) | (1 << 3),
        NoDynCtrl = (1 << 0) | (1 << 2) | (1 << 3),
        ThreeD = (1 << 0) | (1 << 1) | (1 << 4),   // for 3D processors 
        VFURad = (1 << 3) | (1 << 4),  // for ModeVfu
        STIC = (1 << 1) | (1 << 2) | (1 << 3) | (1 << 5),
    }

}
