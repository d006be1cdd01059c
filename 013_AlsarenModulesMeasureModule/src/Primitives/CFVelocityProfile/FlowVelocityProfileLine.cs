/*
 * Color-flow velocity profile line. Activation switches on profile computation for each non-replay
 * visual that has flow, and deactivation switches it off and discards a line that was never
 * started. While the item waits, hovering creates a line whose end point is NaN; OnExecuted
 * detects this and computes only the velocity at the pointer. When the line is finished,
 * velocities sampled along it are sent to the measure service's profile. CreateVelocityProfile
 * attaches the VelocityProfileCal that does the calculations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.MeasureModule.Formulas;
namespace Alsaren.Modules.MeasureModule.Primitives.CFVelocityProfile
{
	public class FlowVelocityProfileLine : StraightLine
	{
		public FlowVelocityProfileLine (ItemMeta meta, IMeasureItem parent)
			: base (meta, parent)
		{
		}

		/// <summary>
		/// The measured feature is dropped, so base initialization always receives null.
		/// </summary>
		protected override bool OnInitialize (StraightLineFeature measuredFeature)
		{
			return base.OnInitialize (null);
		}

		protected internal override void OnActivate ()
		{
			ICollection<IVisual> visuals = ServiceManager.Instance.GetService<IProbeManager> ().ScanImage.CurrentVisuals.Values;
			foreach (var visual in visuals) {
				if (visual is ISpecialReplayVisual) {
					continue;
				}
				// start to compute flow profile
				if (visual.Flow != null) {
					visual.SetParameter (visual.Flow, RecordParams.visual_cf_vpline_switch, true);
				}
			}
		}

		protected internal override void OnDeActivate ()
		{
			ICollection<IVisual> visuals = ServiceManager.Instance.GetService<IProbeManager> ().ScanImage.CurrentVisuals.Values;
			foreach (var visual in visuals) {
				if (visual is ISpecialReplayVisual) {
					continue;
				}
				// stop to compute flow profile;
				if (visual.Flow != null) {
					visual.SetParameter (visual.Flow, RecordParams.visual_cf_vpline_switch, false);
				}
			}
			// Deactivating while still Waiting with a hover feature present deletes that feature
			// and undoes all steps, so no half-drawn line remains.
			if (State == ItemStates.Waiting && this.Feature != null) {
				ServiceManager.Instance.GetService<IMeasureService> ()
					.DeleteTopFeature (this.Feature);
				UnExecute (UnExecuteAction.AllSteps);
			}
		}

		protected override bool OnExecute (PointInfo args)
		{
			// Input is refused when the area has no mode or shows a special replay visual.
			if (args.VisualArea.Mode == null || args.VisualArea.Mode.Visual as ISpecialReplayVisual != null) {
				return false;
			}
			// A hover in Waiting creates the placeholder feature once and returns without calling
			// the base, so the item stays in Waiting.
			if (State == ItemStates.Waiting) {
				if (args.Action == PointAction.Hover) {
					if (GeoFeature == null)
						GeoFeature = new StraightLineFeature (
							args.LogicPoint,
							new System.Windows.Point (double.NaN, double.NaN),
							this,
							args.XUnit,
							args.YUnit);
					return true;
				}
			}
			// State is captured before the base call changes it. The profile is sent only on the
			// Running to Finished transition, not when an already finished line is executed again.
			var preState = State;
			var isCompleted = base.OnExecute (args);
			if (isCompleted && preState == ItemStates.Running && State == ItemStates.Finished) {
				var values = VelocityProfileCal.ProfileFlowVelocity (GeoFeature.HostArea.Mode.Visual,
					                                                GeoFeature.StartPoint,
					                                                GeoFeature.EndPoint);
				var profile = ServiceManager.Instance.GetService<IMeasureService> ().FlowVelocityProfile;
				profile.UpdateProfileLine (Feature, values);
			}
			return isCompleted;
		}

		protected override void OnExecuted (PointInfo args)
		{
			if (this.GeoFeature != null && Calculator != null) {
				// An end point with both coordinates NaN marks the hover placeholder. The
				// point-based calculation then evaluates the pointer position instead of a full
				// line.
				if (double.IsNaN(GeoFeature.EndPoint.X) && double.IsNaN (GeoFeature.EndPoint.Y)) {
					var calculator = (IGeoCalculator)Calculator;
					calculator.Calculate (args);
				} else {
					Calculator.Calculate ();
				}
			}
		}

		internal static StraightLine CreateVelocityProfile (ItemMeta meta, IMeasureItem parent)
		{
			if (meta == null ||
			    meta.BaseType != MeasureTypes.FlowVelocityProfile) {
				throw new ArgumentException ();
			}
			var item = new FlowVelocityProfileLine (meta, parent);
			item.Calculator = new VelocityProfileCal (item);
			return item;
		}

		internal class VelocityProfileCal : Calculator<FlowVelocityProfileLine>, IGeoCalculator
		{
			/// <summary>
			/// OnCalculate writes only CFVP-A and CFVP-B, in cm/s; nothing here writes CFVP.
			/// </summary>
			private static readonly string[] OutputKeys = new []{"CFVP", "CFVP-A", "CFVP-B"};
			protected internal override string[] SupportedOutputKeys {
				get {
					return OutputKeys;
				}
			}

			public VelocityProfileCal (FlowVelocityProfileLine refItem)
				: base (refItem)
			{
			}

			internal VelocityProfileCal()
			{
			}

			/// <summary>
			/// CFVP-A is the velocity at the start point and CFVP-B the velocity at the end point.
			/// </summary>
			protected override void OnCalculate ()
			{
				var feature = RefItem.GeoFeature;
				if (feature != null) {
					var visual = feature.HostArea.Mode.Visual;
					var value = ComputeFlowVelocity (visual, feature.StartPoint);
					RefItem.GeoFeature.UpdateValue (
						Outputs ["CFVP-A"], RoundValue (value), Unit.cms);
					value = ComputeFlowVelocity (visual, feature.EndPoint);
					RefItem.GeoFeature.UpdateValue (
						Outputs ["CFVP-B"], RoundValue (value), Unit.cms);
				}
			}

			/// <summary>
			/// Writes the velocity at the current pointer position into CFVP-A. This is used while
			/// only the start of the line exists.
			/// </summary>
			public void Calculate (PointInfo pointInfo)
			{
				var visual = pointInfo.VisualArea.Mode.Visual;
				var value = ComputeFlowVelocity(visual, pointInfo.LogicPoint);
				RefItem.GeoFeature.UpdateValue(
					Outputs["CFVP-A"], RoundValue(value), Unit.cms);
			}

			/// <summary>
			/// Each endpoint is converted back through the tissue viewport and clamped into 0..1;
			/// for example, an X of 1.2 becomes 1 and -0.1 becomes 0. The four coordinates are sent
			/// in the order start X, start Y, end X, end Y. Each returned value is rounded to 3
			/// decimals. Without flow, or with a null result, the array is empty.
			/// </summary>
			internal static double[] ProfileFlowVelocity (IVisual visual, Point startPoint, Point endPoint)
			{
				var valueList = new List<double> ();
				var st = visual.PrimaryTissueArea.ViewPort.ConvertBack (startPoint);
				var ed = visual.PrimaryTissueArea.ViewPort.ConvertBack (endPoint);
				if (visual.Flow != null) {
					var points = new double[]{ Math.Max (0, Math.Min (1, st.X)),
						Math.Max (0, Math.Min (1, st.Y)),
						Math.Max (0, Math.Min (1, ed.X)),
						Math.Max (0, Math.Min (1, ed.Y)) };
					var values = ((IProcessManager)visual).ComputeParameter (RecordParams.visual_cf_vpline_switch, points) as double[];
					if (values != null) {
						foreach (var item in values) {
							valueList.Add (Math.Round (item, 3));
						}
					}
				}
				return valueList.ToArray ();
			}

			/// <summary>
			/// Sends a single clamped X,Y pair and accepts only a one-element result. Any other
			/// length, a null result or a visual without flow gives NaN.
			/// </summary>
			internal static double ComputeFlowVelocity(IVisual visual, Point logicalPoint)
			{
				var point = visual.PrimaryTissueArea.ViewPort.ConvertBack (logicalPoint);
				if (visual.Flow != null) {
					var points = new double[]{
						Math.Max (0, Math.Min (1, point.X)),
						Math.Max (0, Math.Min (1, point.Y))
					};
					var value = ((IProcessManager)visual).ComputeParameter (RecordParams.visual_cf_vpline_switch,
						points) as double[];
					if (value != null && value.Length == 1) {
						return value [0];
					}
				}
				return double.NaN;
			}
		}
	}
}
