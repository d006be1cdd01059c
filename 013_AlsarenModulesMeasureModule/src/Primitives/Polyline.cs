/*
 * Turns mouse events into a polyline or polygon measurement and computes its results. Polyline
 * reads closedness, spline tension, a point limit and auto-snap from metadata arguments, then runs
 * a Waiting, Running, Finished state machine over a PolyLineFeature: the first click places a
 * fixed point plus an active point that follows the mouse, each later click fixes the active point
 * and adds a new one, and the shape ends by snapping back to the first point, a closing click near
 * it, the point limit or a double-click. After each handled event the calculator recomputes area
 * and perimeter or curve length, over straight edges or a sampled spline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Collections;
using System.Windows.Media;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Polyline : GeoItem<PolyLineFeature>
    {
        protected static readonly string IsClosedKey = "IsClosed";
        internal static readonly string SplineTensionKey = "SplineTension";
        protected static readonly string IsAutoSnapKey = "IsAutoSnap";
        protected readonly string MaxPointsCountKey = "MaxPointsCount";

        /// <summary>
        /// Arms auto-snap: it is set once the pointer has been more than twice the snap threshold
        /// away from the first point, and closing happens only while it is set.
        /// </summary>
        protected bool IsSmartMove = false;
        /// <summary>
        /// The click that started the current shape; used by the snap and close tests and cleared
        /// when the shape finishes.
        /// </summary>
        protected PointInfo FirstPoint;
        private PointInfo _lastPoint;
        /// <summary>
        /// Closedness from the metadata, restored at the start of each new shape because auto-snap
        /// can switch IsClosed to true.
        /// </summary>
        protected bool InitialClosed;

        public bool IsClosed { get; protected set; }
        public double MaxPointsCount { get; protected set; }
        public double SplineTension { get; protected set; }
        public bool IsAutoSnap { get; protected set; }

        public Polyline(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            var param = meta.Args.TryGetItem(IsClosedKey);
            // Only the text true in any letter case enables closing; a missing or different value
            // leaves the shape open.
            IsClosed = param != null && string.Equals(param.Value, "true", System.StringComparison.OrdinalIgnoreCase);
            InitialClosed = IsClosed;
            var splineTensionParam = meta.Args.TryGetItem(SplineTensionKey);
            double splineTension = 0;
            if (splineTensionParam != null)
            {
                // Parsed with invariant culture so a decimal point works in any locale; on a
                // failed parse TryParse writes 0, which means straight edges.
                double.TryParse(splineTensionParam.Value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out splineTension);
            }
            SplineTension = splineTension;

            var maxPointsCountParam = meta.Args.TryGetItem(MaxPointsCountKey);
            // int.MaxValue stands for no limit when the key is absent; if the key is present but
            // not an integer, TryParse writes 0 instead.
            int maxPointsCount = int.MaxValue;
            if (maxPointsCountParam != null)
            {
                int.TryParse(maxPointsCountParam.Value, out maxPointsCount);
            }
            MaxPointsCount = maxPointsCount;
            var isAutoSnapParam = meta.Args.TryGetItem(IsAutoSnapKey);
            IsAutoSnap = isAutoSnapParam != null && string.Equals(isAutoSnapParam.Value, "true", System.StringComparison.OrdinalIgnoreCase);
        }

        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            // A supplied feature makes the item already finished; without one it waits for the
            // first click.
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Null arguments and any state other than these three are rejected with false.
            if (args != null && ( (State == ItemStates.Waiting || State == ItemStates.Running) || State == ItemStates.Finished ) )
            {
                bool finished = false;
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.MouseMove:
                        case PointAction.MouseUp:
                            return false;
                        // A click on a finished shape starts a new one: the feature's closedness
                        // is reset, the item is reinitialised keeping the old feature only when
                        // AllowRepeatedlyMeasure is set, and the state drops to Waiting so the
                        // Waiting branch below handles this same click.
                        case PointAction.MouseDown:
                            GeoFeature.IsClosed = InitialClosed;
                            Initialize (AllowRepeatedlyMeasure?GeoFeature:null);
                            State = ItemStates.Waiting;
                            break;
                    }
                }
                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.MouseMove:
                        case PointAction.MouseUp:
                            return false;
                        case PointAction.MouseDown:
                            // A new feature is built when none exists or the click's units differ
                            // from the stored ones; otherwise the existing one is emptied and
                            // reused. Either way it ends with two copies of the click point: the
                            // fixed first vertex and the active point that follows the mouse.
                            if ( GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit )
                            {
                                // Reset before construction because the PolyLineFeature
                                // constructor copies IsClosed from this item.
                                IsClosed = InitialClosed;
                                GeoFeature = new PolyLineFeature(new List<Point>() { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                GeoFeature.ClearPoints();
                                GeoFeature.ActivePointIndex = 0;
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            FirstPoint = args;
                            _lastPoint = args;
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // Events from a visual area other than the one the shape started in are
                    // ignored.
                    if (GeoFeature.HostArea != args.VisualArea) return false;
                    switch (args.Action)
                    {
                        case PointAction.MouseDown:
                            // A closed shape ends without adding a vertex when a click lands
                            // within the snap threshold of the first point and more than three
                            // points exist.
                            if (IsClosed && GeoFeature.Points.Count > 3 && IsPointsAlmostEqual(FirstPoint.PhyPoint, args.PhyPoint))
                            {// 双击可能导致第三个点与第一个重复
                                finished = true;
                            }
                            else if (GeoFeature.Points.Count >= MaxPointsCount)
                            {
                                finished = true;
                            }
                            else
                            {
                                // The active point stays where the last move left it, and the new
                                // point becomes the active one that follows the mouse.
                                GeoFeature.AddPoint(args.LogicPoint);
                                _lastPoint = args;
                            }
                            break;
                        case PointAction.MouseMove:
                            {
                                var service = ServiceManager.Instance.GetService<IMeasureService>();
                                // Distances here are physical; auto-snap is off when the threshold
                                // is zero or negative.
                                var autoSnapThreshold = service.Settings.AutoSnapThreshold;

                                if (IsAutoSnap && autoSnapThreshold > 0)
                                {
                                    if (FirstPoint != null)
                                    {
                                        double length = (FirstPoint.PhyPoint - args.PhyPoint).Length;
                                        // With fewer than three points the snap is disarmed, so a
                                        // shape cannot close onto its first segment.
                                        if (GeoFeature.Points.Count < 3)
                                        {
                                            IsSmartMove = false;
                                        }

                                        // Example with a threshold of 10: the pointer must first
                                        // go beyond 20 from the first point to arm, then come back
                                        // under 10 to close; between 10 and 20 nothing changes.
                                        if (length > autoSnapThreshold * 2 && !IsSmartMove)
                                        {
                                            IsSmartMove = true;
                                        }
                                        if (length < autoSnapThreshold && IsSmartMove)
                                        {
                                            // Snapping closes both the item and the feature, marks
                                            // the shape finished and puts the active point onto
                                            // the first vertex; the break skips the
                                            // follow-the-pointer assignment below.
                                            IsClosed = true;
                                            GeoFeature.IsClosed = true;
                                            IsSmartMove = false;
                                            finished = true;
                                            GeoFeature.ActivePoint = GeoFeature.Points[0];
                                            GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                                            break;
                                        }
                                    }
                                }                               
                                GeoFeature.ActivePoint = args.LogicPoint;
                            }
                            break;
                        case PointAction.DoubleClick:
                            // 避免误双击
                            if (GeoFeature.Points.Count > 3)
                            {
                                finished = true;
                            }
                            break;
                    }
                }

                // Results are recomputed after every handled event, so values track the active
                // point while drawing.
                if (GeoFeature != null) Calculator.Calculate();

                if (args.Action == PointAction.MouseDown)
                {
                    // Any handled click leaves the item Running, including the first click coming
                    // from Waiting; a click that set finished then moves it straight to Finished,
                    // clears FirstPoint and sets ActivePointIndex to -1 so no vertex is active.
                    if (State == ItemStates.Waiting || State == ItemStates.Finished) State = ItemStates.Running;
                    if (State == ItemStates.Running && finished)
                    {
                        State = ItemStates.Finished;
                        FirstPoint = null;
						if(GeoFeature!=null) GeoFeature.ActivePointIndex = - 1;
                    }
                }
                // A snap on a move and a double-click finish through the same path; a move or
                // double-click that did not finish changes no state.
                if (args.Action == PointAction.MouseMove || args.Action == PointAction.DoubleClick)
                {
                    if (State == ItemStates.Running & finished)
                    {
                        State = ItemStates.Finished;
                        FirstPoint = null;
						if(GeoFeature!=null) GeoFeature.ActivePointIndex = - 1;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Undoes one drawing step, or the whole shape once it is finished.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                // A finished shape is discarded entirely; the item waits for a new click only if
                // it is still the selected one, otherwise it goes idle.
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // Two nearly coincident points mean only the first click was made, so undoing
                    // it discards the feature as well.
                    if (GeoFeature.Points.Count == 2 && (GeoFeature.Points[0] - GeoFeature.Points[1]).Length <= 0.001)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    }
                    else
                    {
                        // Undo works in two stages on the active point: if it sits away from the
                        // previous vertex it is pulled onto it, and if it already sits there it is
                        // removed. Example: [A, B, P] becomes [A, B, B], then [A, B] with B
                        // active.
                        int pointIndex = GeoFeature.ActivePointIndex;
                        if (pointIndex >= 1)
                        {
                            int v = pointIndex - 1;
                            var tmp = GeoFeature.Points[v];
                            //解决鼠标左键双击问题
                            bool moveFlag = (GeoFeature.ActivePoint - tmp).Length >= 0.001;
                            if (moveFlag)
                            {
                                GeoFeature.ActivePoint = tmp;
                            }
                            else
                            {
                                GeoFeature.RemovePoint(GeoFeature.ActivePoint);
                            }
                            GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the auto-snap threshold as radius with a strict comparison, so a threshold of zero
        /// never matches.
        /// </summary>
        internal static bool IsPointsAlmostEqual(Point pt1, Point pt2)
        {
            var service = ServiceManager.Instance.GetService<IMeasureService>();
            double length = (pt1-pt2).Length;
            var radii = service.Settings.AutoSnapThreshold;
            return length < radii;
        }

        internal static Polyline CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            // The arguments are added at Root priority before construction because the constructor
            // reads them; the spline variant below differs only by a tension of 0.5.
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));

            var polyline = new Polyline(meta, parent);
            polyline.Calculator = new AreaPerimeterCal(polyline);
            return polyline;
        }

        internal static Polyline CreateAreaPerimeterSpline(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(SplineTensionKey, "0.5", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var polyline = new Polyline(meta, parent);
            polyline.Calculator = new AreaPerimeterCal(polyline);
            return polyline;
        }

        internal static Polyline CreateCurveLength(ItemMeta meta, IMeasureItem parent)
        {
            // Open curves follow the same pattern with IsClosed false and a length calculator
            // instead of area and perimeter.
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));

            var polyline = new Polyline(meta, parent);
            polyline.Calculator = new CurveLengthCal(polyline);
            return polyline;
        }

        internal static Polyline CreateCurveLengthSpline(ItemMeta meta, IMeasureItem parent)
        {
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(SplineTensionKey, "0.5", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var polyline = new Polyline(meta, parent);
            polyline.Calculator = new CurveLengthCal(polyline);
            return polyline;
        }

        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // The feature is built from stored values only: it has no vertices and default units,
            // and each value is copied by key.
            var feature = new PolyLineFeature(Enumerable.Empty<Point>(), this, default(Unit), default(Unit));
            foreach (var value in values)
            {
                feature.Values[value.Key] = value.Value;
            }
            return feature;
        }

        #region Calculators

        internal class AreaPerimeterCal : AreaPerimeterCalBase<Polyline>
        {
            public AreaPerimeterCal(Polyline polyline)
                : base(polyline)
            {
            }

            internal AreaPerimeterCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    // Old values are cleared before recomputing.
                    RefItem.GeoFeature.Values.Clear();
                    float area, perimeter;

                    // Any non-zero tension, positive or negative, selects the sampled spline with
                    // a 0.25 step; zero uses the raw vertices.
                    if (Math.Abs(RefItem.GeoFeature.SplineTension - 0) > 0)
                    {
                        CreateSpline(RefItem.GeoFeature.Points, RefItem.GeoFeature.SplineTension, null, RefItem.GeoFeature.IsClosed, 0.25, out perimeter, out area);
                    }
                    else
                    {
                        area = Area(RefItem.GeoFeature.Points);
                        perimeter = Perimeter(RefItem.GeoFeature.Points);
                    }
                    // Outputs are matched by name; both round to the primary output's digit count,
                    // and area is reported in cm2 only when the x unit is cm, otherwise in logical
                    // square units.
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "Area"))
                        {
                            RefItem.GeoFeature.UpdateValue(output, RoundValue(area, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit == Unit.cm ? Unit.cm2 : Unit.LOGICAL_SQUARE, true);
                        }
                        else if (string.Equals(output.Name, "Perimeter"))
                        {
                            RefItem.GeoFeature.UpdateValue(output, RoundValue(perimeter, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit, true);
                        }
                    }
                }
            }

            /// <summary>
            /// Fan triangulation from the first vertex: each term is twice the signed area of
            /// triangle (p0, pi, pi+1), the sum is halved and its sign dropped, so winding
            /// direction does not matter. Example: the unit square (0,0),(1,0),(1,1),(0,1) gives
            /// terms 1 and 1, so area 1. Fewer than three points give 0.
            /// </summary>
            internal static float Area(IReadableList<Point> points)
            {
                if (points == null || points.Count <= 0) return 0;

                double root = 0;
                var x1 = points[0].X; var y1 = points[0].Y;
                for (int i = 1; i < points.Count - 1; i++)
                {
                    var x2 = points[i].X;
                    var y2 = points[i].Y;
                    var x3 = points[i + 1].X;
                    var y3 = points[i + 1].Y;
                    root += x1 * y2 - y1 * x2 + y1 * x3 - x1 * y3 + x2 * y3 - x3 * y2;
                }
                return (float)Math.Abs(-root / 2d);
            }

            /// <summary>
            /// Sums distances between consecutive points only, with no edge from the last point
            /// back to the first; fewer than two points give 0.
            /// </summary>
            internal static float Perimeter(IReadableList<Point> points)
            {
                if (points.Count < 2) return 0;
                double length = 0;
                for (int i = 1; i < points.Count; ++i)
                    length += (points[i] - points[i - 1]).Length;
                return (float)length;
            }

            /// <summary>
            /// Samples a spline through the points into splinePoints, returning the summed sampled
            /// length and the area of the sampled polygon; false means fewer than two usable
            /// points.
            /// </summary>
            internal static bool CreateSpline(IReadableList<Point> sourcePoints, double tension, DoubleCollection tensions, bool isClosed, double tolerance, out float length, out float area)
            {
                length = 0;
                area = 0;
                if (sourcePoints == null || sourcePoints.Count <= 0) return false;

                var splinePoints = new NotificationList<Point>();
                if (sourcePoints.Count < 2) return false;

                var srcPoints = new PointCollection();
                foreach (var item in sourcePoints)
                {
                    srcPoints.Add(item);
                }

                // A last point within 0.005 of the one before is dropped, which removes an active
                // point resting on the last vertex.
                if ((srcPoints[srcPoints.Count - 1] - srcPoints[srcPoints.Count - 2]).Length < 0.005)
                {
                    srcPoints.RemoveAt(srcPoints.Count - 1);
                }
                if (srcPoints.Count < 2) return false;
                // With two points, an open curve is one segment whose missing neighbours are the
                // endpoints themselves; a closed one goes there and back through two segments.
                if (srcPoints.Count == 2)
                {
                    if (!isClosed)
                    {
                        length += Segment(splinePoints, srcPoints[0], srcPoints[0], srcPoints[1], srcPoints[1], tension, tension, tolerance);
                    }
                    else
                    {
                        length += Segment(splinePoints, srcPoints[1], srcPoints[0], srcPoints[1], srcPoints[0], tension, tension, tolerance);
                        length += Segment(splinePoints, srcPoints[0], srcPoints[1], srcPoints[0], srcPoints[1], tension, tension, tolerance);
                    }
                }
                else
                {
                    // Per-point tensions, when given, are reused cyclically; the calls in this
                    // class pass null.
                    var customTension = tensions != null && tensions.Count > 0;
                    for (int i = 0; i < srcPoints.Count; ++i)
                    {
                        var t1 = customTension ? tensions[i % tensions.Count] : tension;
                        var t2 = customTension ? tensions[(i + 1) % tensions.Count] : tension;
                        // Segment i runs from point i to i+1 with points i-1 and i+2 as
                        // neighbours; at open ends the endpoint stands in for the missing
                        // neighbour, and when closed the index wraps.
                        if (i == 0)
                        {
                            length += Segment(splinePoints, isClosed ? srcPoints[srcPoints.Count - 1] : srcPoints[0], srcPoints[0], srcPoints[1], srcPoints[2], t1, t2, tolerance);
                        }
                        else if (i == srcPoints.Count - 2)
                        {
                            length += Segment(splinePoints, srcPoints[i - 1], srcPoints[i], srcPoints[i + 1], isClosed ? srcPoints[0] : srcPoints[i + 1], t1, t2, tolerance);
                        }
                        else if (i == srcPoints.Count - 1)
                        {
                            // The last index adds the closing segment back to the first point only
                            // for a closed shape.
                            if (isClosed)
                            {
                                length += Segment(splinePoints, srcPoints[i - 1], srcPoints[i], srcPoints[0], srcPoints[1], t1, t2, tolerance);
                            }
                            //else... nothing
                        }
                        else
                        {
                            length += Segment(splinePoints, srcPoints[i - 1], srcPoints[i], srcPoints[i + 1], srcPoints[i + 2], t1, t2, tolerance);
                        }
                    }
                }
                area = Area(splinePoints);
                return true;
            }

            /// <summary>
            /// Evaluates one cubic Hermite segment a·t³ + b·t² + c·t + pt1 whose start and end
            /// tangents are t1·(pt2 − pt0) and t2·(pt3 − pt1), so t = 0 gives pt1 and t = 1 gives
            /// pt2.
            /// </summary>
            internal static float Segment(IList<Point> points, Point pt0, Point pt1, Point pt2, Point pt3, double t1, double t2, double tolerance)
            {
                double length = 0;
                double cx = t1 * (pt2.X - pt0.X);
                double cy = t1 * (pt2.Y - pt0.Y);
                double dx = t2 * (pt3.X - pt1.X);
                double dy = t2 * (pt3.Y - pt1.Y);
                double ax = cx + dx + 2 * pt1.X - 2 * pt2.X;
                double ay = cy + dy + 2 * pt1.Y - 2 * pt2.Y;
                double bx = -2 * cx - dx - 3 * pt1.X + 3 * pt2.X;
                double by = -2 * cy - dy - 3 * pt1.Y + 3 * pt2.Y;
                double tmpx = cx;
                double tmpy = cy;
                double tmpx2 = pt1.X;
                double tmpy2 = pt1.Y;
                // The sample count is the Manhattan distance from pt1 to pt2 divided by the
                // tolerance, truncated; samples j = 1 to num−1 use t = j/(num−1), so pt1 is not
                // appended and the last sample is pt2. Example: pt1 (0,0), pt2 (1,0), tolerance
                // 0.25 gives num 4 and samples at t = 1/3, 2/3 and 1. A num below 2 appends
                // nothing and adds no length.
                var num = (int)((Math.Abs(pt1.X - pt2.X) + Math.Abs(pt1.Y - pt2.Y)) / tolerance);
                for (int j = 1; j < num; ++j)
                {
                    double t = j / (double)(num - 1);
                    var pt = new Point(ax * t * t * t + bx * t * t + tmpx * t + tmpx2, ay * t * t * t + by * t * t + tmpy * t + tmpy2);
                    if (j == 1)
                    {
                        // The first sample is measured from pt1, later ones from the previous
                        // sample just appended.
                        length += (pt - pt1).Length;
                    }
                    else
                    {
                        length += (pt - points[points.Count - 1]).Length;
                    }
                    points.Add(pt);
                }
                return (float)length;
            }
        }

        internal class CurveLengthCal : Calculator<Polyline>
        {
            /// <summary>
            /// Only a Distance output is supported.
            /// </summary>
            protected internal override string[] SupportedOutputKeys { get { return new string[] { "Distance" }; } }

            public CurveLengthCal(Polyline polyline)
                : base(polyline)
            {
            }

            internal CurveLengthCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    float area, length;

                    // Spline length for non-zero tension, including the closing segment when the
                    // feature is closed; otherwise the straight open path length.
                    if ( Math.Abs ( RefItem.GeoFeature.SplineTension - 0 ) > 0 )
                    {
                        Polyline.AreaPerimeterCal.CreateSpline(RefItem.GeoFeature.Points, RefItem.GeoFeature.SplineTension, null, RefItem.GeoFeature.IsClosed, 0.25, out length, out area);
                    }
                    else
                    {
                        length = AreaPerimeterCal.Perimeter(RefItem.GeoFeature.Points);
                    }

                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(length, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.XUnit, true);
                }
            }
            
        }
        #endregion
    }
}
