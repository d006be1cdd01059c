/*
 * Collects the string keys used to look up system setting parameters for the measure settings.
 * Several constant names differ from their key text: ResultWindowPosition is Location,
 * ResultWindowFontSize is FontSize, EfwGpTable is EFW_Table and ObTableType is GA_FGTable. Search
 * by value when tracing a setting.
 */
using Alsaren.Models.Base.Modes.ParamCategories;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class ParamKeys
    {
        public const string CursorType = "CursorType";
        public const string CursorSize = "CursorSize";
        public const string MeasureCursorSize = "ShapeCursorSize";

        public const string ShowResultWindow = "ShowResultWindow";
        public const string ResultWindowPosition = "Location";
        public const string ResultWindowFontSize = "FontSize";
        public const string HoldResultUnFreezed = "HoldResultUnFreezed";
        public const string ShowCursorLine = "ShowCursorLine";
        public const string HoldMeasureLine = "HoldMeasureLine";

        public const string ShowGaAfterMeasure = "ShowGaAfterMeasure";
        public const string AddOneWeekToEddCalc = "AddOneWeekToEddCalc";
        public const string ShowEDDAfterMeasure = "ShowEDDAfterMeasure";
        public const string ParameterKeyShowPercentileAfterMeasure = "ShowPercentileAfterMeasure";

        public const string ShowDepthGuideline = "ShowDepthGuideline";
        public const string MinCursorDistance = "MinCursorDistance";
        public const string AutoSnapDistance = "AutoSnapDistance";
        public const string AnnotationFontSize = "AnnotationFontSize";
        public const string ShowBriefAnnotation = "ShowBriefAnnotation";
        /// <summary>
        /// Wrapped in EfwChoiceItemVm rather than the plain choice item.
        /// </summary>
        public const string EfwGpTable = "EFW_Table";
        /// <summary>
        /// A selection change on this key resets every per-item GA table choice that has a matching
        /// entry.
        /// </summary>
        public const string ObTableType = "GA_FGTable";
        public const string GADisplayFormat = "GADisplayFormat";
        public const string ShowProtocolInWorkSheet = "ShowProtocolInWorkSheet";

        public const string ShowGaByLMP= "ShowGaByLMP";
        public const string ShowItemDetailedInfo="ShowItemDetailedInfo";
        /// <summary>
        /// Also used as the name of the heart cycle settings group.
        /// </summary>
        public const string HeartCycle="HeartCycle";
    }
}
