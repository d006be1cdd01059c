/*
 * Two pointer-driven measurement items build a SimpsonPathFeature on one visual area. The manual
 * trace starts with a click, lays down path points as the pointer moves, fixes the spline with a
 * second click and sets the end point with a third. The auto trace takes left and right points
 * from clicks and passes them to the host's "AutoEFFunction", whose returned geometry seeds the
 * spline. That spline is then edited by click and move pairs and finished by a double click. In
 * both items OnExecute advances State and LvSimpsonStep, and Calculator.Calculate runs whenever a
 * feature exists; OnUnExecuteOneStep either discards the feature or removes the latest input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Models.Base;
using Alsaren.Models.AdditionalFeatures.AutoMeasure;

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    class SimpsonTrace : SimpsonPath
    {
        public SimpsonTrace(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent) { }

        protected override bool OnExecute(PointInfo args)
        {
            // Only the Waiting, Running and Finished states accept input; a null event or any
            // other state rejects it with false.
            if (args == null || 
                (State != ItemStates.Waiting && State != ItemStates.Running && State != ItemStates.Finished))
                return false;
            // A click on a finished trace restarts it. Initialize receives the old feature only
            // when AllowRepeatedlyMeasure is set, and State drops to Waiting so that the same
            // click falls into the Waiting branch and starts a new path. Moves and context-menu
            // events are rejected.
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.ContextMenu:
                        return false;

                    case PointAction.SingleClick:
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
                    case PointAction.ContextMenu:
                        return false;

                    case PointAction.SingleClick:
                        // The existing feature is reused only when its axis units match the
                        // click's units; otherwise a new feature is built with the click's units.
                        if (GeoFeature != null && GeoFeature.XUnit == args.XUnit && GeoFeature.YUnit == args.YUnit)
                        {
                            GeoFeature.ClearPoints();
                            GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                            GeoFeature.ActivePointIndex = 0;
                            // The click point is added twice, which matches the two-point list
                            // given to a new feature, so either path starts with two entries at
                            // the click location.
                            GeoFeature.AddPoint(args.LogicPoint);
                            GeoFeature.AddPoint(args.LogicPoint);
                        }
                        else
                        {
                            GeoFeature = new SimpsonPathFeature(new List<Point> { args.LogicPoint, args.LogicPoint },
                                this, args.XUnit, args.YUnit);
                        }
                        FirstPoint = args;
                        GeoFeature.HostArea = args.VisualArea;
                        
                        // The caliper stays hidden while tracing and is shown again once the end
                        // point is set or the trace is undone.
                        CaliperExtension.HideCaliper();
                        break;
                }
            }
            else if (State == ItemStates.Running)
            {
                // Events from a visual area other than the one the trace started on are ignored.
                if (GeoFeature.HostArea != args.VisualArea)
                    return false;
                switch (args.Action)
                {
                    case PointAction.SingleClick:
                        {
                            // The first click while Running fixes the spline (SplineCompleted) and
                            // the next click places the end point (Done). UpdateStatus, run after
                            // this switch, turns Done into the Finished state.
                            if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                            {
                                GeoFeature.AdjustEndPoint(args.LogicPoint);
                                LvSimpsonStep = LvSimpsonStep.Done;
                                CaliperExtension.ShowCaliper();
                            }
                            else
                            {
                                LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                GeoFeature.FixedSpline();
                            }
                        }
                        break;

                    case PointAction.Move:
                        {
                            // Before the spline is fixed, each move appends a point, unless
                            // FinishedIfSmartMove returns true. After it is fixed, moves only drag
                            // the end point.
                            if (LvSimpsonStep == LvSimpsonStep.SplineCompleted)
                            {
                                GeoFeature.AdjustEndPoint(args.LogicPoint);
                            }
                            else
                            {
                                if (!FinishedIfSmartMove(args))
                                {
                                    GeoFeature.AddPoint(args.LogicPoint);
                                    GeoFeature.ActivePointIndex = 1;
                                }
                            }
                        }
                        break;
                }
            }
            
            // The measurement is recalculated after every accepted event that leaves a feature in
            // place.
            if (GeoFeature != null)
                Calculator.Calculate();

            // A click that started the trace moves State from Waiting to Running. A click during
            // Running lets UpdateStatus apply the step that was just set.
            if (args.Action == PointAction.SingleClick)
            {
                if (State == ItemStates.Waiting || State == ItemStates.Finished)
                {
                    State = ItemStates.Running;
                }

                else if (State == ItemStates.Running)
                {
                    UpdateStatus();
                }
            }

            // Moves during Running also go through UpdateStatus, so an end-point drag keeps the
            // SplineCompleted index settings.
            if (args.Action == PointAction.Move)
            {
                if (State == ItemStates.Running)
                {
                    UpdateStatus();
                }
            }

            return true;
        }

        protected override void OnUnExecuteOneStep()
        {
            // Undo does nothing when no feature exists.
            if (GeoFeature == null) return;
            // Once the trace is finished or the spline is fixed, a single undo discards the whole
            // feature. The item returns to Waiting if it is still the selected item, or to Idle
            // otherwise, and the caliper is restored.
            if (State == ItemStates.Finished || LvSimpsonStep == LvSimpsonStep.SplineCompleted)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
                LvSimpsonStep = LvSimpsonStep.None;
            }
            else if (State == ItemStates.Running)
            {
                // While points are still being traced, each undo removes the last ten points. With
                // ten or fewer left, the feature is discarded instead. For example, 25 points
                // become 15, then 5, and the next undo drops the path.
                if (GeoFeature.Points.Count <= 10)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    CaliperExtension.ShowCaliper();
                }
                else
                {
                    for (int i = 10; i > 0; i--)
                        GeoFeature.RemovePoint(GeoFeature.Points.Last());
                    // The new last point becomes active and is passed to SynchToMainMonitorScreen
                    // with the host area.
                    GeoFeature.ActivePoint = GeoFeature.Points.Last();
                    GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                }
            }
        }

        /// <summary>
        /// UpdateStatus maps the current step onto the item and feature. SplineCompleted clears
        /// FirstPoint and sets the active index to 2. Done marks the item Finished and sets the
        /// index to -1. Other steps change nothing.
        /// </summary>
        protected override void UpdateStatus()
        {
            switch (LvSimpsonStep)
            {
                case LvSimpsonStep.SplineCompleted:
                    FirstPoint = null;
                    if (GeoFeature != null)
                        GeoFeature.ActivePointIndex = 2;
                    break;

                case LvSimpsonStep.Done:
                    State = ItemStates.Finished;
                    if (GeoFeature != null)
                        GeoFeature.ActivePointIndex = -1;
                    break;
            }
        }
       
        /// <summary>
        /// Hides the base Create. It throws ArgumentException on a null meta or on a base type
        /// other than SimpsonTrace, and attaches the SimpsonPathCal that OnExecute calls.
        /// </summary>
        internal static new SimpsonTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonTrace)
                throw new ArgumentException();
            var trace = new SimpsonTrace(meta, parent);
            trace.Calculator = new SimpsonPathCal(trace);
            return trace;
        }
    }

    class SimpsonAutoTrace : SimpsonPath
    {
        public SimpsonAutoTrace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent) { }

        protected override bool OnExecute(PointInfo args)
        {
            if (args == null || 
                (State != ItemStates.Waiting && State != ItemStates.Running && State != ItemStates.Finished))
                return false;
            // Restarting after a finished trace works the same way as in the manual trace.
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.ContextMenu:
                        return false;

                    case PointAction.SingleClick:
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
                    case PointAction.ContextMenu:
                        return false;

                    case PointAction.SingleClick:
                        // A reused feature has its points, anchors and MovablePointsInfo reset. A
                        // new feature starts with an empty point list. In both cases the starting
                        // click becomes LeftPoint, and this branch switches to Running itself.
                        if (GeoFeature != null && GeoFeature.XUnit == args.XUnit && GeoFeature.YUnit == args.YUnit)
                        {
                            GeoFeature.ClearPoints();
                            GeoFeature.CenterLineMovablePoint = PointExtension.Empty;
                            GeoFeature.ApexPoint = PointExtension.Empty;
                            GeoFeature.RightPoint = PointExtension.Empty;
                            GeoFeature.LeftPoint = args.LogicPoint;
                            GeoFeature.MoveBasedPoint = PointExtension.Empty;
                            GeoFeature.MovablePointsInfo = new MovablePointsInfo();
                        }
                        else
                        {
                            GeoFeature = new SimpsonPathFeature(new List<Point>(),
                                this, args.XUnit, args.YUnit);
                            GeoFeature.LeftPoint = args.LogicPoint;
                        }
                        FirstPoint = args;
                        GeoFeature.HostArea = args.VisualArea;
                        State = ItemStates.Running;
                        break;
                }
            }
            else if (State == ItemStates.Running)
            {
                if (GeoFeature.HostArea != args.VisualArea)
                    return false;
                switch (args.Action)
                {
                    case PointAction.SingleClick:
                        {
                            // Clicks fill LeftPoint and then RightPoint. Because LeftPoint is
                            // already set by the starting click, the first click while Running
                            // normally sets RightPoint. Once both are set, the step decides what
                            // the click does.
                            if (GeoFeature.LeftPoint.IsEmpty())
                            {
                                GeoFeature.LeftPoint = args.LogicPoint;
                            }
                            else if (GeoFeature.RightPoint.IsEmpty())
                            {
                                GeoFeature.RightPoint = args.LogicPoint;
                            }
                            if (!GeoFeature.RightPoint.IsEmpty() && !GeoFeature.LeftPoint.IsEmpty())
                            {
                                if (LvSimpsonStep == LvSimpsonStep.None)
                                {
                                    // If the function is missing, or its result fails the checks
                                    // below, the step stays None. The next click then retries with
                                    // the same two points, because neither point is overwritten.
                                    var calculator = GeoFeature.HostArea.OriginalVisual.SupportedFunctions
                                        .TryGetItem("AutoEFFunction") as AutoEFFunction;
                                    if (calculator != null)
                                    {
                                        var input = new AutoMeasurePlacement(GeoFeature.HostArea, 
                                            Alsaren.DataManager.Infrastructure.RecordParams.eAutoEFTracePoints,
                                            new Point[] { GeoFeature.LeftPoint, GeoFeature.RightPoint });
                                        var rst = calculator.Calculate(input);
                                        // The result is accepted only with exactly two geometries:
                                        // the first holds exactly one point, used as the end
                                        // point, and the second holds more than three points, used
                                        // as the path. For example, a path geometry of 3 points is
                                        // rejected.
                                        if (rst != null && rst.Values != null && rst.Geometries != null &&
                                            rst.Geometries.Count == 2 &&
                                            rst.Geometries[0].Points != null && rst.Geometries[0].Points.Length == 1 &&
                                            rst.Geometries[1].Points != null && rst.Geometries[1].Points.Length > 3)
                                        {
                                            // The points are replaced inside the scope returned by
                                            // LockOnPointsChanged, and FixedSpline runs after that
                                            // scope is disposed.
                                            using (GeoFeature.LockOnPointsChanged())
                                            {
                                                GeoFeature.ClearPoints();
                                                foreach (Point item in rst.Geometries[1].Points)
                                                    GeoFeature.AddPoint(item);
                                            }
                                            GeoFeature.FixedSpline();
                                            GeoFeature.AdjustEndPoint(rst.Geometries[0].Points[0]);
                                            // After the end point is sent to
                                            // SynchToMainMonitorScreen, the step becomes
                                            // SplineBeginEdit, which enables control-point
                                            // editing.
                                            rst.Geometries[0].Points[0].SynchToMainMonitorScreen(GeoFeature.HostArea);
                                            LvSimpsonStep = LvSimpsonStep.SplineBeginEdit;
                                        }
                                    }
                                }
                                else if (LvSimpsonStep == LvSimpsonStep.SplineBeginEdit)
                                {
                                    // Editing alternates between two steps. In SplineBeginEdit a
                                    // click chooses a control point and moves to SplineEditing. In
                                    // SplineEditing a click commits that point, resets
                                    // MovablePointsInfo and returns to SplineBeginEdit.
                                    GeoFeature.ChooseControlPoint(args.LogicPoint);
                                    GeoFeature.FixedSpline();
                                    LvSimpsonStep = LvSimpsonStep.SplineEditing;
                                }
                                else if (LvSimpsonStep == LvSimpsonStep.SplineEditing)
                                {
                                    GeoFeature.UpdateControlPoints(args.LogicPoint);
                                    GeoFeature.FixedSpline();
                                    GeoFeature.MovablePointsInfo = new MovablePointsInfo();
                                    LvSimpsonStep = LvSimpsonStep.SplineBeginEdit;
                                }
                            }
                        }
                        break;

                    case PointAction.Move:
                        // Moves in SplineBeginEdit choose the control point again, and moves in
                        // SplineEditing drag it and rebuild the spline. Moves in other steps do
                        // nothing.
                        if (LvSimpsonStep == LvSimpsonStep.SplineBeginEdit)
                        {
                            GeoFeature.ChooseControlPoint(args.LogicPoint);
                        }
                        if (LvSimpsonStep == LvSimpsonStep.SplineEditing)
                        {
                            GeoFeature.UpdateControlPoints(args.LogicPoint);
                            GeoFeature.FixedSpline();
                        }
                        break;

                    case PointAction.DoubleClick:
                        {
                            // A double click finishes the trace only when the path has more than
                            // three points. It applies one final control-point update, passes
                            // through SplineCompleted to Done, marks the item Finished, and clears
                            // the anchors and MovablePointsInfo.
                            if (GeoFeature.Points.Count > 3)
                            {
                                LvSimpsonStep = LvSimpsonStep.SplineCompleted;
                                GeoFeature.UpdateControlPoints(args.LogicPoint);
                                GeoFeature.FixedSpline();
                                LvSimpsonStep = LvSimpsonStep.Done;
                                State = ItemStates.Finished;
                                GeoFeature.LeftPoint = PointExtension.Empty;
                                GeoFeature.RightPoint = PointExtension.Empty;
                                GeoFeature.ApexPoint = PointExtension.Empty;
                                GeoFeature.MoveBasedPoint = PointExtension.Empty;
                                GeoFeature.MovablePointsInfo = null;
                            }
                        }
                        break;
                }
            }
            // The measurement is recalculated whenever a feature exists, including after rejected
            // API results.
            if (GeoFeature != null)
                Calculator.Calculate();
            return true;
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature == null) return;
            // Once a spline exists, whether completed or being edited, a single undo discards the
            // whole feature and resets the item to Waiting or Idle, depending on selection.
            if (State == ItemStates.Finished || LvSimpsonStep == LvSimpsonStep.SplineCompleted
                || LvSimpsonStep == LvSimpsonStep.SplineBeginEdit || LvSimpsonStep == LvSimpsonStep.SplineEditing)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                LvSimpsonStep = LvSimpsonStep.None;
            }
            else if (State == ItemStates.Running)
            {
                // Before a spline exists, each undo clears one anchor, taking the most recently
                // filled one first in the order ApexPoint, RightPoint, LeftPoint.
                if (!GeoFeature.ApexPoint.IsEmpty())
                {
                    GeoFeature.ApexPoint = PointExtension.Empty;
                }
                else if (!GeoFeature.RightPoint.IsEmpty())
                {
                    GeoFeature.RightPoint = PointExtension.Empty;
                }
                else if (!GeoFeature.LeftPoint.IsEmpty())
                {
                    GeoFeature.LeftPoint = PointExtension.Empty;
                }
                LvSimpsonStep = LvSimpsonStep.None;
            }
        }

        /// <summary>
        /// This item needs no step mapping here, because OnExecute sets State directly.
        /// </summary>
        protected override void UpdateStatus() { }

        /// <summary>
        /// Hides the base Create. It throws ArgumentException on a null meta or on a base type
        /// other than SimpsonAutoTrace, and attaches the SimpsonPathCal that OnExecute calls.
        /// </summary>
        internal static new SimpsonAutoTrace Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SimpsonAutoTrace)
                throw new ArgumentException();
            var trace = new SimpsonAutoTrace(meta, parent);
            trace.Calculator = new SimpsonPathCal(trace);
            return trace;
        }
    }
}
