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
        Available      // Available: Feature is available
    }

    /// <summary>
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

    public enum StatusLevelEnum
    {
        Information,
        Warning,
        Error,
        Diagnostic,
        Custom,
    }

    public enum ReviewModeEnum
    {
        ViewOnly,
        LiveCompare,
        LiveOnly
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
    }

    /// <summary>
    /// Values are 0, 1, 3 and 5; 2 and 4 have no member.
    /// </summary>
    public enum ScrollType
    {
        Horizontal,
        Vertical,
        Customize = 3,
        None = 5
    }

    /// <summary>
    /// There is no zero member, so default(PrinterType) has no name.
    /// </summary>
    [Flags]
    public enum PrinterType
    {
        Local = 0x02,
        NetWork = 0x04,
    }

    public enum PanelViewModeEnum
    {
        None,
        Normal,
        Freezed,
        Advanced,
        Simple
    }

    public enum WideViewStateEnum
    {
        None,
        Inprogress,
        Done,
        Ready,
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
    }
}
