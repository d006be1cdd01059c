/*
 * Shared string constants holding property names, so code that needs one of these names can refer
 * to a field instead of repeating the literal. Each value equals its field name without the
 * Property suffix, except for the Start and End point fields. Being static readonly rather than
 * const, the values are read at run time, so assemblies that use them pick up a change without
 * being rebuilt.
 */
namespace Alsaren.Infrastructure.Utilities
{
    public static class PropertyNames
    {
        public static readonly string PointsProperty = "Points";

        public static readonly string DisplayInfoProperty = "DisplayInfo";

        public static readonly string MeasuredValueProperty = "MeasuredValue";

        public static readonly string ValueProperty = "Value";

        public static readonly string UnitProperty = "Unit";

        public static readonly string CoordinateProperty = "Coordinate";

        public static readonly string ConstraintProperty = "Constraint";

        public static readonly string TensionsProperty = "Tensions";

        public static readonly string ToleranceProperty = "Tolerance";

        public static readonly string ActiveScanModeProperty = "ActiveScanMode";

        public static readonly string ActiveCommandsProperty = "ActiveCommands";

        public static readonly string SelectedCommandProperty = "SelectedCommand";

        public static readonly string ActiveMeasureApplicationProperty = "ActiveMeasureApplication";

        /// <summary>
        /// The value keeps the spelling Contex exactly as the field does; any comparison against
        /// this string needs that exact text.
        /// </summary>
        public static readonly string ContexMeasureDataViewModelProperty = "ContexMeasureDataViewModel";

        /// <summary>
        /// Field name and value differ here: the string is Start, not StartPoint.
        /// </summary>
        public static readonly string StartPointProperty = "Start";

        /// <summary>
        /// As with the start point, the string is End, not EndPoint.
        /// </summary>
        public static readonly string EndPointProperty = "End";

        public static readonly string LengthProperty = "Length";

        public static readonly string PixWidthProperty = "PixWidth";

        public static readonly string CoordinateOriginProperty = "CoordinateOrigin";

        public static readonly string VolumeProperty = "Volume";

        public static readonly string StenosisProperty = "Stenosis";

        public static readonly string AngleProperty = "Angle";

        public static readonly string TargetPointsCountProperty = "TargetPointsCount";

        public static readonly string AreaProperty = "Area";

        public static readonly string RadiusYProperty = "RadiusY";

        public static readonly string MapWidthProperty = "MapWidth";

        public static readonly string MapHeightProperty = "MapHeight";

        public static readonly string MouseLocationProperty = "MouseLocation";

        public static readonly string HorizontalMoveableProperty = "HorizontalMoveable";

        public static readonly string VerticalMoveableProperty = "VerticalMoveable";

        public static readonly string TimeProperty = "Time";

        public static readonly string StraightLineTypeProperty = "StraightLineType";

        /// <summary>
        /// The value is Slop as written; ordinary string comparison is exact, so the spelling must
        /// match wherever it is compared.
        /// </summary>
        public static readonly string SlopProperty = "Slop";

        public static readonly string ABRatioProperty = "ABRatio";

        public static readonly string HeartRateProperty = "HeartRate";

        public static readonly string ScanModeProperty = "ScanMode";

        public static readonly string AlignmentProperty = "Alignment";

        public static readonly string ImageReferenceAreaProperty = "ImageReferenceArea";

        public static readonly string XScaleProperty = "XScale";

        public static readonly string YScaleProperty = "YScale";

        public static readonly string XOriginProperty = "XOrigin";

        public static readonly string YOriginProperty = "YOrigin";

        public static readonly string VelocityProperty = "Velocity";

        public static readonly string ReferencePointProperty = "ReferencePoint";

        public static readonly string RIProperty="RI";

        public static readonly string ROIProperty="ROI";

        public static readonly string TensionProperty = "Tension";

        public static readonly string SelectedItemProperty = "SelectedItem";

        /// <summary>
        /// Lowercase m in mode, unlike ActiveMeasureApplication; ordinary string comparison is
        /// case-sensitive, so this casing has to match exactly.
        /// </summary>
        public static readonly string ActiveMeasuremodeProperty = "ActiveMeasuremode";

        public static readonly string PreActiveCommandsProperty = "PreActiveCommands";

        public static readonly string AfterScanModeChangeProperty = "AfterScanModeChange";

        public static readonly string PreScanModeChangeProperty = "PreScanModeChange";

        /// <summary>
        /// Lowercase c in count, kept identical in field and value.
        /// </summary>
        public static readonly string ItemcountPerLineProperty = "ItemcountPerLine";

        public static readonly string AuxiliaryTypeProperty = "AuxiliaryType";

        public static readonly string BigCrossDashArrayProperty = "BigCrossDashArray";

        public static readonly string RotationProperty = "Rotation";

        public static readonly string CursorSizeProperty = "CursorSize";
    }
}
