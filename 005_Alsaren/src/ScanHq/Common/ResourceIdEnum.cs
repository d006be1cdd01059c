/*
 * Integer identifiers for configuration resources, grouped into blocks that start at the explicit
 * bases 0, 1000, 2000 and so on up to 8000. Any member without an explicit value takes the
 * previous value plus one, so the IDs in each block follow declaration order. Section headers such
 * as Sound_Spectrum and AcousticControl have no explicit value, so they just continue the
 * numbering of the block above. None is -1, and CustomizedStart sits at 1 << 28, far above every
 * block.
 */
namespace Alsaren.ScanHq.Common
{
    public enum ResourceIdEnum : int
    {
        /// <summary>
        /// This is negative, so it cannot coincide with any block value, because every other member
        /// is zero or above.
        /// </summary>
        None = -1,

        // FSFreqConfigs
        FSFreqConfigs = 0,
        /// <summary>
        /// This is implicitly 1, and the block runs to ModeName at 13; inserting a member anywhere
        /// here renumbers every later member of the block.
        /// </summary>
        FSFreqConfig,
        UserFreq,
        D1_EQ_Max,
        VCA_depth,
        VCA_value,
        JSLineDensityVector,
        JSLineDensityVectorBgrd,
        FS_FN_min,
        FS_FN_depth,
        FS_FN_value,
        ZoneNum,
        RF_Flt_Coeff,
        ModeName,

        // FSWFDefs
        FSWFDefs = 1000,
        /// <summary>
        /// FSWFDef is 1001, and FSWFDefHAR ends this block at 1007.
        /// </summary>
        FSWFDef,
        FSWFDefZone,
        FSWFDefApodWin,
        FSWFDefA,
        FSWFDefFSWF,
        FSWFDefPIH,
        FSWFDefHAR,

        // FS_FNBins
        FS_FNBins = 2000,
        /// <summary>
        /// Numbering continues from 2000, so JS_FNBin is 2001 and DopFNMode closes the block at
        /// 2007.
        /// </summary>
        JS_FNBin,
        JS_FN_min,
        JS_FN_depth,
        JS_FN_value,
        JS_FNBins,
        FS_FNBin,
        DopFNMode,

        // LVFConfigs
        LVFConfigs = 3000,
        /// <summary>
        /// LVFConfigBlock is 3001, and the block ends with RegFCutoff at 3008.
        /// </summary>
        LVFConfigBlock,
        LVFConfig,
        RegTapMin,
        RegTapMax,
        LVFOffsetBM,
        LVFOffsetBMPDI,
        PRFBlocks,
        RegFCutoff,

        // ImageParaConfigs
        ImageParaConfigBlocks = 4000,
        ImageParaConfigBlock,
        ImageParaConfig,
        ImageConfigMode,
        DefaultIdx, 
        MMIdx, 
        DopplerIdx,
        typeFD, 
        typeBgrd,
        /// <summary>
        /// Members listed on one line still count up one at a time, so FSArray is 4009 and
        /// FSArrayMVCoeff is 4013.
        /// </summary>
        FSArray, FSArrayMinArray, FSArrayMaxArray, FSArrayFNMin, FSArrayMVCoeff,
        JSArray, JSArrayMinArray, JSArrayMaxArray, JSArrayFNMin, JSArrayMVCoeff, JSArrayToRectPerc, JSArrayToRectDepth, JSArrayToRectRange, JSArrayApodWin,
        FocusNLimit,
        FocusW_a, FocusW_b, FocusW_c, FocusW_d,
        BeamsNX, BeamsNY, PSN2Color, PSN2Throw,
        maxSamplesN, maxSamplesDemodN, maxVectorsN, maxFSN_OneVolume,
        LineDensityFactorX, LineDensityFactorY,
        BeamsCorrEnable,
        BKXSmooth, BKXSmoothCenterCoeff,
        ExpectedFR,
        /// <summary>
        /// The 4000 block ends here, with NearFocusMaxRange at 4044.
        /// </summary>
        acousticDecay, acousticDecayDelta, NearFocusMaxRange,

        // Sound_Trace
        Sound_Trace = 5000,

        /// <summary>
        /// AUXLPF is 5001 and PwrF is 5006, so the Sound_Spectrum header after them takes 5007.
        /// </summary>
        AUXLPF, ECGHPF, ECGLPF, HXHPF, HXLPF, PwrF,

        // Sound_Spectrum
        Sound_Spectrum,

        AGb, AGk,
        Const4SVAdj,
        diffTDM, diffTR, DRPointOut,
        DTExtentFactorD, DTExtentFactorT,
        FFTWin, FSFocusTrackFactor,
        G2DScaleD, G2DScaleT,
        GFFilterLen2GB, GFFilterLenUnitS, GFMaxRatio2DB, GFWinValue,
        GrpQuantity,
        IniAudioMutePeriod, IniWaveZeroPeriod,
        IntervalT4SL,
        KDTraceInPP,
        LogCompCoeff,
        maxGLTime, maxN4FFT, maxTraceT,
        minN4FFT,
        NFFT,
        SpecDownSamplingFactor, SpectrumGainShift, SpectrumGFFromPP, SpectrumWNPlus4GF,
        TDM,
        ZDGain, ZDGainT, ZDGainV,

