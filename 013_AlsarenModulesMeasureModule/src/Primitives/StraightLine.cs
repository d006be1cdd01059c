/*
 * Models a straight-line measurement drawn with two clicks and turns it into distance, vertical
 * distance, time span, slope, volume, IMT or pressure half-time results, depending on the item's
 * BaseType. A factory method checks that BaseType and attaches the matching nested calculator;
 * BaseType also drives the per-type input handling in OnExecute. Pointer input moves the item
 * through Waiting, Running and Finished: the first left click anchors both points, each move drags
 * the end point and the second left click fixes it. The caliper is locked, hidden or shown at each
 * step and restored on undo, deactivation and unselection. Calculators read RefItem.GeoFeature and
 * write rounded values back into it.
 */
using System;
using System.Windows;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Utilities;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class StraightLine : GeoItem<StraightLineFeature>
    {
        #region 构造
        public StraightLine(ItemMeta meta, IMeasureItem parent = null)
            : base(meta,parent)
        {
        }

        /// <summary>
        /// Restores the item from an existing feature, or from none: a null feature leaves it
        /// Waiting for a first click, and a non-null one marks it Finished.
        /// </summary>
        protected override bool OnInitialize(StraightLineFeature measuredFeature)
        {
            GeoFeature = measuredFeature;
            State = GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            // Any lock or hide applied by an earlier drag is cleared, so the caliper starts free
            // and visible.
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            return true;
        }

        /// <summary>
        /// Builds a feature with two default points and no units, then copies every key/value pair
        /// into its Values; a repeated key keeps the later value. An empty dictionary yields a
        /// feature with no values.
        /// </summary>
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            var straightLineFeature = new StraightLineFeature(new Point(), new Point(), this, Unit.None, Unit.None);
            foreach (var value in values)
            {
                straightLineFeature.Values[value.Key] = value.Value;
            }

            return straightLineFeature;
        }
        #endregion

        #region 操作
        /// <summary>
        /// Drives the click–move–click state machine. It returns false when the input is null, for
        /// moves and cancels outside Running, and for input from another visual area while Running.
        /// Every other input returns true.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if(args == null) return false;
            if (State == ItemStates.Finished)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.Cancel:
                        return false;
                    case PointAction.LeftClick:
                        // The feature is kept only when repeated measuring is allowed; otherwise
                        // the item is cleared before it is reset to Waiting. Control then falls
                        // into the Waiting branch below, so this same click already anchors the
                        // new line.
                        Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                        State = ItemStates.Waiting;
                        break;
                }
            }

            // This is a plain if rather than else-if, so a click handled by the Finished branch
            // above is processed again here.
            if (State == ItemStates.Waiting)
            {
                switch (args.Action)
                {
                    case PointAction.Move:
                    case PointAction.Cancel:
                        return false;
                    case PointAction.LeftClick:
                        // A new feature is built when none exists or when the clicked area's axis
                        // units differ from the stored ones. Otherwise the existing feature is
                        // reused and both points collapse onto the click.
                        if (GeoFeature == null || GeoFeature.XUnit != args.XUnit || GeoFeature.YUnit != args.YUnit)
                        {
                            GeoFeature = new StraightLineFeature(args.LogicPoint, args.LogicPoint, this, args.XUnit ,args.YUnit);
                        }
                        else
                        {
                            GeoFeature.StartPoint = args.LogicPoint;
                            GeoFeature.EndPoint = args.LogicPoint;
                        }
                        // Index 1 marks the end point as the one being dragged.
                        GeoFeature.ActivePointIndex = 1;
                        GeoFeature.HostArea = args.VisualArea;
                        // A vertical distance locks the caliper one way and a time span the other;
                        // Pht leaves it as it is, and every other type hides it while dragging.
                        if (BaseType == MeasureTypes.VerticalDistance)
                        {
                            CaliperExtension.LockCaliper(false, true);
                        }
                        else if (BaseType == MeasureTypes.TimeSpan)
                        {
                            CaliperExtension.LockCaliper(true, false);
                        }
                        else if (BaseType == MeasureTypes.Pht)
                        {
                            // For Pht the end point starts 0.2 to the right of the click, with Y
                            // scaled by FixHalfPressVelocity; for example a click at (1.0, -2.0)
                            // gives an end point of (1.2, about -1.414).
                            GeoFeature.EndPoint = new Point(args.LogicPoint.X + 0.2f, FixHalfPressVelocity(args.LogicPoint.Y));
                            GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                        }
                        else
                        {
                            CaliperExtension.HideCaliper();
                        }

                        // Running begins after the first click, whatever the type.
                        State = ItemStates.Running;
                        break;
                }
            }
            else if (State == ItemStates.Running)
            {
                // Input from a visual area other than the one that started the line is ignored
                // while drawing.
                if(GeoFeature.HostArea != args.VisualArea) return false;
                switch (args.Action)
                {
                    case PointAction.Move:
                        // For Pht only X follows the pointer, and Y stays at the value set on the
                        // first click.
                        if (BaseType == MeasureTypes.Pht)
                        {
                            var y = GeoFeature.EndPoint.Y;
                            GeoFeature.EndPoint = new Point(args.LogicPoint.X , y);
                            GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                        }
                        else
                        {
                            GeoFeature.EndPoint = args.LogicPoint;
                            // For these two types the EndPoint setter has already forced one
                            // coordinate to match StartPoint, and the corrected point is synced to
                            // screen.
                            if (BaseType == MeasureTypes.VerticalDistance || BaseType == MeasureTypes.TimeSpan)
                            {
                                GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                            }
                        }

                        break;
                    case PointAction.LeftClick:
                        // For pressure half-time the final click keeps the held Y and takes only
                        // the click's X.
                        GeoFeature.EndPoint = BaseType == MeasureTypes.Pht ? new Point(args.LogicPoint.X, GeoFeature.EndPoint.Y) : args.LogicPoint;
                        // -1 clears the active point, so neither end is selected once the line is
                        // done.
                        GeoFeature.ActivePointIndex = -1;
                        State = ItemStates.Finished;
                        // The types that locked the caliper or pinned the end point get it
                        // unlocked and re-synced; all other types had it hidden, so it is shown
                        // again.
                        if (BaseType == MeasureTypes.VerticalDistance || BaseType == MeasureTypes.TimeSpan || BaseType == MeasureTypes.Pht)
                        {
                            CaliperExtension.UnlockCaliper();
                            GeoFeature.EndPoint.SynchToMainMonitorScreen(args.VisualArea);
                        }
                        else
                        {
                            CaliperExtension.ShowCaliper();
                        }
                        break;
                }
            }

            return true;
        }
        /// <summary>
        /// 修正半压力法斜率，当彩色平均速度低于边界速度时，平均速度欠准。故修正为平均速度平方和均值的算数平方根
        /// </summary>
        /// <param name="velocity"></param>
        /// <returns></returns>
        private double FixHalfPressVelocity(double velocity)
        {
            // Returns the velocity divided by √2 with its sign kept: 3 gives about 2.121, -2 gives
            // about -1.414, and 0 gives 0, because direction is set to 0 to avoid dividing by
            // zero.
            var absVelocity = Math.Abs(velocity);
            var direction = absVelocity > 0 ? velocity/absVelocity : 0;
            return direction*Math.Sqrt(absVelocity*absVelocity/2);
        }

        /// <summary>
        /// Undoes one step. A finished line is removed completely. A line still being drawn either
        /// drops its end point back onto the start or, if there is nothing to drop, is removed.
        /// </summary>
        protected override void OnUnExecuteOneStep()
        {
            if (State == ItemStates.Finished)
            {
                if (GeoFeature != null)
                {
                    GeoFeature.DetachGeometry();
                }
                GeoFeature = null;
                // After removal the item waits for a new click only if it is still the root's
                // selected item; otherwise it goes Idle.
                State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                CaliperExtension.ShowCaliper();
            }
            else if (State == ItemStates.Running && GeoFeature != null)
            {
                // The 0.001 threshold treats a line whose end already sits on its start as having
                // no end point to undo. Pht lines always take the removal path, because their end
                // point never coincides with the start.
                if (GeoFeature.Length > 0.001 && BaseType != MeasureTypes.Pht)
                {
                    // The end point is put back onto the start and made active again, so the next
                    // move continues from the first click.
                    GeoFeature.EndPoint = GeoFeature.StartPoint;
                    GeoFeature.EndPoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                    CaliperExtension.UnlockCaliper();
                    GeoFeature.ActivePointIndex = 1;
                }
                else
                {
                    GeoFeature.DetachGeometry();
                    GeoFeature = null;
                    State = Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                    CaliperExtension.ShowCaliper();
                }
            }
        }

        /// <summary>
        /// Leaves no point active and frees the caliper after any lock or hide from a drag in
        /// progress.
        /// </summary>
        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null)
            {
                GeoFeature.ActivePointIndex = -1;
            }
        }

        /// <summary>
        /// Does the same cleanup as deactivation, triggered when the item loses selection.
        /// </summary>
        protected internal override void OnUnSelected()
        {
            base.OnUnSelected();
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();

            if (GeoFeature != null)
            {
                GeoFeature.ActivePointIndex = -1;
            }
        }

        /// <summary>
        /// While drawing, swaps the two points so the opposite end becomes the dragged one.
        /// EndPoint is assigned before StartPoint, so the setter's constraint reads the old start.
        /// </summary>
        protected override void OnChangeActiveIndex()
        {
            base.OnChangeActiveIndex();
            if (State == ItemStates.Running)
            {
                var point = GeoFeature.EndPoint;
                GeoFeature.EndPoint = GeoFeature.StartPoint;
                GeoFeature.StartPoint = point;

                if (GeoFeature.HostArea != null)
                {
                    GeoFeature.EndPoint.SynchToMainMonitorScreen(GeoFeature.HostArea);
                }
            }
        }
        #endregion

        #region 工厂方法
        /// <summary>
        /// Each factory throws ArgumentException when meta is null or its BaseType does not match
        /// the method, because the calculator and the type-specific input handling both depend on
        /// that BaseType.
        /// </summary>
        internal static StraightLine CreateDistance(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Distance)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new DistanceCal(line);
            return line;
        }

        internal static StraightLine CreateVerticalDistance(ItemMeta meta, IMeasureItem parent)
        {
            if(meta ==null || meta.BaseType != MeasureTypes.VerticalDistance)
            {
                throw new ArgumentException();
            }
            var line = new StraightLine(meta, parent);
            line.Calculator = new VerticalDistanceCal(line);
            return line;
        }

        internal static StraightLine CreateTimeSpan(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.TimeSpan)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new TimeSpanCal(line);
            return line;
        }

        internal static StraightLine CreateSlope(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Slope)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new SlopeCal(line);
            return line;
        }

        internal static StraightLine CreateSlopeDoppler(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.SlopeDoppler)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new SlopeDopplerCal(line);
            return line;
        }

        internal static StraightLine CreateVolume(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.VolumeOneDistance)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new VolumeOneDistanceCal(line);
            return line;
        }

        internal static StraightLine CreateManualIMT(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.ManualIMT)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new ManualIMTCal(line);
            return line;
        }
        internal static StraightLine CreatePht(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Pht)
            {
                throw new ArgumentException();
            }

            var line = new StraightLine(meta, parent);
            line.Calculator = new PhtCal(line);
            return line;
        }
        #endregion  

        #region Measure Cal
        /// <summary>
        /// Reports the Euclidean length of the line under a single output key.
        /// </summary>
        internal class DistanceCal : Calculator<StraightLine>
        {
            internal static readonly string DistanceKey = "Distance";

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[]{DistanceKey};
                }
            }

            public DistanceCal(StraightLine refItem)
                :base(refItem)
            {
            }

            internal DistanceCal()
            {
            }

            /// <summary>
            /// Nothing is written while the item has no feature. For example, start (0,0) and end
            /// (3,4) give 5, rounded to the output's configured digits, in the feature's Y unit.
            /// </summary>
            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    var length = (float)(geoFeature.EndPoint - geoFeature.StartPoint).Length;
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(length, GetResultDigits(PrimaryOutput)), geoFeature.YUnit);
                }
            }
        }

        internal class VolumeOneDistanceCal : VolumeCalBase<StraightLine>
        {
            public VolumeOneDistanceCal(StraightLine straightLine)
                : base(straightLine)
            {
            }

            public VolumeOneDistanceCal()
            {
            }

            /// <summary>
            /// Rounds the line length first, passes it to GeneralFormulas.Volume, then rounds the
            /// result. The unit is ml only when the Y unit is cm, and none otherwise.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    var yValue = RoundValue(RefItem.GeoFeature.Length);
                    var volume = GeneralFormulas.Volume(yValue);
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(volume, GetResultDigits(PrimaryOutput)), RefItem.GeoFeature.YUnit == Unit.cm ? Unit.ml : Unit.None);
                }
            }
        }

        private class VerticalDistanceCal : DistanceCal
        {
            public VerticalDistanceCal(StraightLine straightLine)
                : base(straightLine)
            {
            }

            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    // Uses only the vertical component, so start (0,1) and end (5,4) give 3
                    // whatever the horizontal spread.
                    var length = (float)Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y);
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(length, GetResultDigits(PrimaryOutput)), geoFeature.YUnit);
                }
            }
        }

        internal class TimeSpanCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[]{"Timespan"};
                }
            }

            public TimeSpanCal(StraightLine straightLine)
                :base(straightLine)
            {
            }

            internal TimeSpanCal()
            {
            }

            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    // Uses only the horizontal gap, in the X unit, with RoundValue's default
                    // digits rather than per-output digits.
                    var xValue = (float)Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X);
                    geoFeature.UpdateValue(PrimaryOutput, RoundValue(xValue), geoFeature.XUnit);
                }
            }
        }

        internal class SlopeCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "Slope", "Timespan", "Distance" };
                }
            }

            public SlopeCal(StraightLine straightLine)
                :base(straightLine)
            {
            }

            internal SlopeCal()
            {
            }

            /// <summary>
            /// Writes values only for outputs whose names it recognises, matched by exact ordinal
            /// string comparison; an output with any other name gets no value.
            /// </summary>
            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    //清楚之前的数值显示
                    geoFeature.Values.Clear();
                    foreach (var outputItem in Outputs)
                    {
                        if (String.Equals(outputItem.Name, "Distance"))
                        {
                            // Distance here is |ΔY| in the Y unit, not the Euclidean length.
                            geoFeature.UpdateValue(outputItem, RoundValue(Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y)), geoFeature.YUnit);
                        }
                        else if (String.Equals(outputItem.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(outputItem, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)),geoFeature.XUnit);    
                        }
                        else if (String.Equals(outputItem.Name, "Slope"))
                        {
                            // Slope comes from GeneralFormulas.Slope over both points and is
                            // reported in cm/s.
                            var slope = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(outputItem, RoundValue(slope), Unit.cms);
                        }
                    }
                }
            }
        }

        internal class SlopeDopplerCal : SlopeCal
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "Acceleration" ,"Timespan", "Velocity" };
                }
            }

            public SlopeDopplerCal(StraightLine straightLine)
                :base(straightLine)
            {
            }

            internal SlopeDopplerCal()
            {
            }

            /// <summary>
            /// Works like SlopeCal with Doppler names: Velocity is |ΔY| and Acceleration is the
            /// slope in cm/s². It also handles the PHT, Vmax and MVA names when such outputs are
            /// present.
            /// </summary>
            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    //清楚之前的数值显示
                    geoFeature.Values.Clear();
                    foreach (var outputItem in Outputs)
                    {
                        if (String.Equals(outputItem.Name, "Velocity"))
                        {
                            geoFeature.UpdateValue(outputItem, RoundValue(Math.Abs(geoFeature.EndPoint.Y - geoFeature.StartPoint.Y)), geoFeature.YUnit);
                        }
                        else if (String.Equals(outputItem.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(outputItem, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)), geoFeature.XUnit);    
                        }
                        else if (String.Equals(outputItem.Name, "Acceleration"))
                        {
                            var acceleration = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(outputItem, RoundValue(acceleration), Unit.cms2);
                        }
                        else if (String.Equals(outputItem.Name, "PHT"))
                        {
                            // PHT is derived from |ΔX| through CardiacFormulas.PhtByDecT and
                            // reported in the X unit.
                            var t = Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X);
                            var pht = CardiacFormulas.PhtByDecT((float)t);
                            geoFeature.UpdateValue(outputItem, RoundValue(pht), geoFeature.XUnit);
                        }
                        else if (String.Equals(outputItem.Name, "Vmax"))
                        {
                            // Vmax is the Y of the first click, not of the end point.
                            geoFeature.UpdateValue(outputItem, RoundValue(geoFeature.StartPoint.Y), geoFeature.YUnit);
                        }
                        else if (String.Equals(outputItem.Name, "MVA"))
                        {
                            var mva = 0f;
                            var pht = CardiacFormulas.PhtByDecT((float)Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            // MVA is computed only when the derived PHT is positive; a zero-width
                            // line reports 0 instead.
                            if (pht > 0)
                                mva = CardiacFormulas.MvaByPht(pht);
                            geoFeature.UpdateValue(outputItem, RoundValue(mva), Unit.cm2);
                        }
                    }
                }

            }
        }

        internal class ManualIMTCal : DistanceCal
        {
            internal static readonly string IMTKey = "IMT";
            internal static readonly string AverageKey = "Average";

            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { IMTKey,AverageKey };
                }
            }

            public ManualIMTCal(StraightLine refItem):base(refItem)
            {
            }

            internal ManualIMTCal()
            {
            }

            /// <summary>
            /// Average is the Euclidean length converted from the feature's Y unit into
            /// millimetres. IMT is given an empty string.
            /// </summary>
            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    geoFeature.Values.Clear();
                    foreach (var outputItem in Outputs)
                    {
                        if (String.Equals(outputItem.Name, AverageKey))
                        {
                            var distance = (float)(geoFeature.EndPoint - geoFeature.StartPoint).Length;
                            float mm;
                            // The conversion's return value is not checked; mm holds whatever
                            // TryConvertUnit wrote to it.
                            UnitExtension.TryConvertUnit(distance, geoFeature.YUnit, Unit.mm, out mm);
                            geoFeature.UpdateValue(outputItem, RoundValue(mm), Unit.mm);
                        }
                        else if (String.Equals(outputItem.Name, IMTKey))
                        {
                            geoFeature.UpdateValue(outputItem, string.Empty);
                        }
                    }
                }
            }
        }

        internal class PhtCal : Calculator<StraightLine>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[] { "Timespan", "Area", "Vmax", "Max PG", "Slope" ,"DT"};
                }
            }

            public PhtCal(StraightLine straightLine)
                : base(straightLine)
            {
            }

            internal PhtCal()
            {
            }

            /// <summary>
            /// Handles the Timespan, Area, Vmax, Max PG, Slope and DT outputs by name after
            /// clearing earlier values.
            /// </summary>
            protected override void OnCalculate()
            {
                var geoFeature = RefItem.GeoFeature;
                if (geoFeature != null)
                {
                    //清楚之前的数值显示
                    geoFeature.Values.Clear();
                    foreach (var outputItem in Outputs)
                    {
                        if (String.Equals(outputItem.Name, "Timespan"))
                        {
                            geoFeature.UpdateValue(outputItem, RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X)), geoFeature.XUnit);
                        }
                        else if (String.Equals(outputItem.Name, "Area"))
                        {
                            var area = 0f;
                            // Area passes the rounded |ΔX| into CardiacFormulas.MvaByPht only when
                            // it is positive; otherwise it reports 0 cm².
                            var pht = RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            if (pht > 0)
                                area = CardiacFormulas.MvaByPht(pht);
                            geoFeature.UpdateValue(outputItem, RoundValue(area), Unit.cm2);
                        }
                        else if (String.Equals(outputItem.Name, "Vmax"))
                        {
                            // Vmax and Max PG both come from the first click's Y, which for Pht is
                            // the velocity peak the user clicked on.
                            geoFeature.UpdateValue(outputItem, RoundValue(geoFeature.StartPoint.Y), geoFeature.YUnit);
                        }
                        else if (String.Equals(outputItem.Name, "Max PG"))
                        {
                            // GeneralFormulas.Pressure turns that velocity into a gradient
                            // reported in mmHg.
                            var maxPg = GeneralFormulas.Pressure(geoFeature.StartPoint.Y);
                            geoFeature.UpdateValue(outputItem, RoundValue(maxPg), Unit.mmHg);
                        }
                        else if (String.Equals(outputItem.Name, "Slope"))
                        {
                            var slope = GeneralFormulas.Slope(geoFeature.StartPoint, geoFeature.EndPoint);
                            geoFeature.UpdateValue(outputItem, RoundValue(slope), Unit.cms2);
                        }
                        else if (String.Equals(outputItem.Name, "DT"))
                        {
                            var dt = 0f;
                            // DT comes from the rounded |ΔX| via CardiacFormulas.DecTByPht, and
                            // falls back to 0 when the line has no horizontal extent.
                            var t = RoundValue(Math.Abs(geoFeature.EndPoint.X - geoFeature.StartPoint.X));
                            if (t > 0)
                            {
                                dt = CardiacFormulas.DecTByPht(t);
                            }
                            geoFeature.UpdateValue(outputItem, RoundValue(dt), geoFeature.XUnit);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
