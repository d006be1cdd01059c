/*
 * Turns a region placed on an image area into automatic measurements. A placement carries the host
 * area, the calculation record and corner points, and each function subclass packs these into a
 * flat array of doubles in native image coordinates. The base class hands that array to the host
 * area's original visual, when it acts as an IProcessManager. The returned object goes back to the
 * subclass, which unpacks it into traces and named values in view coordinates. The IMT and NT
 * functions read arrays of three-component vectors, while the OB, EF and Bladder functions read a
 * flat double stream through a shared parser. Exceptions raised while packing, computing or
 * unpacking are caught and logged, ending in null or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.PhysicalCoordinates;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Primitives.ImtNt.AutoIMT;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.AdditionalFeatures.AutoMeasure
{
    #region Interface

    /// <summary>
    /// Input to an auto-measure function: the area that was measured on, points in the coordinates
    /// its viewport converts back to native image coordinates, and the record passed unchanged to
    /// the compute call.
    /// </summary>
    public interface IAutoMeasurePlacement
    {
        IVisualArea HostArea { get; }
        /// <summary>
        /// The IMT, NT and EF functions read the first two entries as opposite corners of the
        /// region; the OB and Bladder functions do not read them.
        /// </summary>
        IReadableList<Point> Points { get; }
        RecordParams Calculator { get; }
    }

    /// <summary>
    /// The numeric values must match the type codes in the native result stream, because ParserData
    /// casts the read double straight to this enum: 0 is Trace, 1 is Ellipse and 2 is StraightLine.
    /// </summary>
    public enum AutoMeasureGeometryType
    {
        Trace = 0,
        Ellipse,
        StraightLine,
    }

    /// <summary>
    /// Selects which wall the IMT search runs on; AutoIMTFunction looks it up in its search-height
    /// table and sends a flag of 1 to the native call only for Both.
    /// </summary>
    public enum IMTType
    {
        Post = 1,
        Ant = 2,
        Both = 3,
    }

    /// <summary>
    /// One drawn shape of a result: a point sequence plus how to render it. A default instance has
    /// a null Points array, since only the constructor fills it.
    /// </summary>
    public struct AutoMeasureGeometry
    {
        public Point[] Points { get; private set; }

        public AutoMeasureGeometryType GeometryType { get; private set; }

        public AutoMeasureGeometry(AutoMeasureGeometryType geometryType, List<Point> points)
        {
            // Assigning a fresh default to this first is what lets a struct constructor set its
            // auto-properties.
            this = new AutoMeasureGeometry();

            GeometryType = geometryType;

            // Accept includes Points==null
            if (points != null)
            {
                // Copies the list, so later changes to the caller's list do not reach the
                // geometry.
                Points = points.ToArray();
            }
            else
            {
                Points = new Point[0];
            }
        }
    }

    /// <summary>
    /// Unpacked output of one calculation; null arguments become empty lists, so consumers can
    /// enumerate both without null checks.
    /// </summary>
    public class AutoMeasureResult
    {
        public IReadableList<AutoMeasureGeometry> Geometries { get; private set; }

        public IReadableList<FloatValue> Values { get; private set; }

        public AutoMeasureResult(IEnumerable<AutoMeasureGeometry> geometries, IEnumerable<FloatValue> values)
        {
            Geometries = new NotificationList<AutoMeasureGeometry>(geometries ?? new List<AutoMeasureGeometry>());
            Values = new NamedList<FloatValue>(values ?? new List<FloatValue>());
        }
    }

    public class AutoMeasurePlacement : IAutoMeasurePlacement
    {
        public IVisualArea HostArea { get; private set; }

        public IReadableList<Point> Points { get; private set; }

        public RecordParams Calculator { get; private set; }

        public AutoMeasurePlacement(IVisualArea hostArea, RecordParams calculator, params Point[] points)
        {
            HostArea = hostArea;
            Calculator = calculator;
            // A null params array, as when null is passed explicitly, becomes an empty point list
            // instead of failing.
            Points = new NotificationList<Point>(points ?? new Point[0]);
        }
    }

    /// <summary>
    /// Adds the wall choice; AutoIMTFunction requires this subtype as its placement.
    /// </summary>
    public class AutoIMTPlacement : AutoMeasurePlacement
    {
        public IMTType ImtType { get; private set; }

        public AutoIMTPlacement(IVisualArea hostArea, RecordParams calculator, IMTType imtType, params Point[] points)
            : base(hostArea, calculator, points)
        {
            ImtType = imtType;
        }
    }

    #endregion

    #region functions

    /// <summary>
    /// Calculate runs three steps in order: parse the placement, compute natively, then parse the
    /// result. A subclass supplies only the first and last step, and P fixes the placement subtype
    /// it needs.
    /// </summary>
    public abstract class AutoMeasureFunctionBase<P> : FunctionBase where P : IAutoMeasurePlacement
    {
        protected static readonly int NeedDump = 0;

        private readonly IVisual _visual;

        protected AutoMeasureFunctionBase(IVisual visual, string name)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }

            _visual = visual;
            Name = name;
        }

        public AutoMeasureResult Calculate(P placement)
        {
            return OnCalculate(placement);
        }

        /// <summary>
        /// Returns null when the placement is rejected or the compute yields nothing, otherwise
        /// whatever ParseResult returns, which itself may be null or empty. The roi from parsing is
        /// carried through so results can be spread across the region that was drawn.
        /// </summary>
        protected virtual AutoMeasureResult OnCalculate(P placement)
        {
            double[] nativePlacement;
            Rect roi;

            if (TryParsePlacement(placement, out roi, out nativePlacement))
            {
                object nativeResults;

                if (TryCompute(placement.HostArea.OriginalVisual, placement.Calculator, nativePlacement, out nativeResults))
                {
					return ParseResult(nativeResults, roi, placement.HostArea.ViewPort);
                }
            }

            return null;
        }

        /// <summary>
        /// Succeeds only when the visual implements IProcessManager and returns a non-null object;
        /// an exception from the compute call is logged and treated as no result.
        /// </summary>
        private bool TryCompute(IVisual visual, RecordParams calculator, double[] placement, out object nativeResults)
        {
            nativeResults = null;

			IProcessManager dataAgent = visual as IProcessManager;

            if (dataAgent != null)
            {
                try
                {
                    nativeResults = dataAgent.ComputeParameter(calculator, placement);
                }
                catch (Exception e)
                {
                    nativeResults = null;

                    Logger.WriteLineError("Failed compute AutoIMT! ex:{0}", e);
                }
            }

            return nativeResults != null;
        }

        protected abstract bool TryParsePlacement(P placement, out Rect roi, out double[] nativePlacement);

        protected abstract AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort);

        /// <summary>
        /// Unpacks a flat double stream laid out as a value count, that many values, a geometry
        /// count, then per geometry a point count, a type code and x,y pairs. Values are named by a
        /// countdown, so the first value read takes the total as its name. Example: [2, 0.5, 0.7,
        /// 1, 2, 0, 10, 20, 30, 40] gives "2"=0.5, "1"=0.7 and one Trace through (10,20) and
        /// (30,40), each point converted when a viewPort is given.
        /// </summary>
        protected static AutoMeasureResult ParserData(double[] nativeResults, IViewPort viewPort = null)
        {
            List<FloatValue> values = new List<FloatValue>();
            List<AutoMeasureGeometry> geometries = new List<AutoMeasureGeometry>();

            try
            {
                ArrayReader<double> reader = new ArrayReader<double>(nativeResults);

                int count = (int)reader.Read();

                // A zero or negative count skips the loop, so it reads as no entries.
                while (count > 0)
                {
                    string name = count.ToString(CultureInfo.InvariantCulture);

                    values.Add(new FloatValue(name)
                    {
                        Value = (float)reader.Read()
                    });

                    --count;
                }

                int groupCount = (int)reader.Read();

                while (groupCount > 0)
                {
                    int pointsCount = (int)reader.Read();
                    AutoMeasureGeometryType type = (AutoMeasureGeometryType)(int)reader.Read();
                    List<Point> points = new List<Point>();

                    while (pointsCount > 0)
                    {
                        double x = reader.Read();
                        double y = reader.Read();

						Point point = new Point(x, y);

						if (viewPort != null) {
							point = viewPort.Convert(point);
						}

						points.Add(point);

                        --pointsCount;
                    }

                    geometries.Add(new AutoMeasureGeometry(type, points));

                    --groupCount;
                }
            }
            catch (Exception e)
            {
                // Clearing both lists drops anything read before the failure, so a short or
                // malformed stream yields an empty result, never a half-parsed one or null.
                geometries.Clear();
                values.Clear();

                Logger.WriteLineError("Failded parse auto measure results!ex:{0}", e);
            }

            return new AutoMeasureResult(geometries, values);
        }

        /// <summary>
        /// Measures the viewport's vertical scale: the native points (0,0) and (0,1) are converted
        /// and the Y distance between them is divided by 100. Example: converted Y values 0 and
        /// 0.05 give 0.0005. A viewport that is not a TissueViewPort arrives here as null and gives
        /// 0.
        /// </summary>
        protected float GetViewportHeightInMeter(TissueViewPort viewPort)
        {
            if (viewPort != null)
            {
                Point topPoint = viewPort.Convert(new Point(0, 0));
                Point lowerPoint = viewPort.Convert(new Point(0, 1));

                return (float)(Math.Abs(topPoint.Y - lowerPoint.Y) / 100);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Forward cursor over an array; each Read consumes one element, and reading past the end
        /// throws IndexOutOfRangeException, which the parsers catch to abort. A null array is
        /// accepted here but fails on the first Read.
        /// </summary>
        protected class ArrayReader<T>
        {
            private readonly T[] _values;
            private int _index = 0;

            public ArrayReader(T[] values)
            {
                _values = values;
                _index = 0;
            }

            public T Read()
            {
                return _values[_index++];
            }

            /// <summary>
            /// Reads by absolute position without moving the cursor.
            /// </summary>
            public T Read(int index)
            {
                return _values[index];
            }

            public bool Valid
            {
                get
                {
                    // True while the cursor still points at an element, so it becomes false once
                    // every element has been read.
                    return _values.Length != 0 && _index >= 0 && _index < _values.Length;
                }
            }
        }
    }

    public class AutoIMTFunction : AutoMeasureFunctionBase<AutoIMTPlacement>
    {
        public const string Id = "AutoIMTFunction";
        
        /// <summary>
        /// Signed search height per wall, sent as the third native value; Ant has the negative
        /// sign, Post and Both the positive one. An IMTType missing from the table throws
        /// KeyNotFoundException, which TryParsePlacement catches and reports as failure.
        /// </summary>
        private readonly Dictionary<IMTType, double> SearchHeights = new Dictionary<IMTType, double>()
        {
            { IMTType.Ant, -0.0051 },
            { IMTType.Post, 0.0051 },
            { IMTType.Both, 0.0051 }
        };

        public AutoIMTFunction(IVisual visual):base(visual, Id)
        {
        }

        protected override bool TryParsePlacement(AutoIMTPlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool value = false;

            nativePlacement = null;
            roi = Rect.Empty;

            try
            {
                // Packs eight values: scale, 0, signed search height, the region's min X, min Y,
                // max X and max Y in native coordinates, and the both-walls flag. Example: an Ant
                // placement on a vertically flipped viewport sends +0.0051, because the flip
                // negates the table's -0.0051.
                if (placement != null && placement.HostArea != null && placement.Points.Count >= 2)
                {
                    IViewPort viewPort = placement.HostArea.ViewPort;
                    double searchHeight = SearchHeights[placement.ImtType];

                    // The roi stays in view coordinates and later spaces the returned samples
                    // across its width; Rect orders the two corners itself.
                    roi = new Rect(placement.Points[0], placement.Points[1]);

                    Point topLeftConverted = viewPort.ConvertBack(placement.Points[0]);
                    Point bottomRightConverted = viewPort.ConvertBack(placement.Points[1]);

                    nativePlacement = new double[8];
                    nativePlacement[0] = GetViewportHeightInMeter(viewPort as TissueViewPort);
                    nativePlacement[1] = 0;
                    nativePlacement[2] = (viewPort.IsFlipVertical ? -1 : 1) * searchHeight;
                    // Min and Max reorder the converted corners, since a flipped viewport can swap
                    // them, so the native side gets the smaller coordinate first.
                    nativePlacement[3] = Math.Min(topLeftConverted.X, bottomRightConverted.X);
                    nativePlacement[4] = Math.Min(topLeftConverted.Y, bottomRightConverted.Y);
                    nativePlacement[5] = Math.Max(topLeftConverted.X, bottomRightConverted.X);
                    nativePlacement[6] = Math.Max(topLeftConverted.Y, bottomRightConverted.Y);
                    nativePlacement[7] = placement.ImtType == IMTType.Both ? 1 : 0;
                    value = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);
                
                value = false;
                nativePlacement = null;
            }

            return value;
        }

        protected override AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort)
        {
            List<AutoMeasureGeometry> geometries = new List<AutoMeasureGeometry>();
            List<FloatValue> values = new List<FloatValue>();

            try
            {
                // The first vector's X holds how many wall results follow; a null or empty array
                // gives an empty result, not null.
                DVector3D[] results = nativeResults as DVector3D[];

                if (results != null && results.Length != 0)
                {
                    ArrayReader<DVector3D> reader = new ArrayReader<DVector3D>(results);

                    int pairCount = (int)reader.Read().X;
                    int maxIndex = pairCount;

                    while (pairCount > 0)
                    {
                        //note: The first parsing data is ANT, the last parsing data is POST

                        string prefix = string.Empty;

                        //prefix just be used when auto get both measure
                        if (maxIndex > 1)
                        {
                            // pairCount counts down from maxIndex, so only the first pair read
                            // gets "Ant." and every later one "Post."; a single pair gets no
                            // prefix.
                            prefix = pairCount == maxIndex ? "Ant." : "Post.";
                        }

                        // Each call consumes its own header and samples from the shared reader and
                        // leaves it at the next pair's header, so pairs must be parsed in stream
                        // order.
                        ParseIMT(prefix, reader, roi, viewPort, geometries, values);

                        --pairCount;
                    }
                }
            }
            catch (Exception e)
            {
                geometries.Clear();
                values.Clear();

                Logger.WriteLineError("Failded parse auto IMT results!ex:{0}", e);
            }

            return new AutoMeasureResult(geometries, values);
        }

        /// <summary>
        /// Reads one wall result: a header vector with the sample count in X and the success rate
        /// in Z, then one vector per sample holding top depth, lower depth and thickness.
        /// </summary>
        private void ParseIMT(string prefix, ArrayReader<DVector3D> reader, Rect roi, IViewPort viewPort, List<AutoMeasureGeometry> geometrys, List<FloatValue> values)
        {
            DVector3D parameters = reader.Read();
            int pointCount = (int)parameters.X;
            double successfulPointRate = parameters.Z;
            // Samples are spread evenly across the roi: with Left 100, Width 50 and 5 samples, x
            // runs 100, 110, 120, 130, 140. On a horizontally flipped viewport it starts at 150
            // and steps down to 110. A count of 0 gives an infinite step, but the loop then does
            // not run.
            double xIncrement = roi.Width / pointCount;
            double x = roi.Left;

            if (viewPort.IsFlipHorizontal)
            {
                xIncrement = -xIncrement;
                x = roi.Left + roi.Width;
            }

            List<Point> topPoints = new List<Point>();
            List<Point> lowerPoints = new List<Point>();
            List<float> thicknessValues = new List<float>();

            for (int i = 0; i < pointCount; ++i, x += xIncrement)
            {
                DVector3D vector = reader.Read();
                Point point;

                // Only the depth's Y is converted, and the drawn X comes from the roi spacing. A
                // depth of -1 marks a missing edge and is skipped, but the vector has already been
                // consumed, so the reader stays aligned.
                point = new Point(0, vector.X);
                if (!NumericTools.AlmostEquals(point.Y, -1, 0.000001))
                {
                    topPoints.Add(new Point(x, viewPort.Convert(point).Y));
                }

                point = new Point(0, vector.Y);
                if (!NumericTools.AlmostEquals(point.Y, -1, 0.000001))
                {
                    lowerPoints.Add(new Point(x, viewPort.Convert(point).Y));
                }

                // A negative thickness marks an unusable sample and is left out of the statistics.
                if (vector.Z >= 0)
                {
                    thicknessValues.Add((float)vector.Z);
                }
            }

            float max;
            float min;
            float average;
            float sd;

            // Nothing is added when no top edge was found or the statistics call reports failure,
            // so a pair may contribute no geometry and no values.
            if (topPoints.Count > 0 && GeneralFormulas.StatisticsThickness(thicknessValues, out max, out min, out average, out sd))
            {
                geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, topPoints));
                geometrys.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, lowerPoints));

                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.MaxKey)) { Value = max, Unit = Unit.cm });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.MinKey)) { Value = min, Unit = Unit.cm });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.AverageKey)) { Value = average, Unit = Unit.cm });
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.SDKey)) { Value = sd, Unit = Unit.None });
                // Successful points are the sample count times the returned rate, truncated: 100
                // samples at 0.755 give 75.
                values.Add(new FloatValue(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, AutoIMTCal.SuccessfulPointsKey)) { Value = (int)(pointCount * successfulPointRate), Unit = Unit.None });
            }
        }
    }

    /// <summary>
    /// Same region-based flow as IMT but without a search height or wall choice, and with a second
    /// header vector naming one top and one lower sample to mark, plus a distance value.
    /// </summary>
    public class AutoNTFunction : AutoMeasureFunctionBase<AutoMeasurePlacement>
    {
        public const string Id = "AutoNTFunction";

        public AutoNTFunction(IVisual visual) : base(visual, Id)
        {

        }

        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool value = false;

            nativePlacement = null;
            roi = Rect.Empty;

            try
            {
                if (placement != null && placement.HostArea != null && placement.Points.Count >= 2)
                {
                    IViewPort viewPort = placement.HostArea.ViewPort;

                    roi = new Rect(placement.Points[0], placement.Points[1]);

                    Point topLeftConverted = viewPort.ConvertBack(placement.Points[0]);
                    Point bottomRightConverted = viewPort.ConvertBack(placement.Points[1]);

                    // Packs six values: scale, 0, then the region's min X, min Y, max X and max Y
                    // in native coordinates.
                    nativePlacement = new double[6];
                    nativePlacement[0] = GetViewportHeightInMeter(viewPort as TissueViewPort);
                    nativePlacement[1] = 0;
                    nativePlacement[2] = Math.Min(topLeftConverted.X, bottomRightConverted.X);
                    nativePlacement[3] = Math.Min(topLeftConverted.Y, bottomRightConverted.Y);
                    nativePlacement[4] = Math.Max(topLeftConverted.X, bottomRightConverted.X);
                    nativePlacement[5] = Math.Max(topLeftConverted.Y, bottomRightConverted.Y);

                    value = true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);

                value = false;
                nativePlacement = null;
            }

            return value;
        }

        protected override AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort)
        {
            // A null or non-array result makes the first Read throw, which is caught and ends in
            // null.
            DVector3D[] results = nativeResults as DVector3D[];
            List<AutoMeasureGeometry> geometries = new List<AutoMeasureGeometry>();
            List<FloatValue> values = new List<FloatValue>();

            try
            {
                ArrayReader<DVector3D> reader = new ArrayReader<DVector3D>(results);
                DVector3D paramsVector = reader.Read();
                int pointCount = (int)paramsVector.X;
                float successfulPointRate = (float)paramsVector.Z;

                // Second header vector: X is the sample index whose top point is marked, Y the
                // index whose lower point is marked, and Z a distance reported as the Distance
                // value.
                DVector3D maxVector = reader.Read();
                int maxIndex = (int)maxVector.X;
                int minIndex = (int)maxVector.Y;
                float distance = (float)maxVector.Z;

                double xIncrement = roi.Width / pointCount;
                double x = roi.Left;

                if (viewPort.IsFlipHorizontal)
                {
                    xIncrement = -xIncrement;
                    x = roi.Left + roi.Width;
                }

                List<Point> topPoints = new List<Point>();
                List<Point> lowerPoints = new List<Point>();
                List<float> thicknessValues = new List<float>();
                List<Point> maxMinPointPoints = new List<Point>();

                for (int i = 0; i < pointCount; ++i, x += xIncrement)
                {
                    DVector3D vector = reader.Read();
                    Point point;

                    point = new Point(0, vector.X);
                    if (!NumericTools.AlmostEquals(point.Y, -1, 0.000001))
                    {
                        Point convertedPoint = new Point(x, viewPort.Convert(point).Y);

                        topPoints.Add(convertedPoint);

                        // The marked point is taken only when that sample's edge was found; a
                        // missing edge leaves the marker trace with fewer points.
                        if (i == maxIndex)
                        {
                            maxMinPointPoints.Add(convertedPoint);
                        }
                    }

                    point = new Point(0, vector.Y);
                    if (!NumericTools.AlmostEquals(point.Y, -1, 0.000001))
                    {
                        Point convertedPoint = new Point(x, viewPort.Convert(point).Y);

                        lowerPoints.Add(convertedPoint);

                        if (i == minIndex)
                        {
                            maxMinPointPoints.Add(convertedPoint);
                        }
                    }

                    if (vector.Z >= 0)
                    {
                        thicknessValues.Add((float)vector.Z);
                    }
                }

                float max;
                float min;
                float average;
                float sd;

                if (topPoints.Count > 0 && GeneralFormulas.StatisticsThickness(thicknessValues, out max, out min, out average, out sd))
                {
                    geometries.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, topPoints));
                    geometries.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, lowerPoints));
                    // The third trace holds up to two marked points in sample order, with top
                    // before lower when both indexes match.
                    geometries.Add(new AutoMeasureGeometry(AutoMeasureGeometryType.Trace, maxMinPointPoints));

                    values.Add(new FloatValue(AutoIMTCal.MaxKey) { Value = max, Unit = Unit.cm });
                    values.Add(new FloatValue(AutoIMTCal.MinKey) { Value = min, Unit = Unit.cm });
                    values.Add(new FloatValue(AutoIMTCal.AverageKey) { Value = average, Unit = Unit.cm });
                    values.Add(new FloatValue(AutoIMTCal.SDKey) { Value = sd, Unit = Unit.None });
                    values.Add(new FloatValue(AutoIMTCal.SuccessfulPointsKey) { Value = (int)(pointCount * successfulPointRate), Unit = Unit.None });
                    values.Add(new FloatValue("Distance") { Value = distance, Unit = Unit.cm });

                    // Unlike the IMT parser, failure here returns null instead of an empty result.
                    return new AutoMeasureResult(geometries, values);
                }
            }
            catch (Exception e)
            {
                geometries.Clear();
                values.Clear();

                Logger.WriteLineError("Failded parse auto nt results!ex:{0}", e);
            }

            return null;
        }
    }

    /// <summary>
    /// Uses no points: it sends the viewport's geometry and reads back a flat double stream through
    /// ParserData.
    /// </summary>
    public class AutoOBFunction : AutoMeasureFunctionBase<AutoMeasurePlacement>
    {
        public const string Id = "AutoOBFunction";

        public AutoOBFunction(IVisual visual) : base(visual, Id)
        {

        }

        /// <summary>
        /// Lets subclasses reuse this placement and parsing under their own name.
        /// </summary>
        protected AutoOBFunction(IVisual visual, string name) : base(visual, name)
        {

        }

        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool value = false;

            nativePlacement = null;
            roi = Rect.Empty;

            try
            {
                if (placement != null && placement.HostArea != null)
                {
                    // Only a TissueViewPort supplies the physical width and coordinate model, and
                    // any other viewport rejects the placement. roi stays Rect.Empty because no
                    // region is used.
                    TissueViewPort viewPort = placement.HostArea.ViewPort as TissueViewPort;
                    if (viewPort != null)
                    {
                        nativePlacement = new double[6];
                        nativePlacement[0] = GetViewportHeightInMeter(viewPort);
                        nativePlacement[1] = 0;
                        nativePlacement[2] = viewPort.Physical.Width;
                        ConvexTissuePhysicalCoordinate convexTissueCoordinate = viewPort.Physical as ConvexTissuePhysicalCoordinate;
                        if (convexTissueCoordinate != null)
                        {
                            // For convex coordinates, this sends the zero radius divided by 100
                            // and the native position of the view point (0, -ZeroRadius); other
                            // coordinates send zeros in these three slots.
                            nativePlacement[3] = convexTissueCoordinate.ZeroRadius/100;

                            Point linearPosition = new Point(0, -convexTissueCoordinate.ZeroRadius);
                            linearPosition = viewPort.ConvertBack(linearPosition);

                            nativePlacement[4] = linearPosition.X;
                            nativePlacement[5] = linearPosition.Y;
                        }
                        else
                        {
                            nativePlacement[3] = 0;
                            nativePlacement[4] = 0;
                            nativePlacement[5] = 0;
                        }
                        

                        value = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);

                value = false;
                nativePlacement = null;
            }

            return value;
        }

        protected override AutoMeasureResult ParseResult(object nativeResults, Rect roi, IViewPort viewPort)
        {
            double[] results = nativeResults as double[];

            if (results != null && results.Length != 0)
            {
                // Passing the viewport makes every returned point come back in view coordinates.
                return ParserData(results, viewPort);
            }
            else
            {
                return null;
            }
        }
    }

    public class AutoEFFunction : AutoOBFunction
    {
        public const string Id = "AutoEFFunction";

        public AutoEFFunction(IVisual visual) : base(visual, Id)
        {

        }

        /// <summary>
        /// Like the OB packing but with ten values and no leading 0 slot: scale, physical width,
        /// convex radius and position, a constant 2, then both corners in native coordinates. The
        /// corners keep the order the points were placed in, not sorted into min and max.
        /// </summary>
        protected override bool TryParsePlacement(AutoMeasurePlacement placement, out Rect roi, out double[] nativePlacement)
        {
            bool value = false;

            nativePlacement = null;
            roi = Rect.Empty;

            try
            {
                if (placement != null && placement.HostArea != null && placement.Points.Count >= 2)
                {
                    TissueViewPort viewPort = placement.HostArea.ViewPort as TissueViewPort;
                    if (viewPort != null)
                    {
                        Point topLeftConverted = viewPort.ConvertBack(placement.Points[0]);
                        Point bottomRightConverted = viewPort.ConvertBack(placement.Points[1]);

                        nativePlacement = new double[10];
                        nativePlacement[0] = GetViewportHeightInMeter(viewPort);
                        nativePlacement[1] = viewPort.Physical.Width;
                        ConvexTissuePhysicalCoordinate convexTissueCoordinate = viewPort.Physical as ConvexTissuePhysicalCoordinate;
                        if (convexTissueCoordinate != null)
                        {
                            nativePlacement[2] = convexTissueCoordinate.ZeroRadius/100;

                            Point linearPosition = new Point(0, -convexTissueCoordinate.ZeroRadius);
                            linearPosition = viewPort.ConvertBack(linearPosition);

                            nativePlacement[3] = linearPosition.X;
                            nativePlacement[4] = linearPosition.Y;
                        }
                        else
                        {
                            nativePlacement[2] = 0;
                            nativePlacement[3] = 0;
                            nativePlacement[4] = 0;
                        }
                        nativePlacement[5] = 2;
                        nativePlacement[6] = topLeftConverted.X;
                        nativePlacement[7] = topLeftConverted.Y;
                        nativePlacement[8] = bottomRightConverted.X;
                        nativePlacement[9] = bottomRightConverted.Y;

                        value = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Failed parse AutoIMT placement!ex:{0}", e);

                value = false;
                nativePlacement = null;
            }

            return value;
        }
    }

    /// <summary>
    /// Reuses the OB placement and result parsing unchanged; only its name differs.
    /// </summary>
    public class AutoBladderFunction : AutoOBFunction
    {
        public const string Id = "AutoBladderFunction";

        public AutoBladderFunction(IVisual visual):base(visual, Id)
        {
            
        }
    }

    #endregion
}