        // Sound_PW
        Sound_PW,

        /// <summary>
        /// Sound_PW took 5043 from the running count, so AdditionalT4HPRF is 5044.
        /// </summary>
        AdditionalT4HPRF,
        BWScale,
        FSWFLenMin,
        HPRFActivate,
        maxTraceM,
        minWFCutoffDT,
        SpectrumSetupT,
        SVDSteerAdjust,

        // Sound_P3D
        Sound_P3D,

        FocusDRatio,

        // Sound_General
        Sound_General,

        ATGCBH_DTime,
        ATGCHF_LTime, ATGCHF_STime,
        BILDecay,
        FocusN, FocusS, FS1orFS2,
        iniFocus,
        maxImageAngle, maxMI, maxMMProcRate,
        minImageAngle, minPRF,
        OrigDD,
        SurfaceShift,
        ttLatency,
        TViewDD,
        VFusionFocusNLimit,
        Vs_B, Vs_Dop,

        // Sound_ColorEI
        Sound_ColorEI,

        CorrWinLength, maxCorrWinLength,
        CorrOverlap, maxCorrOverlap,
        maxStrainToDepth,

        // Sound_Therapy
        Sound_Therapy,

        // Sound_CW
        Sound_CW,

        /// <summary>
        /// Sound_Therapy, at 5081, has no members of its own, so Sound_CW is 5082 and CWdeadEle_FS
        /// is 5083.
        /// </summary>
        CWdeadEle_FS, CWdeadEle_JS, HighHPFc4CW, sampleVolume,

        // Sound_Color
        Sound_Color,

        CFJSLineDensityVector,
        DCDecay,
        DYFromXL,
        EnergyYZ,
        Focus_Depth,
        FreAttendB, FTRStrategy,
        maxRegFTap, maxTapDYWFCutoff,
        minRegFTap, minTapDYWFCutoff,
        pDynamic,
        SimpleCalcTap4WF,
        WFCutoffDecay, WOColorMark,
        YZThenWF,

        // Sound_CB
        Sound_CB,

        // Sound_TwoDVHI
        Sound_TwoDVHI,

        /// <summary>
        /// Sound_CB, at 5104, is also empty, so Sound_TwoDVHI is 5105 and VFusionAngle is 5106.
        /// </summary>
        VFusionAngle,

        // Sound_TwoD
        Sound_TwoD,

        Depth4LD,
        DRStrategy,
        FocusFPos,
        LamdaN,
        /// <summary>
        /// UserTGCdB is 5112, the last value of the 5000 block. If a block grew past the next
        /// explicit base, its IDs would repeat values from that block without any error, because C#
        /// accepts duplicate enum values.
        /// </summary>
        UserTGCdB,

        // SysSetting
        SysSetting = 6000,

        /// <summary>
        /// FSJSChannelsNo is 6001, and this block ends with FSMinPower at 6035.
        /// </summary>
        FSJSChannelsNo,
        isBroadcast,
        ADCini_RegAddr_List, ADCini_RegVar_List,
        CW16xCLKMode,
        FsDelayOffset4VCA,
        CStrtOffset,
        FixElement4APM, FixSlnRelative4APM, FixTxVoltage4APM,
        LNAChipCtrl, VCADACBits,
        CWChannelsN, CWHPFltSetupT,
        PRT2TxCycle_Int, PWWFLevelsN,
        VCASystemClock, VCAResolution, VCAResBoundary,
        TraceFs,
        CWMaxPRF, DopMinPRF4HVT, PWPRFRange,
        SYSClock, TTConectorsN, LensBFCorr,
        Pulser, FSPLevel,
        Trig2PulseT, FSPulseClockRate, FS2JSSetupT,
        PWFSPowerConfig, FSPowerN, FSMaxPower, FSMinPower,


        // TT_Spec
        TT_Spec = 7000,

        /// <summary>
        /// ElementsN is 7001, and the count runs on through EnabledModes at 7052.
        /// </summary>
        ElementsN, SpacingX, WidthPitchRatio, ROCX, WidthY, FocusY, XOrientation, MuxNeeded,
        AFE_Reg_Addr, AFE_Reg_Var, PRH,
        RFflt_Coeffs_B, RFflt_Coeffs_C, RFflt_Coeffs_D,
        BF_ROC,
        ApodWinType, ApodWinPar,
        ApodFocusTxAz, ApodCoeffTxAz, ApodFocusNumLimit,
        MotorSpec, MotorCategory, TTCategory,
        MotorYStep, MotorYMinPos, MotorYMaxPos, MotorShiftCoeff,
        ttZConstant, oilLayerD, CoverD, MechVolAngle, MaxSweepVel, MaxAccVel,
        RatedVoltage, VdivF, Sync,
        MicroStep,
        VolumeShift, StartSweepPos,
        MCXY, MCXY_Fs, MCXY_Lamda, MCXY_WF, MCXYCoeff,
        LensSpec, LensD, LensV,
        CommonInfo,
        ttCode, ttTitle, ttGrpTitle,
        EnabledModes,


