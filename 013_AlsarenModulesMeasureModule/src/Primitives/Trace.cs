/*
 * Drives interactive tracing of a polyline from pointer events, moving the item between the
 * Waiting, Running and Finished states. A button press starts a trace with its first point added
 * twice. Double-click events then append points, and a second press ends the trace; with auto-snap
 * on, coming back near the start also closes and ends it. The attached calculator recomputes after
 * each handled event. Undo either trims points in blocks of ten or discards the feature. The two
 * factory methods configure a closed area-perimeter trace or an open curve-length trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Features;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Persistence;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class Trace : Polyline
    {
        /// <summary>
        /// Arms snap closure once the pointer has gone more than twice the snap threshold from the
        /// first point; it is cleared when the trace has fewer than three points or has just
        /// closed.
        /// </summary>
        private bool _isSmartMove;
        public Trace(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            // An existing feature is restored as a finished measurement; without one, the item
            // waits for its first press.
            GeoFeature = measuredFeature;
            State = GeoFeature != null ? ItemStates.Finished : ItemStates.Waiting;
            return true;
        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args == null)
            {
                return false;
            }
            // Events in any other state are rejected with false.
            if (State == ItemStates.Waiting ||
                State == ItemStates.Running ||
                State == ItemStates.Finished)
            {
                bool isDone = false;

                // A press on a finished trace resets it, then falls through to the Waiting branch
                // below, so the same press starts the next trace; AllowRepeatedlyMeasure decides
                // whether the old feature is kept.
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Dbclick:
                        case PointAction.Middle:
                            return false;

                        case PointAction.ButtonDown:
                            GeoFeature.IsClosed = InitialClosed;
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            break;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Dbclick:
                        case PointAction.Middle:
                            return false;

                        case PointAction.ButtonDown:
                            // The existing feature is reused only when its X and Y units match the
                            // event's; otherwise a new TraceLineFeature replaces it. In both cases
                            // the trace starts with the pressed point added twice.
                            if (GeoFeature != null && GeoFeature.XUnit == args.XUnit &&
                                (GeoFeature.YUnit == args.YUnit))
                            {
                                GeoFeature.ClearPoints();
                                GeoFeature.ActivePointIndex = 0;
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            else
                            {
                                IsClosed = InitialClosed;
                                GeoFeature =
                                    new TraceLineFeature(new List<Point> { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                            }
                            // FirstPoint keeps the starting event so that snapping can measure the
                            // distance back to it.
                            FirstPoint = args;
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // Events from a visual area other than the one the trace started in are
                    // rejected.
                    if (GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }
                    switch (args.Action)
                    {
                        case PointAction.ButtonDown:
                            isDone = true;
                            break;

                        case PointAction.Dbclick:
                            var measureService = ServiceManager.Instance.GetService<IMeasureService>();
                            var threshold = measureService.Settings.AutoSnapThreshold;
                            // With a threshold of 5, the pointer must first get farther than 10
                            // from the start to arm snapping. A later double-click event closer
                            // than 5 then closes the trace. Snapping is off when the threshold is
                            // zero or below.
                            if (IsAutoSnap && threshold > 0)
                            {
                                if (FirstPoint != null)
                                {
                                    double range = (FirstPoint.PhyPoint - args.PhyPoint).Length;
                                    // Below three points, arming is reset, so a trace that has
                                    // barely left its start cannot close.
                                    if (GeoFeature.Points.Count < 3)
                                    {
                                        _isSmartMove = false;
                                    }

                                    if (range > (threshold * 2) && !_isSmartMove)
                                    {
                                        _isSmartMove = true;

                                    }
                                    if (range < threshold && _isSmartMove)
                                    {
                                        IsClosed = true;
                                        GeoFeature.IsClosed = true;
                                        _isSmartMove = false;
                                        isDone = true;
                                        // Closing appends the first point again instead of the
                                        // event's point, and the break skips the normal append
                                        // below.
                                        GeoFeature.AddPoint(GeoFeature.Points[0]);
                                        GeoFeature.Points[0].SynchToMainMonitorScreen(GeoFeature.HostArea);
                                        break;
                                    }
                                }
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            else
                            {
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            GeoFeature.ActivePoint = args.LogicPoint;
                            break;
                    }
                }

                if (GeoFeature != null)
                {
                    // Recalculation follows every accepted event that leaves a feature in place,
                    // not only completion.
                    Calculator.Calculate();
                }

                // A press moves Waiting or Finished to Running; a press while already Running sets
                // isDone and finishes the trace in this same call. So the first press leaves the
                // trace Running, and the second finishes it.
                if (args.Action == PointAction.ButtonDown)
                {
                    if ((State == ItemStates.Waiting) || (State == ItemStates.Finished))
                    {
                        State = ItemStates.Running;
                    }

                    if ((State == ItemStates.Running) & isDone)
                    {
                        State = ItemStates.Finished; FirstPoint = null;
                        if (GeoFeature != null)
                            GeoFeature.ActivePointIndex = -1;
                    }
                }


                // On a double-click, isDone is set only by snap closure, so this branch finishes
                // the trace right after it closes.
                if (args.Action == PointAction.Dbclick && IsClosed)
                {
                    if ((State == ItemStates.Running) & isDone)
                    {
                        State = ItemStates.Finished; FirstPoint = null;
                        if (GeoFeature != null)
                            GeoFeature.ActivePointIndex = -1;
                    }
                }
                return true;
            }

            return false;
        }

        protected override void OnUnExecuteOneStep()
        {
            if (GeoFeature != null)
            {
                // Undoing a finished trace discards its geometry; the item waits again only if it
                // is still the root's selected item, and otherwise goes idle.
                if (State == ItemStates.Finished)
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null; State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                }
                else if (State == ItemStates.Running)
                {
                    // While running, undo works in blocks of ten points. A feature with exactly
                    // ten points is discarded, and so is one whose active index is below ten. For
                    // example, 25 points with active index 24 leave 15, and the last of those
                    // becomes active and is synced to the main monitor screen.
                    if (GeoFeature.Points.Count == 10)
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null; State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                        return;
                    }

                    int idx = GeoFeature.ActivePointIndex;
                    if (idx >= 10)
                    {
                        for (int i = 10; i > 0; i--)
                        {
                            GeoFeature.RemovePoint(GeoFeature.Points.Last());
                        }

                        GeoFeature.ActivePoint = GeoFeature.Points.Last();
                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                    }
                    else
                    {
                        GeoFeature.DetachGeometry();
                        GeoFeature = null;
                        State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    }
                }
            }
        }

        internal static Trace CreateAreaPerimeter(ItemMeta meta, IMeasureItem parent)
        {
            // Both factories add Root-priority arguments to the passed meta before the item is
            // built; here IsClosedKey and IsAutoSnapKey are both set to true.
            meta.Args.Add(new MeasureParam(IsClosedKey, "true", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var retVal = new Trace(meta, parent);
            retVal.Calculator = new AreaPerimeterCal(retVal);
            return retVal;
        }

        internal static Trace CreateCurveLength(ItemMeta meta, IMeasureItem parent)
        {
            // Curve-length traces set IsClosedKey to false, keep auto-snap on and use a length
            // calculator.
            meta.Args.Add(new MeasureParam(IsClosedKey, "false", DefinitionPriorityEnum.Root));
            meta.Args.Add(new MeasureParam(IsAutoSnapKey, "true", DefinitionPriorityEnum.Root));
            var retVal = new Trace(meta, parent);
            retVal.Calculator = new CurveLengthCal(retVal);
            return retVal;
        }
    }
}
