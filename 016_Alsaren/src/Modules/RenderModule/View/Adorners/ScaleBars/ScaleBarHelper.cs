/*
 * Turns scale bar models into tick geometry in two stages. CalculateScaleBarGeometry picks a
 * calculation by the scale bar's runtime type. Each calculation asks the model for a profile from
 * the viewport, chooses a dash style from the profile's extent, and walks the range in SplitSpace
 * steps, marking each tick as long or short and giving some a text label. UpdateFormattedScaleBar
 * then takes that ScaleBarGeometry and, by its ScaleBarType, rebuilds the WPF path geometries for
 * long and short ticks and the annotation list of a FormattedScaleBar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Adorners.ScaleBars;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Modules.RenderModule.View.Adorners.Geometries;
using System.Globalization;
using PointCollection = Alsaren.Modules.RenderModule.View.Adorners.Geometries.PointCollection;

namespace Alsaren.Modules.RenderModule.View.Adorners.ScaleBars
{
    /// <summary>
    /// Tick spacing for one scale bar: a tick every SplitSpace units, a long tick every
    /// LongSplitGaps ticks and a label every AnnotationGaps ticks.
    /// </summary>
    public struct ScaleBarDashStyle
    {
        public double SplitSpace { get; set; }
        public int LongSplitGaps { get; set; }
        public int AnnotationGaps { get; set; }

        public ScaleBarDashStyle(double splitSpace, int longSplitGaps)
            : this()
        {
            SplitSpace = splitSpace;
            LongSplitGaps = longSplitGaps;
            // By default labels fall on exactly the long ticks.
            AnnotationGaps = LongSplitGaps;
        }

        public ScaleBarDashStyle(double splitSpace, int longSplitGaps, int annotationGaps)
            : this(splitSpace, longSplitGaps)
        {
            // An annotation gap is only taken when it is larger than the long gap; a smaller or
            // equal value keeps labels on every long tick. For example (0.5, 2, 8) gives a tick
            // every 0.5, a long tick every 1.0 and a label every 4.0.
            if(annotationGaps>LongSplitGaps)
                    AnnotationGaps = annotationGaps;
        }
    }

    static class ScaleBarHelper
    {
        #region CalculateScaleBarGeometry
        /// <summary>
        /// Keyed by exact runtime type, so a subclass of one of these scale bars finds no entry.
        /// </summary>
        static readonly Dictionary<Type, Func<ScaleBar, IViewPort, ScaleBarGeometry>> ScaleBarCalculations =
            new Dictionary<Type, Func<ScaleBar, IViewPort, ScaleBarGeometry>>
            {
                {typeof (TissueScaleBar), CalculateTissueScaleBar},
                {typeof (TimeMotionTissueScaleBar), CalculateTimeMotionTissueScaleBar},
                {typeof (TimeMotionVelocityScaleBar), CalculateTimeMotionVelocityScaleBar},
                {typeof (TimeMotionTimeScaleBar), CalculateTimeMotionTimeScaleBar},
            };

        /// <summary>
        /// A scale bar whose type has no entry in the table gets ScaleBarGeometry.Empty rather than
        /// an exception.
        /// </summary>
        public static ScaleBarGeometry CalculateScaleBarGeometry(ScaleBar scaleBarData, IViewPort viewPort)
        {
            Func<ScaleBar, IViewPort, ScaleBarGeometry> type;
            if (ScaleBarCalculations.TryGetValue(scaleBarData.GetType(), out type))
            {
                return type(scaleBarData, viewPort);
            }
            return ScaleBarGeometry.Empty;
        }

        private static ScaleBarGeometry CalculateTissueScaleBar(ScaleBar scaleBar, IViewPort viewPort)
        {
            // The dash style depends only on the profile's end depth, not on where the scale
            // starts.
            var profile = ((TissueScaleBar) scaleBar).GenerateProfile(viewPort);
            ScaleBarDashStyle style = GetTissueScaleBarDashStyle(profile.EndPoint.Y);
            return CalculateVerticalScaleBar(profile.StartPoint, profile.EndPoint, style, ScaleBarTypeEnum.Tissue, profile.Unit);
        }

        /// <summary>
        /// Returns bare tick positions for a tissue scale, with the same spacing as the tissue
        /// scale bar but without long-tick or label flags.
        /// </summary>
        internal static PointCollection GetTissueVerticalScalePoints(Point startPoint, Point endPoint)
        {
            ScaleBarDashStyle style = GetTissueScaleBarDashStyle(endPoint.Y);
            return CalculateVerticalScalePoints(startPoint, endPoint, style);
        }

        private static ScaleBarGeometry CalculateTimeMotionTissueScaleBar(ScaleBar scaleBar, IViewPort viewPort)
        {
            // The viewport is cast to TimeMotionViewPort, so this calculation needs a time-motion
            // viewport.
            var profile = ((TimeMotionTissueScaleBar)scaleBar).GenerateProfile((TimeMotionViewPort)viewPort);
            ScaleBarDashStyle style = GetMTissueScaleBarDashStyle(profile.EndPoint.Y);
            // The final true makes the labelled tick at zero show the unit instead of the number.
            return CalculateVerticalScaleBar(profile.StartPoint, profile.EndPoint, style, ScaleBarTypeEnum.MTissue, profile.Unit, true);
        }

        private static ScaleBarGeometry CalculateTimeMotionVelocityScaleBar(ScaleBar scaleBar, IViewPort viewPort)
        {
            var profile = ((TimeMotionVelocityScaleBar) scaleBar).GenerateProfile((TimeMotionViewPort) viewPort);
            // Style comes from the absolute velocity span, so the order of start and end does not
            // matter; a span of 200 picks a tick every 10 with a long tick every 50.
            var style = GetVelocityScaleBarDashStyle(Math.Abs(profile.Scale.StartPoint.Y - profile.Scale.EndPoint.Y));
            var scaleBarGeometry = CalculateVerticalScaleBar(profile.Scale.StartPoint, profile.Scale.EndPoint, style,
                ScaleBarTypeEnum.Velocity, profile.Scale.Unit, true);
            var velocityScaleBar = scaleBar as TimeMotionVelocityScaleBar;
            // With a non-zero wall filter velocity v, the geometry is rebuilt with the same points
            // and type plus a vertical line at x = 0 from -v to +v, which UpdateVelocityScaleBar
            // later draws as a rectangle.
            if (velocityScaleBar != null && profile.WallFilterVelocity != 0)
            {
                var wallFilterLine = new Line(new Point(0, -profile.WallFilterVelocity), new Point(0, profile.WallFilterVelocity));
                ScaleBarGeometry geometry = new ScaleBarGeometry(scaleBarGeometry.Points, scaleBarGeometry.ScaleBarType, wallFilterLine);
                scaleBarGeometry = geometry;
            }
            return scaleBarGeometry;
        }

        private static ScaleBarGeometry CalculateTimeMotionTimeScaleBar(ScaleBar scaleBar, IViewPort viewPort)
        {
            var profile = ((TimeMotionTimeScaleBar)scaleBar).GenerateProfile((TimeMotionViewPort)viewPort);
            // Style comes from the absolute horizontal span; a span of 14 selects (0.5, 2, 6),
            // giving a tick every 0.5, a long tick every 1.0 and a label every 3.0.
            var style = GetTimeScaleBarDashStyle(Math.Abs(profile.StartPoint.X - profile.EndPoint.X));
            return CalculateHorizontalScaleBar(profile.StartPoint, profile.EndPoint, style, ScaleBarTypeEnum.Time);
        }

        /// <summary>
        /// Thresholds are tested from the largest down, so the first match wins; an end depth of 12
        /// falls into the 1.0 step with a long tick every 5.0. Anything at or below 2.0, including
        /// zero or negative values, gets the finest 0.1 step.
        /// </summary>
        internal static ScaleBarDashStyle GetTissueScaleBarDashStyle(double depthEnd)
        {
            ScaleBarDashStyle result;
            if (depthEnd >= 20.0)
            {
                result = new ScaleBarDashStyle(2.5, 4);
            }
            else if (depthEnd >= 10.0)
            {
                result = new ScaleBarDashStyle(1.0, 5);
            }
            else if (depthEnd >= 5.0)
            {
                result = new ScaleBarDashStyle(0.5, 4);
            }
            else if (depthEnd > 2.0)
            {
                result = new ScaleBarDashStyle(0.25, 4);
            }
            else
            {
                result = new ScaleBarDashStyle(0.1, 5);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as the tissue table with lower thresholds and no 2.5 step; below 4.5 the
        /// finest 0.1 spacing applies.
        /// </summary>
        static ScaleBarDashStyle GetMTissueScaleBarDashStyle(double depthEnd)
        {
            ScaleBarDashStyle result;
            if (depthEnd >= 15.0)
            {
                result = new ScaleBarDashStyle(1.0, 5);
            }
            else if (depthEnd >= 7.5)
            {
                result = new ScaleBarDashStyle(0.5, 4);
            }
            else if (depthEnd >= 4.5)
            {
                result = new ScaleBarDashStyle(0.25, 4);
            }
            else
            {
                result = new ScaleBarDashStyle(0.1, 5);
            }
            return result;
        }

        /// <summary>
        /// Only the three widest ranges set a label spacing apart from the long ticks; the narrower
        /// ranges label every long tick.
        /// </summary>
        static ScaleBarDashStyle GetTimeScaleBarDashStyle(double timeSpan)
        {
            ScaleBarDashStyle result;
            if (timeSpan >= 16.0)
            {
                result = new ScaleBarDashStyle(0.5, 2, 8);
            }
            else if (timeSpan >= 12.0)
            {
                result = new ScaleBarDashStyle(0.5, 2, 6);
            }
            else if (timeSpan >= 6.0)
            {
                result = new ScaleBarDashStyle(0.2, 5, 10);
            }
            else if (timeSpan >= 3.0)
            {
                result = new ScaleBarDashStyle(0.1, 10);
            }
            else if (timeSpan >= 2.0)
            {
                result = new ScaleBarDashStyle(0.05, 10);
            }
            else
            {
                result = new ScaleBarDashStyle(0.025, 10);
            }
            return result;
        }

        /// <summary>
        /// A span under 15 falls through to a tick every 0.5 with a long tick every 2.0.
        /// </summary>
        static ScaleBarDashStyle GetVelocityScaleBarDashStyle(double velocitySpan)
        {
            ScaleBarDashStyle result;
            if (velocitySpan >= 380)
            {
                result = new ScaleBarDashStyle(20, 5);
            }
            else if (velocitySpan >= 150)
            {
                result = new ScaleBarDashStyle(10, 5);
            }
            else if (velocitySpan >= 75)
            {
                result = new ScaleBarDashStyle(5, 4);
            }
            else if (velocitySpan >= 40)
            {
                result = new ScaleBarDashStyle(2.5, 4);
            }
            else if (velocitySpan >= 15)
            {
                result = new ScaleBarDashStyle(1.0, 5);
            }
            else
            {
                result = new ScaleBarDashStyle(0.5, 4);
            }
            return result;
        }

        /// <summary>
        /// Start and end Y are snapped to the nearest multiple of SplitSpace and stepped between.
        /// For start 0.3, end 12.2 and step 1.0 the snapped values are 0 and 12, giving 13 points
        /// at y = 0 to 12, all at the start point's X. Equal snapped values give a single point.
        /// </summary>
        private static PointCollection CalculateVerticalScalePoints(Point startPoint, Point endPoint, ScaleBarDashStyle scaleBarDashStyle)
        {
            var adjustedStartPoint = new Point(startPoint.X, Round(startPoint.Y, scaleBarDashStyle.SplitSpace));
            var adjustedEndPoint = new Point(endPoint.X, Round(endPoint.Y, scaleBarDashStyle.SplitSpace));
            var splitsCount = (int)((adjustedEndPoint.Y - adjustedStartPoint.Y) / scaleBarDashStyle.SplitSpace);
            var splitPoints = new Point[splitsCount + 1];
            for (var i = 0; i <= splitsCount; i++)
            {
                var y = adjustedStartPoint.Y + i * scaleBarDashStyle.SplitSpace;
                splitPoints[i] = new Point(startPoint.X, y);
            }
            return new PointCollection(splitPoints);
        }

        /// <summary>
        /// Ticks are placed as in CalculateVerticalScalePoints, then each y is tested against the
        /// long and label spacing. With the (1.0, 5) style, y = 10 is a long, labelled tick reading
        /// "10" and y = 7 is a short, unlabelled one.
        /// </summary>
        private static ScaleBarGeometry CalculateVerticalScaleBar(Point startPoint, Point endPoint, ScaleBarDashStyle scaleBarDashStyle, ScaleBarTypeEnum scaleBarType, Infrastructure.Enums.Unit unit, bool displayUnitInZero = false)
        {
            var longSplitSpace = scaleBarDashStyle.LongSplitGaps*scaleBarDashStyle.SplitSpace;
            var annotationSpace = scaleBarDashStyle.AnnotationGaps*scaleBarDashStyle.SplitSpace;
            var adjustedStartPoint = new Point(startPoint.X, Round(startPoint.Y, scaleBarDashStyle.SplitSpace));
            var adjustedEndPoint = new Point(endPoint.X, Round(endPoint.Y, scaleBarDashStyle.SplitSpace));
            var splitsCount = (int)((adjustedEndPoint.Y - adjustedStartPoint.Y) / scaleBarDashStyle.SplitSpace);
            var scaleBarPoints = new List<ScaleBarPoint>();
            var x = startPoint.X;
            // The divisibility tolerance is 1% of one step, so a y that misses an exact multiple
            // only by tiny floating-point error still counts as on it.
            var decimationOffset = scaleBarDashStyle.SplitSpace / 100;
            for (var i = 0; i <= splitsCount; i++)
            {
                var y = adjustedStartPoint.Y + i*scaleBarDashStyle.SplitSpace;
                // Tissue scales drop ticks at negative y; the other vertical scales keep them.
                if (y < 0 && scaleBarType == ScaleBarTypeEnum.Tissue) continue;
                var isLongSplit = CheckDivisibility(y, longSplitSpace, decimationOffset);
                var isUnitDisplay = CheckDivisibility(y, annotationSpace, decimationOffset);
                var description = string.Empty;
                if (isUnitDisplay)
                {
                    // With displayUnitInZero set, the labelled tick at exactly 0 shows the unit's
                    // description instead of "0".
                    if (displayUnitInZero && y == 0)
                    {
                        description = unit.GetDescription();
                    }
                    else
                    {
                        // Invariant culture keeps the decimal point independent of the user's
                        // locale, e.g. "2.5".
                        description = y.ToString(CultureInfo.InvariantCulture);
                    }
                }
                scaleBarPoints.Add(new ScaleBarPoint(new Point(x, y), isLongSplit, description));
            }
            return new ScaleBarGeometry(scaleBarPoints.ToArray(), scaleBarType);
        }

        /// <summary>
        /// Horizontal counterpart of CalculateVerticalScaleBar: snaps X to the step, keeps every
        /// tick on the start point's Y and labels with plain numbers. It neither skips negative
        /// positions nor shows a unit at zero.
        /// </summary>
        private static ScaleBarGeometry CalculateHorizontalScaleBar(Point startPoint, Point endPoint, ScaleBarDashStyle scaleBarDashStyle,
            ScaleBarTypeEnum scaleBarType)
        {
            var longSplitSpace = scaleBarDashStyle.LongSplitGaps*scaleBarDashStyle.SplitSpace;
            var annotationSpace = scaleBarDashStyle.AnnotationGaps * scaleBarDashStyle.SplitSpace;
            var adjustedStartPoint = new Point(Round(startPoint.X, scaleBarDashStyle.SplitSpace), startPoint.Y);
            var adjustedEndPoint = new Point(Round(endPoint.X, scaleBarDashStyle.SplitSpace), startPoint.Y);
            var splitsCount = (int)((adjustedEndPoint.X - adjustedStartPoint.X) / scaleBarDashStyle.SplitSpace);
            var scaleBarPoints = new List<ScaleBarPoint>();
            var y = startPoint.Y;
            var decimationOffset = scaleBarDashStyle.SplitSpace / 100;
            for (var i = 0; i <= splitsCount; i++)
            {
                var x = adjustedStartPoint.X + i*scaleBarDashStyle.SplitSpace;
                var isLongSplit = CheckDivisibility(x, longSplitSpace, decimationOffset);
                var isUnitDisplay = CheckDivisibility(x, annotationSpace, decimationOffset);
                var description = isUnitDisplay ? x.ToString(CultureInfo.InvariantCulture) : string.Empty;
                scaleBarPoints.Add(new ScaleBarPoint(new Point(x, y), isLongSplit, description));
            }
            return new ScaleBarGeometry(scaleBarPoints.ToArray(), scaleBarType);
        }
        #endregion

        /// <summary>
        /// Rebuilds the drawing data of formattedScaleBar from computed points; tissueXOffset is
        /// only used for tissue scales. A ScaleBarType outside the four handled cases leaves
        /// formattedScaleBar unchanged.
        /// </summary>
        public static void UpdateFormattedScaleBar(double tissueXOffset, FormattedScaleBar formattedScaleBar, ScaleBarGeometry scaleBarPoints,
            int longRadius, int shortRadius, Typeface font, double fontSize, Brush foreground)
        {
            switch (scaleBarPoints.ScaleBarType)
            {
                case ScaleBarTypeEnum.Tissue:
                    UpdateTissueScaleBar(tissueXOffset, formattedScaleBar, scaleBarPoints, longRadius, shortRadius, font, fontSize, foreground);
                    break;
                case ScaleBarTypeEnum.MTissue:
                    UpdateMTissueScaleBar(formattedScaleBar, scaleBarPoints, longRadius, shortRadius, font, fontSize, foreground);
                    break;
                case ScaleBarTypeEnum.Velocity:
                    UpdateVelocityScaleBar(formattedScaleBar, scaleBarPoints, longRadius, shortRadius, font, fontSize, foreground);
                    break;
                case ScaleBarTypeEnum.Time:
                    UpdateTimeScaleBar(formattedScaleBar, scaleBarPoints, longRadius, shortRadius, font, fontSize, foreground);
                    break;
            }
        }

        /// <summary>
        /// Tissue ticks are centred on xOffset rather than on each point's X. With xOffset 100 and
        /// longRadius 4, a long tick runs from x = 96 to 104 and its label is anchored at 92, to
        /// the left of the tick.
        /// </summary>
        private static void UpdateTissueScaleBar(double xOffset, FormattedScaleBar formattedScaleBar, ScaleBarGeometry scaleBarPoints,
            int longRadius, int shortRadius, Typeface font, double fontSize, Brush foreground)
        {
            var longGeometry = new PathGeometry();
            var shortGeometry = new PathGeometry();
            // Annotations are cleared and both geometries replaced on every call, so repeated
            // updates do not accumulate ticks or labels; an empty ScaleBarGeometry leaves both
            // paths blank.
            formattedScaleBar.SplitAnnotations.Clear();
            if (!scaleBarPoints.IsEmpty)
            {
                foreach (var scaleBarPoint in scaleBarPoints.Points)
                {
                    if (scaleBarPoint.IsLongSplit)
                    {
                        var startPoint = new Point(xOffset - longRadius, scaleBarPoint.Position.Y);
                        var endPoint = new Point(xOffset + longRadius, scaleBarPoint.Position.Y);
                        longGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));
                        var annPoint = new Point(xOffset - 2 * longRadius, scaleBarPoint.Position.Y);
                        // Every long tick gets an annotation, even where its description is empty.
                        formattedScaleBar.SplitAnnotations.Add(new FormattedAnnotation(annPoint, AlignmentEnum.LeftMiddle, false, 
                                                                                       scaleBarPoint.Description, font, fontSize, foreground));
                    }
                    else
                    {
                        var startPoint = new Point(xOffset - shortRadius, scaleBarPoint.Position.Y);
                        var endPoint = new Point(xOffset + shortRadius, scaleBarPoint.Position.Y);
                        shortGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));
                    }
                }
            }
            formattedScaleBar.LongSplits = longGeometry;
            formattedScaleBar.ShortSplits = shortGeometry;
        }

        /// <summary>
        /// Ticks start at the point's own X and extend right by twice the radius; each label is
        /// anchored at the right end of its long tick.
        /// </summary>
        private static void UpdateMTissueScaleBar(FormattedScaleBar formattedScaleBar, ScaleBarGeometry scaleBarPoints,
            int longRadius, int shortRadius, Typeface font, double fontSize, Brush foreground)
        {
            var longGeometry = new PathGeometry();
            var shortGeometry = new PathGeometry();
            formattedScaleBar.SplitAnnotations.Clear();
            if (!scaleBarPoints.IsEmpty)
            {
                foreach (var scaleBarPoint in scaleBarPoints.Points)
                {
                    if (scaleBarPoint.IsLongSplit)
                    {
                        var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y);
                        var endPoint = new Point(scaleBarPoint.Position.X + 2 * longRadius, scaleBarPoint.Position.Y);
                        longGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));

                        var annPoint = new Point(scaleBarPoint.Position.X + 2 * longRadius, scaleBarPoint.Position.Y);
                        formattedScaleBar.SplitAnnotations.Add(new FormattedAnnotation(annPoint, AlignmentEnum.RightMiddle, false,
                                                                                       scaleBarPoint.Description, font, fontSize, foreground));
                    }
                    else
                    {
                        var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y);
                        var endPoint = new Point(scaleBarPoint.Position.X + 2 * shortRadius, scaleBarPoint.Position.Y);
                        shortGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));
                    }
                }
            }
            formattedScaleBar.LongSplits = longGeometry;
            formattedScaleBar.ShortSplits = shortGeometry;
        }

        private static void UpdateVelocityScaleBar(FormattedScaleBar formattedScaleBar, ScaleBarGeometry scaleBarPoints,
            int longRadius, int shortRadius, Typeface font, double fontSize, Brush foreground)
        {
            var longGeometry = new PathGeometry();
            var shortGeometry = new PathGeometry();
            // Stays null unless a wall filter line of non-zero length is present.
            RectangleGeometry wallFilterGeo = null;
            formattedScaleBar.SplitAnnotations.Clear();
            if (!scaleBarPoints.IsEmpty)
            {
                foreach (var scaleBarPoint in scaleBarPoints.Points)
                {
                    if (scaleBarPoint.IsLongSplit)
                    {
                        var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y);
                        var endPoint = new Point(scaleBarPoint.Position.X + 2 * longRadius, scaleBarPoint.Position.Y);
                        longGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));

                        var annPoint = new Point(scaleBarPoint.Position.X + 2 * longRadius, scaleBarPoint.Position.Y);
                        formattedScaleBar.SplitAnnotations.Add(new FormattedAnnotation(annPoint, AlignmentEnum.RightMiddle, false,
                                                                                       scaleBarPoint.Description, font, fontSize, foreground));
                    }
                    else
                    {
                        var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y);
                        var endPoint = new Point(scaleBarPoint.Position.X + 2 * shortRadius, scaleBarPoint.Position.Y);
                        shortGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));
                    }
                }

                // The wall filter band spans from the line's start to its end shifted right by
                // twice shortRadius; v = 5 and shortRadius 3 give a rectangle from (0, -5) to (6,
                // 5).
                if (SpatialRelations.Length(scaleBarPoints.WallFilterLine) != 0)
                {
                    var rect = new Rect(scaleBarPoints.WallFilterLine.StartPoint,
                        new Point(scaleBarPoints.WallFilterLine.EndPoint.X + 2 * shortRadius,
                            scaleBarPoints.WallFilterLine.EndPoint.Y));
                    wallFilterGeo = new RectangleGeometry(rect);
                }
            }
            formattedScaleBar.LongSplits = longGeometry;
            formattedScaleBar.ShortSplits = shortGeometry;
            // Assigning null when there is no band clears any band left from an earlier update.
            formattedScaleBar.WallFilterGeometry = wallFilterGeo;
        }

        /// <summary>
        /// Time ticks are vertical, reaching the radius above and below the point's Y, and each
        /// long tick's label is anchored at the tick's larger-Y end.
        /// </summary>
        private static void UpdateTimeScaleBar(FormattedScaleBar formattedScaleBar, ScaleBarGeometry scaleBarPoints,
            int longRadius, int shortRadius, Typeface font, double fontSize, Brush foreground)
        {
            var longGeometry = new PathGeometry();
            var shortGeometry = new PathGeometry();
            formattedScaleBar.SplitAnnotations.Clear();
            foreach (var scaleBarPoint in scaleBarPoints.Points)
            {
                if (scaleBarPoint.IsLongSplit)
                {
                    var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y - longRadius);
                    var endPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y + longRadius);
                    longGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));

                    var point = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y + longRadius);
                    formattedScaleBar.SplitAnnotations.Add(new FormattedAnnotation(point, AlignmentEnum.RightTop, true,
                                                                                   scaleBarPoint.Description, font, fontSize, foreground));
                }
                else
                {
                    var startPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y - shortRadius);
                    var endPoint = new Point(scaleBarPoint.Position.X, scaleBarPoint.Position.Y + shortRadius);
                    shortGeometry.AddGeometry(new LineGeometry(startPoint, endPoint));
                }
            }
            formattedScaleBar.LongSplits = longGeometry;
            formattedScaleBar.ShortSplits = shortGeometry;
        }

        /// <summary>
        /// Snaps a to the nearest multiple of space, e.g. Round(3.7, 0.5) = 3.5. Math.Round's
        /// default banker's rounding sends halfway cases to the even multiple, so Round(2.5, 1.0) =
        /// 2.
        /// </summary>
        private static double Round(double a, double space)
        {
            return Math.Round(a/space)*space;
        }

        /// <summary>
        /// True when a lies within tolerance above a multiple of b: 10 % 5 = 0 passes, 7 % 5 = 2
        /// fails. Taking the absolute remainder covers negative a, whose remainder carries a's
        /// sign, so -10 passes too.
        /// </summary>
        private static bool CheckDivisibility(double a, double b, double tolerance)
        {
            return Math.Abs(a % b) < Math.Abs(tolerance);
        }
    }
}