        // AcousticControl
        AcousticControl,

        /// <summary>
        /// AcousticControl has no explicit base, so it stays in the 7000 block at 7053 and maxTI is
        /// 7054; SoundBlocks closes the block at 7091.
        /// </summary>
        maxTI, maxIspta03, maxdeltaT,
        maxFSVoltage_B, maxFSVoltage_CB, maxDestroyFSVoltage_CB, minFSVoltage_CB, maxFSVoltage_C, maxFSVoltage_E, SVTbl,
        maxFSVoltage_D, maxFSVoltage_CW,
        FSVoltage_Factor,
        BMode_Factor, HMode_Factor, CMode_Factor, DMode_Factor, CWMode_Factor, CBMode_Factor, VFlash_Factor,
        AcousticCalc, TissuePriority, CoeffA, CoeffB,
        ThermalCoeffA, ThermalCoeffB, ttZFre, ttZAmp, ttZRp, ttThermalRatio,
        WACoeff, PNVol, MIFactor, TIFactor,
        ThermalConductivity, ThermalEnergyCoeff,
        SoundSupportedModeCount, 
        SoundBlocks,

        // Sound_BMode
        EE_OnOff = 8000,

        /// <summary>
        /// EE_OnOff opens this block at 8000, so EE_LPIterationTimes is 8001 and Frequency is 8004.
        /// </summary>
        EE_LPIterationTimes, EE_LPGradsThreshold, EE_EqualizationGains,
        Frequency, TFC_Value,
        IQ_Filter, IQ_Depth, IQ_Cutoff, IQ_MaxOrder, IQ_OrderFactor, DesiredGain, TGC_Depth, TGC_Value, IQSmoothSamples,
        TGC_Strategy, TgcCurve,
        Lateral_Gain_Factor, Lateral_Gain_Pots,

        TFC_Strategy, TFC_Depth,
        MLA_Gain_LineDensity, MLA_Gain_Factor,
        EnvelopeSmoothSamples,
        EnvDeci_Strategy,
        PulseInversion,
        bfRate,
        Velocity_in_Tissue, TissueGainHighLimit, TissueGainLowLimit, User_TGC_Range, Max_Depth,
        TGC_Zones, TGC_Num, TGC_Step, Zone_Overlap_WL, Probe_fc, Max_Zone_Overlap, min_Focus_Depth, TFC_Num, TFC_Step,
        Compression_Strategy, OutPoint, InputPoint,
        //TGC/TFC V Near ZoneInfos
        TGC_VNear_Strategy, TgcVNearCurve, TGC_VNear_Depth, ZoneVNearNum, 
        /// <summary>
        /// TGC_VNear_Strategy took 8044, so Lateral_VNear_Gain_Factor is 8048 and
        /// Lateral_VNear_Gain_LUT is 8050.
        /// </summary>
        Lateral_VNear_Gain_Factor, Lateral_VNear_Gain_Pots, Lateral_VNear_Gain_LUT,
        VNearDesiredGain,

        GainCompInDoppler, EdgeEnhance, ColorParam, ContrastPara, EiParam,
        Lateral_Gain_LUT,
        Focus_Step,
        HarmonicParam, EdgeEnhanceParams, ColorParams, EiParams, Global_Parameters, PwParams, TissueParams, HarmonicParams,
        ContractParams, ContractVhiParams, TGCZone,
        TissueParam,
        FSArrayX_minArray, FSArrayX_maxArray, FSArrayX_FN_min, FSArrayX_MVCoeff,
        FSArrayY_minArray, FSArrayY_maxArray, FSArrayY_FN_min, FSArrayY_MVCoeff,
        JSArrayX_minArray, JSArrayX_maxArray, JSArrayX_FN_min, JSArrayX_MVCoeff, JSArrayX_ToRectPerc, JSArrayX_ToRectDepth, JSArrayX_ToRectRange, JSArrayX_ApodWin,
        /// <summary>
        /// JSArrayY_ApodWin ends the 8000 block at 8094, the largest implicit value in the enum and
        /// far below CustomizedStart at 268435456.
        /// </summary>
        JSArrayY_minArray, JSArrayY_maxArray, JSArrayY_FN_min, JSArrayY_MVCoeff, JSArrayY_ToRectPerc, JSArrayY_ToRectDepth, JSArrayY_ToRectRange, JSArrayY_ApodWin,


        // custom JUST FOR RESOURCE, NOT FOR FILE ALLOCATION.
        CustomizedStart = 1 << 28,
    }
}
