/*
 * String identifiers for application functions, gathered as constants so callers compare or
 * register functions by the same text. The class holds no state or behavior.
 */
namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// These are const fields, so assemblies that reference them compile the text in. Changing a
    /// value requires rebuilding those users.
    /// </summary>
    public class FunctionIds
    {
        /// <summary>
        /// The value is "NeedleEnhance", without the "Live" prefix or "Function" suffix of the
        /// member name, so string comparisons must use the value.
        /// </summary>
        public const string LiveNeedleEnhanceFunction = "NeedleEnhance";
        public const string CBIAnalysisFunction = "CBIAnalysisFunction";
        public const string CBICompareAnalysisFunction = "CBICompareAnalysisFunction";
        public const string ReplayCBISmartGuideFunction = "ReplayCBISmartGuideFunction";
        public const string LiveCBISmartGuideFunction = "LiveCBISmartGuideFunction";
        /// <summary>
        /// 空化函数
        /// </summary>
        public const string CavitationDataFunction = "CavitationDataFunction";

        public const string TViewFunction = "TViewFunction";
        public const string ZoomFunction = "ZoomFunction";
        public const string DopplerTraceFunction = "DopplerTraceFunction";

        public const string PanoramaViewFunction = "PanoramaViewFunction";//已废弃

        public const string Tissue4DFunction = "Tissue4DFunction";//已废弃
        public const string Flow3DFunction = "Flow3DFunction";//已废弃

        public const string PreDopplerFunction = "PreDopplerFunction";

        //PW-V Measure 功能
        public const string PwvMeasureFunction = "PwvMeasureFunction";

        /// <summary>
        /// 后处理功能
        /// </summary>
        public const string NgsFunction = "NgsFunction";

        /// <summary>
        /// 动态对比（曾用名：CBI超声造影同步多参数显示）
        /// </summary>
        public const string CBISyncDisplayFunction = "CBISyncDisplayFunction";

        public const string HQFlowFunction = "HQFlowFunction"; // HQFlow实时/回放：Haptic Feedback，Copy/Paste，Color-Bar

        public const string SWEIFunction = "SWEIFunction";

        public const string PerfusionParametricImagingFunction = "PerfusionParametricImagingFunction"; // 灌注参数成像功能 - 实时

        public const string PerfusionParametricImagingReplayFunction = "PerfusionParametricImagingReplayFunction"; // 灌注参数成像功能 - 回放

        /// <summary>
        /// Like CpuLevelRule and StrainRate, the value lacks the "Function" suffix:
        /// TimerResolutionRuleFunction resolves to "TimerResolutionRule".
        /// </summary>
        public const string TimerResolutionRuleFunction = "TimerResolutionRule";

        public const string StrainRate = "StrainRate";

        /// <summary>
        /// 自动PWV功能
        /// </summary>
        public const string AutoPWVMeasureFunction = "AutoPWVMeasureFunction";
        public const string CpuLevelRule = "CpuLevelRule";
        public const string ECGFunction = "ECGFunction";
        public const string BiopsyFunction = "BiopsyFunction";

        public const string AutoImtInScanFunction = "AutoImtInScanFunction";

        public const string LungAIFunction = "LungAIFunction";
        public const string PSWEFunction = "PSWEFunction";
        public const string OutputLevelFunction = "OutputLevelFunction";
        /// <summary>
        /// The value "ColorBar" is a separate identifier from HQFlowFunction, even though that
        /// constant's note mentions a color bar.
        /// </summary>
        public const string ColorBar = "ColorBar";
        public const string LightStudioFunction = "LightStudioFunction";

        public const string MultiLightPanelFunction = "MultiLightPanelFunction"; // 多光线图像融合

        public const string MultiGateDopplerFunction = "MultiGateDopplerFunction"; // 多门谱功能

        public const string VFetusFunction = "VFetusFunction";

        public const string VFetusMeasureFunction = "VFetusMeasureFunction";

        /// <summary>
        /// The member is spelled URMFuction while its value is "URMFunction". Code must use the
        /// member spelling, while string lookups match the value.
        /// </summary>
        public const string URMFuction = "URMFunction";
    }
}
