using System;
using System.ComponentModel;

namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// Licensing state of an optional feature; the member comments give each state's meaning.
    /// </summary>
    public enum OptionalFeatureType
    {
        Activated,      // Activated: Activated versions containing all the functions shared by each company
        Demo,           // Demo: Demonstration model
        Developer,      // Developer: Developmental models within a company
        InTrial,      // InTrial: XX-day trial field models within a company
        NotStartTrial,  // NotStartTrial:  trial field models within a company
        ExpiredTrial,   // ExpiredTrial: Trial version models within a company
        UnlimitedTrial,   // UnlimitedTrial: UnlimitedTrial version models within a company
        Available,      // Available: Feature is available
        // The names the feature pages use for the trial states above.
        TrialNotExpired = InTrial, TrialNotStart = NotStartTrial, TrialExpired = ExpiredTrial, TrialUnlimited = UnlimitedTrial
    }

    /// <summary>
#if DUPLICATE_OUT_OF_BUILD // built from 005_Alsaren/src/Enums/CommonEnum.cs, 005_Alsaren/src/Infrastructure/Enums/Enums.cs and 009's ImageStorage enums
    /// Flags enum, but B is 0, so HasFlag(B) is true for every value and B can only be tested by
    /// equality.
    /// </summary>
    [Flags]
    public enum RealScanModeEnum
    {
        B = 0x00,
        M = 0x01,
        CF = 0x02,
        PDI = 0x04,
        PW = 0x08,
        CW = 0x10,
        /// <summary>
        /// Combined modes are bitwise ORs of single modes, for example PDIOnPW = 0x04 | 0x08 =
        /// 0x0C.
        /// </summary>
        PDIOnPW = PDI | PW,
        CFOnPW = CF | PW,
        PDIOnCW = PDI | CW,
        CFOnCW = CF | CW,
        CFOnM = CF | M,
        /// <summary>
        /// TD, TVI and EI take their own bits above CW, so they can combine with the other modes.
        /// </summary>
        TD = 0x20,
        TVI = 0x40,
        EI = 0x80,
    }

    /// <summary>
    /// One value for each single-bit mode of RealScanModeEnum, with the same numbers, so casting
    /// between the two enums keeps the meaning.
    /// </summary>
    public enum SingleScanModeEnum
    {
        /// <summary>
        /// Other is -1, which is not a valid RealScanModeEnum value; it stands for combined modes
        /// such as CFOnPW, which have no single member here.
        /// </summary>
        Other = -1,
        B = RealScanModeEnum.B,
        M = RealScanModeEnum.M,
        CF = RealScanModeEnum.CF,
        PDI = RealScanModeEnum.PDI,
        PW = RealScanModeEnum.PW,
        CW = RealScanModeEnum.CW,
        TD = RealScanModeEnum.TD,
        TVI = RealScanModeEnum.TVI,
        EI = RealScanModeEnum.EI,
    }

    /// <summary>
    /// Values are grouped by tens per quantity (lengths 10-13, times 20-27, masses 40-45 and so
    /// on); Description holds the symbol that is displayed.
    /// </summary>
    public enum Unit
    {
        #region Unit Item Definition

        /// <summary>
        /// None and Tick both have an empty Description, so they look the same as text.
        /// </summary>
        [Description("")]
        None = 0,

        [Description("%")]
        percent = 1,

        [Description("cm")]
        cm = 10,

        [Description("mm")]
        mm = 11,

        [Description("in")]
        inch = 12,

        [Description("ft")]
        ft = 13,

        [Description("s")]
        s = 20,

        [Description("min")]
        minute = 21,

        [Description("h")]
        hour = 22,

        [Description("Day")]
        day = 23,

        [Description("Week")]
        week = 24,

        [Description("WeekDay")]
        week_day = 25,

        [Description("")]
        Tick = 26,

        [Description("ms")]
        msec = 27,

        [Description("°")]
        degree = 30,

        [Description("rad")]
        radian = 31,

        [Description("g")]
        g = 40,

        [Description("mg")]
        mg = 41,

        [Description("ng")]
        ng = 42,

        [Description("kg")]
        kg = 43,

        [Description("oz")]
        oz = 44,

        [Description("lb")]
        lb = 45,

        [Description("cm²")]
        cm2 = 50,

        [Description("mm²")]
        mm2 = 51,

        [Description("m²")]
        m2 = 52,

        [Description("cm³")]
        cm3 = 60,

        [Description("mm³")]
        mm3 = 61,

        [Description("ml")]
        ml = 62,

        [Description("L")]
        L = 63,

        [Description("cm/s")]
        cms = 70,

        [Description("mm/s")]
        mms = 71,

        [Description("m/s")]
        ms = 72,

        [Description("cm/s²")]
        cms2 = 80,

        [Description("mm/s²")]
        mms2 = 81,

        [Description("cm³/s")]
        cm3s = 90,

        [Description("ml/s")]
        mls = 91,

        [Description("ml/min")]
        mlmin = 92,

        [Description("L/min")]
        Lmin = 93,

        [Description("g/cm³")]
        gcm3 = 100,

        [Description("g/ml")]
        gml = 101,

        [Description("ng/ml")]
        ngml = 102,

        [Description("mmHg")]
        mmHg = 110,

        [Description("mV")]
        mV = 120,

        [Description("Hz")]
        Hz = 130,

        [Description("KHz")]
        KHz = 131,

        /// <summary>
        /// HR is shown as "bpm" even though the member sits in the frequency group.
        /// </summary>
        [Description("bpm")]
        HR = 132,

        [Description("cm³/m²")]
        cm3m2 = 140,

        [Description("ml/m²")]
        mlm2 = 141,

        [Description("cm³/s/m²")]
        cm3sm2 = 150,

        [Description("ml/s/m²")]
        mlsm2 = 151,

        [Description("cm³/min/m²")]
        cm3minm2 = 153,

        [Description("ml/min/m²")]
        mlminm2 = 154,

        [Description("L/min.m²")]
        Lminm2 = 155,

        [Description("circ/s")]
        circs = 160,

        [Description("ml/beat")]
        mlbeat = 170

        #endregion Unit Item Definition
    }

    /// <summary>
    /// None, OK, Cancel, Yes and No have the same numbers as WPF MessageBoxResult; Retry = 8 has no
    /// WPF counterpart.
    /// </summary>
    public enum MessageBoxResultExtend
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
        Retry = 8,
    }

    /// <summary>
