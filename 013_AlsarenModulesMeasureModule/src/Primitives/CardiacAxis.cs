/*
 * Drives an interactive angle measurement from point events. A click starts a two-point baseline
 * and a second click fixes it. A third click starts a second two-point line and a fourth fixes it.
 * The nested calculator then reports the absolute angle between the two lines in degrees.
 * OnExecute is a state machine over State (Waiting, Running, Finished) and the private step field;
 * all geometry changes go through CardiacAxisFeature, whose points the calculator reads by index.
 */
using System;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Infrastructure.Collections;
using System.Windows;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    class CardiacAxis : GeoItem<CardiacAxisFeature>
    {
        /// <summary>
        /// Tracks which point the next Move or Click edits while Running; it returns to None on
        /// initialize, restart and undo, and reaches Done only after the fourth point is fixed.
        /// </summary>
        CardiacAxisStep _cardiacAxisStep;

        public CardiacAxis(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
        }

        protected override bool OnInitialize(CardiacAxisFeature measuredFeature)
        {
            this.GeoFeature = measuredFeature;
            _cardiacAxisStep = CardiacAxisStep.None;
            State = this.GeoFeature == null ? ItemStates.Waiting : ItemStates.Finished;
            CaliperExtension.UnlockCaliper();
            CaliperExtension.ShowCaliper();
            return true;
        }
        internal override MeasuredFeature CreateMeasureFeature(IReadableDictionary<ValueBase> values)
        {
            // Rebuilds a feature from stored values only: both points sit at the default (0,0)
            // point and both units are None, so no geometry is restored, while each entry
            // overwrites the value under the same key.
            var feature=new CardiacAxisFeature(default(Point), this, Unit.None, Unit.None);
            foreach (var value in values)
            {
                feature.Values[value.Key] = value.Value;
            }
            return feature;
        }

        internal static CardiacAxis Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.CardiacAxis)
            {
                throw new ArgumentException();
            }

            var item = new CardiacAxis(meta, parent);
            item.Calculator = new CardiacAxisCal(item);
            return item;
        }

        protected override bool OnExecute(PointInfo args)
        {
            if (args != null)
            {
                // A click on a finished measurement restarts it: Initialize keeps the old feature
                // only when repeated measuring is allowed, and the next two assignments force
                // Waiting and step None whatever initialization set, so control falls into the
                // Waiting block and this same click places the first baseline point.
                if (State == ItemStates.Finished)
                {
                    switch (args.Action)
                    {
                        case PointAction.Move:
                        case PointAction.None:
                            return false; //完成后非操作按下和拖动不能起效,否则会导致Spot改变了，GeoFeature依然是旧的。
                        case PointAction.Click:
                            Initialize(AllowRepeatedlyMeasure ? GeoFeature : null);
                            State = ItemStates.Waiting;
                            _cardiacAxisStep = CardiacAxisStep.None;
                            break;
                    }
                }

                if (State == ItemStates.Waiting)
                {
                    switch (args.Action)
                    {
                        case PointAction.Move:
                        case PointAction.None:
                            return false;

                        case PointAction.Click:

                            // A new feature is built when none exists or the click carries
                            // different axis units; otherwise the existing one is reused and
                            // AddBaselinePoints clears all its points, including an earlier second
                            // line.
                            if (this.GeoFeature == null
                                || this.GeoFeature.XUnit != args.XUnit
                                || this.GeoFeature.YUnit != args.YUnit)
                            {
                                this.GeoFeature = new CardiacAxisFeature(args.LogicPoint, this, args.XUnit, args.YUnit);
                            }
                            else
                            {
                                this.GeoFeature.AddBaselinePoints(args.LogicPoint);
                            }
                            this.GeoFeature.ActivePointIndex = 1;
                            CaliperExtension.HideCaliper();
                            State = ItemStates.Running;
                            this.GeoFeature.HostArea = args.VisualArea;
                            _cardiacAxisStep = CardiacAxisStep.Baseline;
                            break;
                    }
                }
                else if (State == ItemStates.Running)
                {
                    // Events from another visual area are reported as not handled until this
                    // measurement finishes or is undone.
                    if (this.GeoFeature.HostArea != args.VisualArea)
                    {
                        return false;
                    }

                    switch (args.Action)
                    {
                        case PointAction.None:
                            return false; 
                        case PointAction.Move:
                            // During CardiacAxisBegin a Move matches no case and changes nothing,
                            // because the second line exists only after the next click.
                            switch (_cardiacAxisStep)
                            {
                                case CardiacAxisStep.Baseline:
                                    this.GeoFeature.AdjustBaselinePoint(args.LogicPoint);
                                    break;
                                case CardiacAxisStep.CardiacAxisEnd:
                                    this.GeoFeature.AdjustCardiacAxisPoint(args.LogicPoint);
                                    break;          
                            }
                            break;
                        case PointAction.Click:
                            switch (_cardiacAxisStep)
                            {
                                case CardiacAxisStep.Baseline:
                                    this.GeoFeature.AdjustBaselinePoint(args.LogicPoint);
                                    this.GeoFeature.ActivePointIndex = 2;
                                    _cardiacAxisStep = CardiacAxisStep.CardiacAxisBegin;
                                    this.GeoFeature.Points[1].SynchToMainMonitorScreen(args.VisualArea);
                                    CaliperExtension.ShowCaliper();
                                    break;
                                // Appends two copies of the click point only when exactly two
                                // points exist, giving indices 2 and 3; index 3 is then dragged by
                                // Move.
                                case CardiacAxisStep.CardiacAxisBegin:
                                    CaliperExtension.HideCaliper();
                                    this.GeoFeature.AddCardiacAxisPoints(args.LogicPoint);
                                    _cardiacAxisStep=CardiacAxisStep.CardiacAxisEnd;
                                    this.GeoFeature.ActivePointIndex = 3;
                                    break;
                                case CardiacAxisStep.CardiacAxisEnd:
                                    this.GeoFeature.AdjustCardiacAxisPoint( args.LogicPoint);
                                    this.GeoFeature.ActivePointIndex = -1;
                                    State = ItemStates.Finished;
                                    _cardiacAxisStep = CardiacAxisStep.Done;
                                    CaliperExtension.ShowCaliper();
                                    break;
                            }
          
                            break;
                    }
                }
                return true;
            }
            return false;
        }

        protected override void OnUnExecuteOneStep()
        {
            // Undo removes the whole measurement, not one point; the item waits for a new click
            // only if it is still the root's selected item, otherwise it goes Idle.
            if (this.GeoFeature != null)
            {
                GeoFeature.DetachGeometry();
                GeoFeature = null;
                State = this.Root.SelectedItem == this ? ItemStates.Waiting : ItemStates.Idle;
                _cardiacAxisStep = CardiacAxisStep.None;
            }
        }

        protected internal override void OnDeActivate()
        {
            base.OnDeActivate();
            CaliperExtension.ShowCaliper();
            if (GeoFeature != null)
            {
                this.GeoFeature.ActivePointIndex = -1;
            }
        }

        internal class CardiacAxisCal : Calculator<CardiacAxis>
        {
            protected internal override string[] SupportedOutputKeys { get { return new[] { "Angle" }; } }

            public CardiacAxisCal(CardiacAxis refItem) : base(refItem) { }

            internal CardiacAxisCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.GeoFeature != null)
                {
                    if (this.RefItem.GeoFeature.Points.Count==4)
                    {
                        var points=RefItem.GeoFeature.Points;
                        // Each line becomes the vector from its second point to its first: for a
                        // baseline (0,0)-(10,0) and a line (0,0)-(0,10), l1 is (-10,0), l2 is
                        // (0,-10), and AngleBetween gives 90.
                        var l1=points[0]-points[1];
                        var l2=points[2]-points[3];
                        // AngleBetween is signed between -180 and 180, so Math.Abs yields 0 to 180
                        // whichever way the second line was drawn.
                        var tmpValue = Math.Abs(Vector.AngleBetween(l1, l2));
                        this.RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(tmpValue), Unit.degree, true);
                    }
                    else
                    {
                        this.RefItem.GeoFeature.UpdateValue(PrimaryOutput, float.NaN, Unit.degree, true);
                    }
                }
            }
        }
    }
}
