/*
 * Provides a four-point open polyline that measures three stacked vertical distances on a static
 * 2D image. Its nested calculator turns the vertical gaps between consecutive points into IVS,
 * LVID and LVPW. While the item is running, every incoming point is moved onto the first point's
 * X, so all points lie on one vertical line. The caliper is locked when placement ends from the
 * Waiting state. It is unlocked on initialize, on deactivate, on finish, and when an undo returns
 * the item to Waiting. Create pairs each item with a DistancesCal.
 */
#region

using System;
using System.Media;
using System.Windows;
using System.Windows.Media.Animation;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Services.SystemServices;

#endregion

namespace Alsaren.Modules.MeasureModule.Primitives.LvStudy
{
    #region LvStudy LineSegments

    public class LvStudyLineSegmentsGroup : Polyline
    {
        #region Constructors

        /// <summary>
        /// Four points give three segments. The shape is open, and a spline tension of 0 keeps the
        /// segments straight.
        /// </summary>
        public LvStudyLineSegmentsGroup(ItemMeta meta, IMeasureItem parent = null) : base(meta, parent)
        {
            IsClosed = false;

            MaxPointsCount = 4;

            SplineTension = 0;
        }

        #endregion

        #region Overrides of Polyline

        /// <summary>
        /// Unlocks the caliper before base initialization, so a lock left from an earlier
        /// measurement does not carry over.
        /// </summary>
        protected override bool OnInitialize(PolyLineFeature measuredFeature)
        {
            CaliperExtension.UnlockCaliper();

            return base.OnInitialize(measuredFeature);
        }

        protected override bool OnExecute(PointInfo args)
        {
            // Input from any other visual area type, or null input, is refused with false without
            // reaching the base.
            if (args != null && args.VisualArea.VisualAreaType == VisualAreaTypeEnum.Static2DImage)
            {
                if (State == ItemStates.Running)
                {
                    // Keeps only the vertical movement. For example, with the first point at (120,
                    // 40), a cursor at (130, 90) becomes (120, 90); PhyPoint and the other fields
                    // pass through unchanged.
                    args = new PointInfo(args.VisualArea, args.Action, args.LeftButtonPressed,
                                         new Point(GeoFeature.Points[0].X, args.LogicPoint.Y), args.PhyPoint,
                                         args.ContainerBound, args.XUnit, args.YUnit, args.OriginalSource,
                                         args.DragItem);
                }

                // This check uses the state from before base.OnExecute runs.
                if (args.Action == PointAction.EndRunning && State == ItemStates.Waiting)
                {
                    CaliperExtension.LockCaliper(false, true);
                }

                bool ret = base.OnExecute(args);

                // The checks below use the state after base.OnExecute. The active point is synced
                // on cursor moves, and the last placed point is synced when placement ends.
                if (State == ItemStates.Running)
                {
                    if (args.Action == PointAction.CursorMove)
                    {
                        GeoFeature.ActivePoint.SynchToMainMonitorScreen(args.VisualArea);
                    }
                    else if (args.Action == PointAction.EndRunning)
                    {
                        GeoFeature.Points[GeoFeature.Points.Count - 1].
                            SynchToMainMonitorScreen(args.VisualArea);
                    }
                }
                else if (State == ItemStates.Finished)
                {
                    // Finishing the measurement releases the caliper.
                    CaliperExtension.UnlockCaliper();
                }

                return ret;
            }

            return false;
        }

        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();

            CaliperExtension.UnlockCaliper();
        }

        protected override void OnUnExecuteOneStep()
        {
            base.OnUnExecuteOneStep();

            // Only an undo that goes back to Waiting releases the caliper; undoing within Running
            // keeps it.
            if (State == ItemStates.Waiting)
            {
                CaliperExtension.UnlockCaliper();
            }
        }

        #endregion

        /// <summary>
        /// Factory that pairs the item with its distance calculator; use it rather than the
        /// constructor so that Calculator is set.
        /// </summary>
        internal static LvStudyLineSegmentsGroup Create(ItemMeta meta, IMeasureItem parent)
        {
            var item = new LvStudyLineSegmentsGroup(meta, parent);

            item.Calculator = new DistancesCal(item);

            return item;
        }

        internal class DistancesCal : Calculator<LvStudyLineSegmentsGroup>
        {
            #region Constructors

            internal DistancesCal(LvStudyLineSegmentsGroup refItem) : base(refItem)
            {
            }

            internal DistancesCal()
            {
            }

            #endregion

            #region Overrides of Calculator<LvStudyLineSegmentsGroup>

            protected internal override string[] SupportedOutputKeys
            {
                get { return OutputKeys; }
            }

            /// <summary>
            /// "LineSegments" has no branch in OnCalculate. Only the three named distances are
            /// written, in the polyline's Y unit.
            /// </summary>
            private static readonly string[] OutputKeys = new[]
                {
                    "LineSegments", 
                    "IVS", 
                    "LVID", 
                    "LVPW"
                };

            protected override void OnCalculate()
            {
                PolyLineFeature polyline = RefItem.GeoFeature;

                if (polyline != null)
                {
                    // Values are cleared on each calculation, so a point removed by undo also
                    // removes its distance.
                    polyline.Values.Clear();

                    // Each distance needs its lower point placed. For example, with points at Y
                    // 10, 25, 70 and 82, the results are IVS 15, LVID 45 and LVPW 12. With only
                    // three points, LVPW is written as NaN. Math.Abs makes the order of top and
                    // bottom irrelevant.
                    float? ivsd = polyline.Points.Count > 1
                                      ? (float) Math.Abs(polyline.Points[0].Y - polyline.Points[1].Y)
                                      : (float?) null;

                    float? lvidd = polyline.Points.Count > 2
                                       ? (float) Math.Abs(polyline.Points[1].Y - polyline.Points[2].Y)
                                       : (float?) null;

                    float? lvpwd = polyline.Points.Count > 3
                                       ? (float) Math.Abs(polyline.Points[2].Y - polyline.Points[3].Y)
                                       : (float?) null;

                    foreach (OutputItem output in Outputs)
                    {
                        if (output.Name == "IVS")
                        {
                            polyline.UpdateValue(output, RoundValue(ivsd.HasValue ? ivsd.Value : float.NaN),
                                                 polyline.YUnit);
                        }
                        else if (output.Name == "LVID")
                        {
                            polyline.UpdateValue(output, RoundValue(lvidd.HasValue ? lvidd.Value : float.NaN),
                                                 polyline.YUnit);
                        }
                        else if (output.Name == "LVPW")
                        {
                            polyline.UpdateValue(output, RoundValue(lvpwd.HasValue ? lvpwd.Value : float.NaN),
                                                 polyline.YUnit);
                        }
                    }
                }
            }

            #endregion
        }
    }

    #endregion
}
