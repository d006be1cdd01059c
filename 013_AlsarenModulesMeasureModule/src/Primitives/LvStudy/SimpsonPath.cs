/*
 * Lets the user trace a contour point by point and turns it into a SimpsonPathFeature whose area
 * and centre-line length are reported. OnExecute runs a state machine: a Down while Waiting starts
 * the trace with two identical points, and further Downs add points. Four events fix the spline:
 * pressing near the first point, reaching MaxPointsCount, a Finish action, or snap detection in
 * FinishedIfSmartMove. The next Down then sets the end point and marks the trace Done. State and
 * LvSimpsonStep together decide how each action is handled, and UpdateStatus maps the step onto
 * the item state and active point index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Calculators;


namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    class SimpsonPath : GeoItem<SimpsonPathFeature>
    {
        /// <summary>
        /// Number of horizontal splitters; the LV study calculators size their width arrays with
        /// it.
        /// </summary>
        public const int SplitterCount = 20;
        /// <summary>
        /// Upper bound on points. Once reached, the next Down fixes the spline instead of adding a
        /// point.
        /// </summary>
        public const double MaxPointsCount = 10000;

        /// <summary>
        /// The Down that started the trace. Closing and snap distances are measured from its
        /// physical point, and UpdateStatus clears it once the spline is completed.
        /// </summary>
        protected PointInfo FirstPoint;
        /// <summary>
        /// Becomes true only after the pointer has gone farther than twice the snap threshold from
        /// FirstPoint. A snap back can therefore trigger only after leaving the start.
        /// </summary>
        protected bool IsSmartMove;
        protected LvSimpsonStep LvSimpsonStep;

        public SimpsonPath(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        /// <summary>
        /// Builds a feature with no points and no units, then copies every supplied value into its
        /// Values by key.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var feature = new SimpsonPathFeature(new List<Point>(), this, Alsaren.Infrastructure.Enums.Unit.None, Alsaren.Infrastructure.Enums.Unit.None);
            foreach (var v in values)
            {
                feature.Values[v.Key] = v.Value;
            }

            return feature;
        }

        /// <summary>
        /// Resets the step. A supplied feature makes the item Finished, while a null one leaves it
        /// Waiting for the first Down.
        /// </summary>
        protected override bool OnInitialize(SimpsonPathFeature measuredFeature)
        {
            LvSimpsonStep = LvSimpsonStep.None;
            GeoFeature = measuredFeature;
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;

            CaliperExtension.ShowCaliper();

            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Null input, or any state other than these three, returns false without changes.
            if (args != null && (State == ItemStates.Waiting 
                || State == ItemStates.Running || State == ItemStates.Finished))
            {
                // In Finished state only Down is acted on. It reinitialises, keeping the old
                // feature when AllowRepeatedlyMeasure is set, and drops to Waiting so the block
                // below starts a new trace in the same call.
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Move:
                        case PointAction.Up:
                            return false;

                        case PointAction.Down:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            LvSimpsonStep = LvSimpsonStep.None;
                            break;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Move:
                        case PointAction.Up:
                            return false;

                        case PointAction.Down:   
                            // Both paths leave the feature holding two copies of the press point.
                            // An undo right after this therefore sees two points under 0.001 apart
                            // and clears the whole trace.
                            if (GeoFeature == null)
                            {
                                GeoFeature = new SimpsonPathFeature(new List<Point>() { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                GeoFeature.ClearPoints();
                                GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                                GeoFeature.ActivePointIndex = 0;
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            FirstPoint = args;
                            GeoFeature.HostArea = args.VisualArea;

                            CaliperExtension.HideCaliper();
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // Points from another visual area are ignored while a trace is in progress.
                    if (GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

                    switch (args.Action)
                    {
                        case PointAction.Down:
                            // After the spline is fixed, the next Down sets the end point and
                            // moves the step to Done. UpdateStatus below then makes the item
                            // Finished in the same call.
                            if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                            {
                                GeoFeature.AdjustEndPoint(args.LogicPoint);
                                LvSimpsonStep = LvSimpsonStep.Done;
                                CaliperExtension.ShowCaliper();
                            }
                            else
                            {
                                //此处加入判断闭合轮廓
                                if ((GeoFeature.Points.Count > 3 && Polyline.IsPointsAlmostEqual(FirstPoint.PhyPoint, args.PhyPoint)) || GeoFeature.Points.Count >= MaxPointsCount)
                                {
                                    // 如果当前点与第一个点足够近，就自动闭合轮廓，并且终止所有绘制
                                    LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                    GeoFeature.FixedSpline();
                                }
                                else
                                {
                                    // Otherwise the press adds a vertex. With three or fewer
                                    // points, a press near the start still just adds a point.
                                    GeoFeature.AddPoint(args.LogicPoint);
                                }
                            }
                            break;

                        case PointAction.Move:
                            // Once the spline is fixed, moves drag the end point. Before that,
                            // they move the active point unless snap detection closes the trace.
                            if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                            {
                                GeoFeature.AdjustEndPoint(args.LogicPoint);
                            }
                            else
                            {
                                if (!FinishedIfSmartMove(args))
                                {
                                    GeoFeature.UpdateActivePoint(args.LogicPoint);
                                }
                            }
                            break;

                        case PointAction.Finish:
                            // Finish fixes the spline only with more than three points; otherwise
                            // it is ignored and the trace stays open.
                            if (GeoFeature.Points.Count > 3)
                            {
                                LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                GeoFeature.FixedSpline();
                            }
                            break;
                    }
                }

                // Runs after every accepted action that leaves a feature, so Area and L follow the
                // live trace.
                if (GeoFeature != null)
                {
                    Calculator.Calculate();
                }

                // Any accepted Down leaves the item Running before UpdateStatus, and a Done step
                // then turns it Finished.
                if (args.Action == PointAction.Down)
                {
                    if (State == ItemStates.Waiting || State == ItemStates.Finished)
                    {
                        State = ItemStates.Running;
                    }

                    if (State == ItemStates.Running)
                    {
                        UpdateStatus();
                    }
                }

                // Moves and Finish also refresh the status, so closing by snap or by Finish moves
                // the active index past the last point.
                if (args.Action == PointAction.Move || args.Action == PointAction.Finish)
                {
                    UpdateStatus();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Snap closing is off when AutoSnapThreshold is zero or less. With a threshold of 5, the
        /// pointer must first go beyond 10 from FirstPoint to arm IsSmartMove, and a later move
        /// within 5 closes the trace. Below three points, the flag is reset on each move before the
        /// arming check.
        /// </summary>
        protected virtual bool FinishedIfSmartMove(PointInfo args)
        {
            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
            double length = measureService.Settings.AutoSnapThreshold;

            if (length > 0)
            {
                if (FirstPoint != null)
                {
                    double distance = (FirstPoint.PhyPoint - args.PhyPoint).Length;

                    // 情况一
                    if (GeoFeature.Points.Count < 3)
                    {
                        IsSmartMove = false;
                    }

                    // 情况二
                    if (distance > length * 2 && !IsSmartMove)
                    {
                        IsSmartMove = true;
                    }

                    // 情况三
                    if (distance < length && IsSmartMove)
                    {
                        IsSmartMove = false;

                        LvSimpsonStep = LvSimpsonStep.SplineCompleted;

                        // With more than three points, the last point is dropped and the spline
                        // fixed, leaving the end point for the next Down. Otherwise the active
                        // point is moved onto the first point, the last point is removed and the
                        // trace ends as Done.
                        if (GeoFeature.Points.Count > 3)
                        {
                            GeoFeature.RemovePoint(GeoFeature.Points[GeoFeature.Points.Count - 1]);
                            GeoFeature.FixedSpline();
                        }
                        else
                        {
                            GeoFeature.UpdateActivePoint(GeoFeature.Points[0]);
                            GeoFeature.Points[0].SynchToMainMonitorScreen(GeoFeature.HostArea);
                            GeoFeature.RemovePoint(GeoFeature.Points[GeoFeature.Points.Count - 1]);
                            LvSimpsonStep = LvSimpsonStep.Done;
                            CaliperExtension.ShowCaliper();
                        }

                        // Returning true stops OnExecute from moving the active point for this
                        // move.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only SplineCompleted and Done change anything; other steps leave the state and index as
        /// they are.
        /// </summary>
        protected virtual void UpdateStatus()
        {
            switch (LvSimpsonStep)
            {
                case LvSimpsonStep.SplineCompleted:
                    FirstPoint = null;
                    if (GeoFeature != null)
                    {
                        // Setting the index to the point count puts it one past the last vertex,
                        // so no existing point is active.
                        GeoFeature.ActivePointIndex = GeoFeature.Points.Count;
                    }
                    break;

                case LvSimpsonStep.Done:
                    State = ItemStates.Finished;
                    if (GeoFeature != null)
                    {
                        // -1 leaves no point active on the finished trace.
                        GeoFeature.ActivePointIndex = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Undo works in two ways. A finished trace, a trace holding only its two starting points,
        /// or one whose spline is fixed is cleared entirely. Otherwise the active point moves back
        /// onto the previous vertex, or is removed if it already sits there.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                if (State == ItemStates.Finished)
                {
                    ClearGeometry();
                }
                else if (State == ItemStates.Running)
                {
                    if (GeoFeature.Points.Count == 2 && (GeoFeature.Points[0] - GeoFeature.Points[1]).Length <= 0.001
                        || LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                    {
                        ClearGeometry();
                    }
                    else
                    {
                        // Index 0 has no previous vertex, so nothing is undone in that case.
                        int index = GeoFeature.ActivePointIndex;

                        if (index >= 1)
                        {
                            int previousIndex = index - 1;

                            Point point = GeoFeature.Points[previousIndex];

                            if ((GeoFeature.ActivePoint - point).Length >= 0.001)
                            {
                                GeoFeature.ActivePoint = point;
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
        /// Drops the geometry and feature. The item waits for a new trace only if it is still the
        /// root's selected item; otherwise it becomes Idle.
        /// </summary>
        protected void ClearGeometry()
        {
            GeoFeature.DetachGeometry();
            GeoFeature = null;
            State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
            CaliperExtension.ShowCaliper();
            LvSimpsonStep = LvSimpsonStep.None;
        }

        /// <summary>
        /// Leaving mid-trace finalises it. With more than three points the spline is fixed and the
        /// step set to Done; in every case the item becomes Finished with no active point and
        /// Feature cleared. A trace already Done, or one with no feature or host area, goes to the
        /// base handling.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            if (LvSimpsonStep != LvSimpsonStep.Done && GeoFeature != null && GeoFeature.HostArea != null)
            {
                if (GeoFeature.Points.Count > 3)
                {
                    LvSimpsonStep = LvSimpsonStep.Done;

                    GeoFeature.FixedSpline();
                }

                State = ItemStates.Finished;
                if (GeoFeature != null)
                { 
                    GeoFeature.ActivePointIndex = -1; 
                }

                CaliperExtension.ShowCaliper();
                Feature = null;
            }
            else
            {
                base.OnDeActivate();
            }
        }

        /// <summary>
        /// Throws ArgumentException for a null meta or another base type, then attaches
        /// SimpsonPathCal.
        /// </summary>
        internal static SimpsonPath Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonPath)
            {
                throw new ArgumentException();
            }

            var item = new SimpsonPath(meta, parent);
            item.Calculator = new SimpsonPathCal(item);
            return item;
        }

        /// <summary>
        /// Writes Area in cm2 and the centre-line length L in cm, each only if that output item
        /// exists.
        /// </summary>
        internal class SimpsonPathCal : Calculator<SimpsonPath>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new string[] { "LvEdv", "Area", "L" };
                }
            }

            public SimpsonPathCal(SimpsonPath item) : base(item) { }

            public SimpsonPathCal() { }

            protected override void OnCalculate()
            {
                // Nothing is updated while no trace exists.
                var nlplPath = RefItem.GeoFeature as SimpsonPathFeature;

                if (nlplPath != null)
                {
                    // Update value
                    OutputItem item = Outputs.TryGetItem("Area");

                    if (item != null)
                    {
                        RefItem.Feature.UpdateValue(item, RoundValue(nlplPath.Area), Alsaren.Infrastructure.Enums.Unit.cm2, true);
                    }

                    // Update value
                    item = Outputs.TryGetItem("L");

                    if (item != null)
                    {
                        RefItem.Feature.UpdateValue(item, RoundValue(nlplPath.CenterLineLength), Alsaren.Infrastructure.Enums.Unit.cm, true);
                    }
                }
            }
        }
    }
}
