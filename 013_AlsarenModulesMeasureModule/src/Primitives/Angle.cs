/*
 * Implements a three-point angle measurement. Clicks drive a Waiting, Running, Finished state
 * machine that places points in the shared GeoFeature, and the nested AngleCal reads those points
 * to report the angle at the middle point in degrees. OnExecute only edits the points and the
 * state; the value is computed by the Calculator set in the constructor. MaxPointsCount of 3 is
 * the count that both the click handling and the calculator compare against.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// 3-point angle measure item.
    /// </summary>
    public class Angle : Polyline
    {
        /// <summary>
        /// Set 3 points will be created.
        /// </summary>
        public Angle(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            // The calculator keeps this item as RefItem and reads its GeoFeature each time it
            // calculates.
            Calculator = new AngleCal(this);
            MaxPointsCount = 3;
        }

        /// <summary>
        ///     Defines how to build a polylie upon user mouse inputs.
        /// </summary>
        /// <param name="args">User mouse input information</param>
        /// <returns>True if the input data is valid</returns>
        protected override bool OnExecute(PointInfo args)
        {
            // A null input returns false. Any other input returns true unless a state branch below
            // rejects it first.
            if (args != null)
            {
                // A finished angle ignores hover drawing and moves. A new click re-initializes the
                // item and then falls through to the checks below, so the same click can begin the
                // next angle.
                if (State == ItemStates.Finished)
                {
                    // Not in the measuring state, nothing has to do any more (Enhanced).
                    switch (args.Action)
                    {
                        case PointAction.DrawShape:
                        case PointAction.MovePoint:
                            return false;
                        case PointAction.Start:
                            Initialize(null);
                            break;
                    }
                }

                // Set only in the Running branch, when a click arrives after all three points
                // exist. The state transition at the end reads it.
                var fFinish = false;
                if (State == ItemStates.Waiting)
                {
                    // The first few points have been placed, and now wait for the new point.
                    switch (args.Action)
                    {
                        case PointAction.DrawShape:
                        case PointAction.MovePoint:
                            return false;
                        case PointAction.Start:
                            // The feature is rebuilt when there is none or when either axis unit
                            // differs from the click's units; otherwise it is emptied and reused.
                            // When GeoFeature is null the first clause is already true, so
                            // GeoFeature.YUnit is never read.
                            if (!(GeoFeature != null && GeoFeature.XUnit == args.XUnit) ||
                                !(GeoFeature.YUnit == args.YUnit))
                            {
                                // The click point is stored twice, so the feature starts with two
                                // points at the same spot.
                                GeoFeature = new PolyLineFeature(
                                    new List<Point> { args.LogicPoint, args.LogicPoint }, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                GeoFeature.ClearPoints();
                                GeoFeature.AddPoint(args.LogicPoint);
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            // The Running branch compares against this area to reject input coming
                            // from another render area.
                            GeoFeature.HostArea = args.VisualArea;
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // In the measuring state, here will respond to the mouse move and left click operation.
                    if (GeoFeature.HostArea != args.VisualArea)
                    {
                        // Created in the RenderArea and the Mouse over another RenderArea.
                        return false;
                    }
                    switch (args.Action)
                    {
                        case PointAction.DrawShape:
                            // Mouse movement updates ActivePoint to the cursor position without
                            // adding a point.
                            GeoFeature.ActivePoint = args.LogicPoint;
                            break;
                        case PointAction.MovePoint:
                            break;
                        case PointAction.Start:
                            // Trace: the first click leaves two points. The second click finds 2
                            // of 3 and adds a third. The third click finds 3, so it sets fFinish
                            // and adds nothing.
                            if (GeoFeature != null && GeoFeature.Points.Count == MaxPointsCount)
                            {
                                fFinish = true;
                            }
                            else
                            {
                                GeoFeature.AddPoint(args.LogicPoint);
                            }
                            break;
                    }
                }

                // Transitions run only on clicks and only after the branches above, so the first
                // click is handled as Waiting before the state becomes Running.
                if (args.Action == PointAction.Start)
                {
                    // Enter the next state.
                    if (State == ItemStates.Waiting)
                    {
                        State = ItemStates.Running;
                    }
                    else if (State == ItemStates.Running && fFinish)
                    {
                        State = ItemStates.Finished;
                        // An index of -1 leaves no point active once the angle is complete.
                        if (GeoFeature != null)
                            GeoFeature.ActivePointIndex = -1;
                    }
                }

                return true;
            }
            return false;
        }

        internal static Angle Create(ItemMeta meta, IMeasureItem parent)
        {
            return new Angle(meta, parent);
        }

        #region AngleCal class

        internal class AngleCal : Calculator<Angle>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Angle" }; }
            }

            public AngleCal(Angle measureItem) : base(measureItem)
            {
            }

            public AngleCal()
            {

            }
            /// <summary>
            /// Points[1] is the vertex, and both vectors point away from it. Vector.AngleBetween
            /// returns a signed angle in degrees, and Math.Abs folds it into 0 to 180. Example:
            /// points (1,0), (0,0), (0,1) give d=(1,0), e=(0,1) and an angle of 90.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    if (RefItem.GeoFeature.Points.Count == RefItem.MaxPointsCount)
                    {
                        var d = Point.Subtract(RefItem.GeoFeature.Points[0], RefItem.GeoFeature.Points[1]);
                        var e = Point.Subtract(RefItem.GeoFeature.Points[2], RefItem.GeoFeature.Points[1]);
                        var lfAngle = Math.Abs(Vector.AngleBetween(d, e));

                        RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(lfAngle), Unit.degree, true);
                    }
                    else
                    {
                        // With fewer than three points the output is still written, as NaN.
                        RefItem.GeoFeature.UpdateValue(PrimaryOutput, Single.NaN, Unit.degree, true);
                    }
                }
            }
        }

        #endregion
    }
}