#endif
    /// Flags, so buttons combine, for example Ok | Cancel = 0x03.
    /// </summary>
    [Flags]
    public enum WizardButtonEnum
    {
        None = 0x00,
        Ok = 0x01,
        Cancel = 0x02,
        Yes = 0x04,
        No = 0x08,
        Retry = 0x10,
        Close = 0x20,
        ForceClose = 0x40,
        Custom = 0x80
    }

#if DUPLICATE_OUT_OF_BUILD // built from 005_Alsaren/src/Enums/CommonEnum.cs, 005_Alsaren/src/Infrastructure/Enums/Enums.cs and 009's ImageStorage enums
    /// <summary>
    /// Not flags: each member names one fixed button set.
    /// </summary>
    public enum MessageBoxButtonEnum
    {
        Ok,
        YesNo,
        OkCancel,
        YesNoCancel,
        OkCancelRetry,
        Cancel,
        Close
    }

    public enum StoreFileFormat
    {
        VRD,
        DICOM,
        AviOrImage,
    }

#endif
    public enum StatusLevelEnum
    {
        Information,
        Warning,
        Error,
        Diagnostic,
        Custom,
#if DUPLICATE_OUT_OF_BUILD // built from 005_Alsaren/src/Enums/CommonEnum.cs, 005_Alsaren/src/Infrastructure/Enums/Enums.cs and 009's ImageStorage enums
    }

    public enum StoreImageTypeEnum
    {
        PNG,
        JPEG,
        BMP
    }

    public enum StoreDestinationEnum
    {
        HDD,
        USB,
        FileServer,
        DICOMImageServer,
        FtpServer,
        RdServer,
#endif
    }

    public enum ReviewModeEnum
    {
        ViewOnly,
        LiveCompare,
        LiveOnly,
        // the exam review's view-only command is named so
        Live
    }

    /// <summary>
    /// Unlike Unit, these Descriptions are names, not displayed symbols.
    /// </summary>
    public enum StatisticEnum
    {
        [Description("StatisticAverage")]
        Average = 0,

        [Description("StatisticMin")]
        Min = 1,

        [Description("StatisticMax")]
        Max = 2,

        [Description("StatisticLast")]
        Last = 3,

#if DUPLICATE_OUT_OF_BUILD // built from 005_Alsaren/src/Enums/CommonEnum.cs, 005_Alsaren/src/Infrastructure/Enums/Enums.cs and 009's ImageStorage enums
    }

    public enum VisualAreaTypeEnum
    {
        Tissue = 0,
        Flow = 1,
        TimeMotion = 2,
        Doppler = 3,
        TissueTimeMotion = 4,
        Trace = 5,
        Colorbar = 6,
        /// <summary>
        /// Tissue3D has no explicit value and takes 7, one after Colorbar.
        /// </summary>
        Tissue3D,
    }

    public enum MultiDisplayFormatEnum
    {
        Single = 0x00,
        Dual = 0x01,
        Quad = 0x02,
#endif
    }

    /// <summary>
    /// Values are 0, 1, 3 and 5; 2 and 4 have no member.
    /// </summary>
    public enum ScrollType
    {
        Horizontal,
        Vertical,
        Customize = 3,
        None = 5,
        // Names the scroll viewers and the UI service use: windows side by side, the indicator
        // column, a mode handled by its user, none.
        RSK_ISK_OR_WINDOW = Horizontal,
        Absolute = Horizontal,
        SPECIAL_INDICATOR_AREA = Vertical,
        SCROLL_FOR_ROW3_RSK_IMG = Customize,
        Layout = Customize,
        NONE = None
    }

    /// <summary>
    /// There is no zero member, so default(PrinterType) has no name.
    /// </summary>
    [Flags]
    public enum PrinterType
    {
        Local = 0x02,
        NetWork = 0x04,
        Network = NetWork,
        ThermalPrinter = 0x08,
        LaserPrinter = 0x10,
        All = Local | NetWork,
        // names the 016 printer view models use; a colour video printer is a local kind like the thermal one
        Printer = Local, NetPrinter = NetWork, NetworkPrinter = NetWork, ColorVedioPrinter = 0x20,
    }

    public enum PanelViewModeEnum
    {
        None,
        Normal,
        Freezed,
        Advanced,
        Simple
        // The further views and pages the touch panels, sub panels and their view models name.
        , Adjust,
        Advanced2,
        B2DIsFreezed,
        B2DIsShowing,
        B2DIsShowingFreezed,
        BasicParameter,
        D3AdvancePanel,
        Default,
        Double,
        DoubleMagnified,
        ECGIsShowing,
        Exit,
        Freeze,
        FreezeD,
        FreezeDP,
        FreezeDW,
        FreezeFuns,
        FreezeLargeFun,
        Full,
        FullScreen,
        ImageList,
        ImageSearch,
        ImageSingleCyc,
        Image_Image,
        Image_Text,
        Image_Wave,
        InitialWindow,
        LargeFull,
        LargeSize,
        Live,
        LiveD,
        LiveDW,
        M2DIsFreezed,
        M2DIsShowing,
        Magnified,
        MenuOnDisplayOff,
        MenuOnDisplayPartiallyOn,
        MenuOnHybrid,
        MenuOnSidebarOn,
        Mode3D,
        MoreParameter,
        NormalFull,
        PWAdvanced,
        PWisFreezed,
        Setup,
        Shrink,
        Single,
        Small,
        SmallFun,
        SmallWindow,
        SubPanelFreeze,
        Text_Image,
        Text_Text,
        ThreeDPanel,
        Two,
        Up,
        VerLower1B,
        VerLower2B,
        VerUpper1B,
        VerUpper2B,
    }

    public enum WideViewStateEnum
    {
        None,
        Inprogress,
        Done,
        Ready,
#if DUPLICATE_OUT_OF_BUILD // built from 005_Alsaren/src/Enums/CommonEnum.cs, 005_Alsaren/src/Infrastructure/Enums/Enums.cs and 009's ImageStorage enums
    }

    /// <summary>
    /// A to D are 0 to 3, so they can index arrays; None = -1 must be checked before indexing.
    /// </summary>
    public enum ReferenceAreaEnum
    {
        None = -1,
        A = 0,
        B,
        C,
        D,
#endif
    }

    /// <summary>
    /// Several members share a number; ToString on a shared value returns only one of the names.
    /// </summary>
    public enum ManagedParamIds
    {
        KeyboardFirst = 0,
        KeyboardZoom = 1,
        KeyboardRotation = 2,
        KeyboardDepth = 3,
        KeyboardM = 4,
        KeyboardCW = 5,
        KeyboardPW = 6,
        KeyboardPDI = 7,
        KeyboardCF = 8,
        KeyboardB = 9,
        KeyboardHarmonic = 10,
        KeyboardROISize = 11,
        KeyboardMDline = 12,
        KeyboardTDI = 13,
        KeyboardTVI = 14,
        Cursor = 15,
        Auto = 16,
        Measure = 17,
        Clear = 18,
        Enter = 19,
        Print = 20,
        StoretoHDD = 21,
        StoretoUSB = 22,
        Freeze = 23,
        KeyboardD4 = 24,
        KeyboardLeft = 25,
        KeyboardRight = 26,
        KeyboardGain = 27,
        Power = 28,
        FootSwitch = 29,
        FootSwitch1 = 30,
        FootSwitch2 = 31,
        /// <summary>
        /// TGC and Updown1 are both 32.
        /// </summary>
        TGC = 32,
        Updown1 = 32,
        Updown2 = 33,
        Updown3 = 34,
        Updown4 = 35,
        Updown5 = 36,
        Updown6 = 37,
        /// <summary>
        /// BodyPattern and UpdownMax are both 42; the Updown members run from 32 to 37, and 38 to
        /// 41 have no member.
        /// </summary>
        BodyPattern = 42,
        UpdownMax = 42,
        /// <summary>
        /// Undefined is a sentinel far above every other id.
        /// </summary>
        Undefined = 0x7EFEFEFE,
    }

    public enum SticDisplayFormatEnum
    {
        STICRender,
        MPR,
        Mcut,
        // the names the STIC page gives them (the cut view is the MPR state, MprStic)
        Render = STICRender, Cut = MPR, Multicut = Mcut,
    }
}
