/*
 * Numbers each licensable feature and ties most of them to a display resource key through
 * Description. TrialLicenceManager writes these numbers as a trial entry's Id. When loading, it
 * casts them back without a range check. So an existing member must keep its value, and a new
 * member needs a number not used before.
 */
using System.ComponentModel;
using Alsaren.Infrastructure;

namespace Alsaren.Services.SystemServices.Licensing
{
    public enum FeatureEnum
    {
        /// <summary>
        /// Value 0 is also what an unset FeatureEnum holds, so a default TrialFeature.Id reads as
        /// DemoMode.
        /// </summary>
        [Description("Feature_DemoMode")]
        DemoMode = 0,

        /// <summary>
        /// Keys do not always follow member names: TVI uses Permission_AMM while AMM further down
        /// uses Permission_3D_AMM. Look up text by key, not by member name.
        /// </summary>
        [Description("Permission_AMM")]
        TVI = 1,

        [Description("Permission_2D_Velocity_Metry")]
        TVM = 2,

        [Description("Permission_StressEcho")]
        StressEcho = 3,

        [Description("Permission_Auto_IMT")]
        AutoIMT = 4,

        [Description("Permission_VOCAL")]
        VOCAL = 5,

        [Description("Permission_Hq3D")]
        HQ3D = 6,

        [Description("Permission_SyncTE_Cardiac")]
        STIC = 7,

        [Description("Permission_Auto_NT")]
        AutoNT = 8,

        [Description("Permission_Wireless")]
        Wireless = 9,

        [Description("Permission_Contrast_Imaging")]
        ContrastImaging = 10,

        [Description("Permission_PView")]
        PView = 11,

        [Description("Permission_VTissue")]
        VTissue = 12,

        /// <summary>
        /// When a stored trial entry has no Id attribute, LoadTrialLicence maps one stored legacy
        /// name to this member.
        /// </summary>
        [Description("Feature_DICOMPackage")]
        DICOMPackage = 13,

        [Description("Permission_MultiAngle_M")]
        MultiAngleM = 14,

        [Description("Permission_VSpeckle2")]
        VSpeckle2 = 15,

        [Description("Permission_ECG")]
        ECG = 16,

        [Description("Permission_Hq4D")]
        HQ4D = 17,

        /// <summary>
        /// Other members whose key differs from their name include AutoOpt
        /// (Permission_Smart_Action), EnableTriplex (Permission_Enable_3D_Dual) and V3D
        /// (Permission_3V).
        /// </summary>
        [Description("Permission_Smart_Action")]
        AutoOpt = 18,

        [Description("Permission_Easy_Compare")]
        EasyCompare = 19,

        [Description("Permission_Enable_3D_Dual")]
        EnableTriplex = 20,

        [Description("Permission_Continuous_Wave")]
        CWD = 21,

        [Description("Permission_Full_Screen")]
        FullScreen = 22,

        [Description("Permission_Sync_Display")]
        SyncDisplay = 23,

        [Description("Permission_TView")]
        TView = 24,

        [Description("Permission_Flow_M")]
        FlowM = 25,

        [Description("Permission_Tissue_Doppler")]
        TissueDoppler = 26,

        [Description("Permission_Elastography_Imaging")]
        ElastographyImaging = 27,

        [Description("Permission_ImageTrace_Compare")]
        ImageTraceCompare = 28,

        [Description("Permission_RT3D")]
        RT3D = 29,

        /// <summary>
        /// D3Srv, D4Srv, DemoMode, DICOMPackage and SpecifiedSystemHQResource use the Feature_ key
        /// prefix; every other keyed member uses Permission_.
        /// </summary>
        [Description("Feature_D3Srv")]
        D3Srv = 30,

        [Description("Feature_D4Srv")]
        D4Srv = 31,

        [Description("Permission_MCut")]
        MCut = 32,

        [Description("Permission_Inversion_Mode")]
        InversionMode = 33,

        [Description("Permission_MagicCut")]
        MagicCut = 34,

        /// <summary>
        /// This member and the four after it, up to SGC, carry no Description attribute.
        /// </summary>
        TouchPanelFingerOperation = 35,

        FreeView = 36,

        NeedleEnhancement = 37,

        MobileDataTransmission = 38,

        SGC = 39,

        [Description("Permission_ColorM")]
        ColorMmode = 40,

        [Description("Permission_Replay_Doppler_Audio")]
        ReplayDopplerAudio = 41,

        [Description("Permission_3D_AMM")]
        AMM = 42,

        [Description("Permission_RF_Data")]
        RfData = 43,

        [Description("Permission_FTP_Storage")]
        FTPStorage = 44,

        [Description("Permission_ID_Card_Reader")]
        IdCardReader = 45,

        [Description("Permission_3V")]
        V3D = 46,

        [Description("Permission_CEUS_Dynamic_Range")]
        ContrastDynamicRange = 47,

        [Description("Permission_Tutorial")]
        Tutorial = 48,

        [Description("Permission_PView_Measurements")]
        PViewMeasure = 49,

        [Description("Permission_Auto_OB")]
        AutoOB = 50,

        [Description("Permission_Auto_Bladder")]
        AutoBladder = 51,

        [Description("Permission_CF_VP")]
        CFVP = 52,

        [Description("Feature_SpecifiedSystemHQResource")]
        SpecifiedSystemHQResource = 53,

        [Description("Permission_Auto_EF")]
        AutoEF = 54,

        [Description("Permission_Remote_Diagnosis")]
        RemoteDiagnosis = 55,

        [Description("Permission_Alsaren_Quick_Start")]
        AlsarenQuickStart = 56,

        [Description("Permission_Optional_Probes")]
        EnableOptionalProbes = 57,

        [Description("Permission_CF")]
        CF = 58,

        [Description("Permission_PDI")]
        PDI = 59,

        [Description("Permission_PW")]
        PW = 60,

        [Description("Permission_Additional_Probes")]
        EnableAdditionalProbes = 61,

        [Description("Permission_Freehand_3D")]
        Free3D = 62,

        [Description("Permission_PWV")]
        PWV = 63,

        [Description("Permission_v_Flash")]
        vFlash = 64,

        [Description("Permission_PPI")]
        PPI = 65,

        [Description("Permission_Touch_Panel_Finger_Zoom")]
        TouchPanelFingerZoom = 66,

        [Description("Permission_TPI")]
        TPI = 67,

        [Description("Permission_BPS")]
        BPS = 68,

        [Description("Permission_IMT_Trend_Analysis")]
        IMTTrendAnalysis = 69,

        [Description("Permission_Async_Export")]
        AsyncExport = 70,

        [Description("Permission_MuliLineMAM")]
        MultiLineMAM = 71,

        [Description("Permission_AsyncStorageSupport")]
        AsyncStorageSupport = 72,

        [Description("Permission_vCloud_Support")]
        vCloudRemoteParameter = 73,

        [Description("Permission_old_power_version")]
        OldPowerVersion = 74,

        [Description("Permission_MultiTouch_Support")]
        MultiTouchSupport = 75,

        /// <summary>
        /// MaxBit is not a feature and lies far above the last feature number, 75. Enum.GetValues
        /// and similar iteration over this type return it too.
        /// </summary>
        MaxBit = 576
    }
}
