/*
 * Adds a flow-velocity point measurement. A factory checks the item meta and attaches a
 * calculator. Execution returns false when the visual area has no mode or shows a special replay
 * visual. Activation and deactivation switch the narrow flow line on or off for each non-replay
 * visual that has flow data. The nested calculator skips the base calculation; its Calculate asks
 * FlowVelocityProfileLine.VelocityProfileCal for the velocity at the logic point and writes the
 * rounded value, in cm/s, to the primary output.
 */
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.RenderModule;
using Alsaren.Models.Base.Visuals;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;

namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
    public class FlowVelocityLocation : Location
    {
        internal FlowVelocityLocation(ItemMeta meta, IMeasureItem parent)
            : base(meta, parent, true)
        {
        }

        internal static Location CreateFlowVelocity(ItemMeta meta, IMeasureItem parent)
        {
            // Only metas whose BaseType is FlowVelocity are accepted; a null meta or any other
            // type throws an ArgumentException with no message.
            if ((meta == null) || (meta.BaseType != MeasureTypes.FlowVelocity))
            {
                throw new System.ArgumentException();
            }
            var result = new FlowVelocityLocation(meta, parent);
            // The calculator takes the finished location as its reference item, so it can only be
            // built and assigned after construction.
            result.Calculator = new FlowVelocityCal(result);
            return result;
        }

        protected override bool OnInitialize(LocationFeature measuredFeature)
        {
            // The measured feature passed in is dropped and the base is initialized with null.
            return base.OnInitialize(null);

        }

        protected override bool OnExecute(PointInfo args)
        {
            // Mode is checked before Mode.Visual is read; a null mode or a special replay visual
            // returns false without running the base.
            if ((args.VisualArea.Mode == null)
                || (args.VisualArea.Mode.Visual is ISpecialReplayVisual))
            {
                return false;
            }
            return base.OnExecute(args);
        }
        protected internal override void OnActivate()
        {
            // Visuals whose Flow is null, and special replay visuals, are left unchanged.
            var visuals = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values;
            foreach (IVisual visual in visuals)
            {
                if (!(visual is ISpecialReplayVisual) && visual.Flow != null)
                {
                    visual.SetParameter(visual.Flow, RecordParams.REC_SHOW_NARROW_FLOW_LINE, true);
                }
            }
        }

        protected internal override void OnDeActivate()
        {
            var visuals = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.CurrentVisuals.Values;
            foreach (IVisual visual in visuals)
            {
                if (!(visual is ISpecialReplayVisual) && visual.Flow != null)
                {
                    visual.SetParameter(visual.Flow, RecordParams.REC_SHOW_NARROW_FLOW_LINE, false);
                }
            }
            // The base deactivation runs only after the flow line is switched off on every
            // eligible visual; OnActivate does not call its base.
            base.OnDeActivate();
        }

        internal class FlowVelocityCal : LocationCal, IGeoCalculator
        {
            /// <summary>
            /// Empty so that the base location calculation never runs; values come from Calculate
            /// instead.
            /// </summary>
            protected override void OnCalculate()
            {
                //do nothing, skip base's execution
            }

            internal FlowVelocityCal(Location item) : base(item)
            {
            }

            protected internal FlowVelocityCal()
            {
            }
            #region IGeoCalculator Members

            public void Calculate(PointInfo pointInfo)
            {
                // Without a geometric feature there is nothing to update, so the call does
                // nothing.
                if (RefItem.GeoFeature != null)
                {
                    var visual = pointInfo.VisualArea.Mode.Visual;
                    // The velocity is computed for the current mode's visual at the point's logic
                    // coordinates, then rounded and stored under PrimaryOutput in cm/s.
                    var velocity = FlowVelocityProfileLine.VelocityProfileCal.ComputeFlowVelocity(visual, pointInfo.LogicPoint);
                    RefItem.GeoFeature.UpdateValue(PrimaryOutput, RoundValue(velocity), Unit.cms);
                }
            }

            #endregion

            /// <summary>
            /// Builds a new one-element array on every read.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Velocity" }; }
            }
        }

    }
}
