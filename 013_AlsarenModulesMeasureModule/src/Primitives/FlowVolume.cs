/*
 * Computes flow-volume results from two drawn inputs, a diameter line and a velocity trace, in two
 * variants. FlowVolume builds its Diam line and trace from the meta's child items. Its calculator
 * turns the diameter into an area and combines it with the trace's automatic TAMAX and TAMEAN
 * values, scaling the TAMAX result by a coefficient taken from the host area's X0Angle parameter.
 * FlowVolTaMax keeps that coefficient as an editable parameter, refreshes it from X0Angle when a
 * right tap moves its trace into another area, and averages the trace point Y values itself. Both
 * calculators clear the feature's values first, so any output whose inputs are missing is written
 * as a rounded NaN.
 */
using System;
using System.Linq;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;
using Alsaren.Utilities;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Results come from FlowVolumeCal, which Create attaches; the constructor itself does not
    /// assign Calculator.
    /// </summary>
    public class FlowVolume : ProtocolItem
    {
        /// <summary>
        /// Keys looked up in meta.ChildItems to build the two child measurements; they must match
        /// the child names configured in the item's meta.
        /// </summary>
        internal static readonly string ItemDiamKey = "Diam";
        internal static readonly string ItemTATraceKey = "TAMAX";

        /// <summary>
        /// Traces;
        /// </summary>
        public StraightLine Diam { get; private set; }
        /// <summary>
        /// Supplies the TAMAX and TAMEAN values; the calculator reads them only when this trace's
        /// Feature is a DopplerTraceFeature.
        /// </summary>
        public SemiManualTrace TATrace { get; private set; }

        protected FlowVolume(ItemMeta meta, Alsaren.Modules.MeasureModule.Items.IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            // The as-casts yield null when a created child has another type, and then neither
            // child is added, so either both children are added or neither is.
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TATrace = meta.ChildItems[ItemTATraceKey].CreateItem(this) as SemiManualTrace;
            if (Diam != null && TATrace != null)
            {
                ChildItems.Add(Diam);
                ChildItems.Add(TATrace);
            }
        }

        /// <summary>
        /// Rejects a null meta or one whose BaseType is not FlowVol with ArgumentException, then
        /// attaches a FlowVolumeCal to the new item.
        /// </summary>
        internal static FlowVolume Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.FlowVol)
            {
                throw new ArgumentException();
            }
            var result = new FlowVolume(meta, parent);
            result.Calculator = new FlowVolumeCal(result);
            return result;
        }

        /// <summary>
        /// Writes FLOW VOL from TAMEAN, FLOW VOL(MAX) from TAMAX and Flow Area from the diameter;
        /// the two constants bound the angle-derived coefficient.
        /// </summary>
        internal class FlowVolumeCal : Calculator<FlowVolume>
        {
            private static readonly float CoefficientMax = 1.0f;
            private static readonly float CoefficientMin = 0.5f;
            
            /// <summary>
            /// A new array is returned on each read; these names must equal the strings compared in
            /// OnCalculate, or the matching output gets no value.
            /// </summary>
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[]
                    {
                        "FLOW VOL",
                        "FLOW VOL(MAX)",
                        "Flow Area",
                    };
                }
            }

            internal FlowVolumeCal(FlowVolume item) : base(item) {}
            internal FlowVolumeCal() { }

            protected override void OnCalculate()
            {
                // With no feature to write into, nothing is computed and existing values stay as
                // they are.
                if (RefItem.Feature != null)
                {
                    RefItem.Feature.Values.Clear(); // events
                    // All results start as NaN, so a missing input gives a rounded NaN output
                    // instead of a stale number.
                    var diamArea = float.NaN;
                    var flowVolTamax = float.NaN;
                    var averageFlowVol = float.NaN;
                    var diamLength = float.NaN;
                    // The diameter length is converted from its own X unit to cm; with no line
                    // geometry or a failed conversion, the area and both volumes stay NaN.
                    if (RefItem.Diam.GeoFeature != null
                        && ((float)RefItem.Diam.GeoFeature.Length).TryConvertUnit(
                            RefItem.Diam.GeoFeature.XUnit,
                            Unit.cm, out diamLength))
                    {
                        // The area is rounded before it enters the volume formulas, so the
                        // reported Flow Area and the area used for the volumes are the same
                        // number.
                        diamArea = (float)RoundValue(GeneralFormulas.Area(diamLength, diamLength));

                        // When the trace feature is not a DopplerTraceFeature, both volumes stay
                        // NaN while the area is still reported.
                        var traceFeature = RefItem.TATrace.Feature as DopplerTraceFeature;
                        if (traceFeature != null)
                        {
                            // 升级LVOT后，优先用公式四计算
                            var coefficient = ParseCoefficient(traceFeature);
                            // Example: if ParseCoefficient returns 0.87, FLOW VOL(MAX) is computed
                            // from TAMAX, the area and 0.87.
                            flowVolTamax = CalcualteFlowVol(traceFeature.AutoMeasureValues,
                                "TAMAX",
                                diamArea,
                                coefficient);
                            // The mean-based volume uses coefficient 1, so the angle coefficient
                            // affects only FLOW VOL(MAX).
                            coefficient = 1;
                            averageFlowVol = CalcualteFlowVol(traceFeature.AutoMeasureValues,
                                "TAMEAN",
                                diamArea,
                                coefficient);
                        }
                    }

                    // Outputs whose names match none of the three keys are skipped and hold no
                    // value after the clear above.
                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "FLOW VOL"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(averageFlowVol),
                                Unit.mls);
                        }
                        else if (string.Equals(output.Name, "FLOW VOL(MAX)"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(flowVolTamax),
                                Unit.mls);
                        }
                        else if(string.Equals(output.Name, "Flow Area"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(diamArea),
                                Unit.cm2);
                        }
                    }
                }
            }

            /// <summary>
            /// 从当前检查项目中获取LVOT系数参数，系数参数来源于多普勒调节页面中的X0Angle参数 (度数值 -> 弧度值)，
            /// </summary>
            /// <returns>返回<see cref="CoefficientMin"/>到<see cref="CoefficientMax"/>之间的取值，
            /// 及转换后的X0Angle参数值</returns>
            private float ParseCoefficient(DopplerTraceFeature traceFeature)
            {
                // Starts from the meta's Coefficient argument, defaulting to 0.75; this value is
                // returned unchanged when there is no host area, no mode, or no float X0Angle
                // parameter.
                float coefficient = RefItem.Meta.GetArgValue<float>(MeasureParam.CoefficientKey, 0.75f);
                if (traceFeature != null && traceFeature.HostArea != null)
                {
                    var mode = traceFeature.HostArea.Mode;
                    if (mode != null)
                    {
                        var x0ParamItem = mode.Parameters.TryGetItem(RecordParams.X0Angle) as FloatParameter;
                        if (x0ParamItem != null)
                        {
                            var x0Angle = x0ParamItem.Value;
                            // X0Angle is converted from degrees to radians before
                            // GeneralFormulas.FlowVolCoefficient turns it into a coefficient.
                            var x0AngleCoefficient = GeneralFormulas.FlowVolCoefficient((float)NumericTools.ToRadians(x0Angle));
                            // The angle coefficient replaces the starting value only when the meta
                            // value is not NaN; a NaN meta value is returned as NaN, and
                            // CalcualteFlowVol then returns NaN for TAMAX.
                            if (!float.IsNaN(coefficient))
                            {
                                // Clamps to the range CoefficientMin to CoefficientMax, so 0.3
                                // becomes 0.5 and 1.2 becomes 1.0.
                                if (x0AngleCoefficient < CoefficientMin)
                                {
                                    x0AngleCoefficient = CoefficientMin;
                                }
                                else if (x0AngleCoefficient > CoefficientMax)
                                {
                                    x0AngleCoefficient = CoefficientMax;
                                }
                                // Rounded to two decimals, so 0.873 becomes 0.87.
                                coefficient = (float)Math.Round(x0AngleCoefficient, 2);
                            }
                        }
                    }
                }
                return coefficient;
            }

            /// <summary>
            /// 获取LVOT的心输出量数值
            /// </summary>
            /// <param name="values">结果集合</param>
            /// <param name="taKey">TAMAX或TAMEAN</param>
            /// <param name="flowArea">LVOT面积</param>
            /// <param name="coefficient">系数参数值</param>
            /// <returns></returns>
            private float CalcualteFlowVol(INamedList<FloatValue> values, string taKey, float flowArea, float coefficient)
            {
                // Returns NaN unless the list exists, the area and coefficient are numbers, taKey
                // is TAMAX or TAMEAN, and the list holds that key with a non-NaN value;
                // GeneralFormulas.FlowVolTAMAX is used for both keys.
                float flowVol = float.NaN;
                if (values != null 
                    && !float.IsNaN(flowArea)
                    && !float.IsNaN(coefficient)
                    && (string.Equals(taKey, "TAMAX") || string.Equals(taKey, "TAMEAN")))
                {
                    var velocityTime = values.TryGetItem(taKey);
                    if (velocityTime != null && !float.IsNaN(velocityTime.Value))
                    {
                        flowVol = GeneralFormulas.FlowVolTAMAX(flowArea, velocityTime.Value, coefficient);
                    }
                }
                return flowVol;
            }
        }
    }

    /// <summary>
    /// Reads velocity directly from a plain Trace and exposes the coefficient as a FloatParameter,
    /// so a user edit or an angle update recalculates FLOW VOL.
    /// </summary>
    public class FlowVolTaMax : ProtocolItem
    {
        internal static readonly string ItemDiamKey = "Diam";
        internal static readonly string ItemTaMaxKey = "TAMAX";
        /// <summary>
        /// Names both the meta argument that seeds the coefficient and the parameter created from
        /// it.
        /// </summary>
        internal static readonly string CoefficientKey = "Coefficient";
        private static readonly float CoefficientMax = 1.0f;
        private static readonly float CoefficientMin = 0.5f;

        /// <summary>
        /// Passed to CreateLinearFloatParam together with the default, which applies when the meta
        /// has no Coefficient argument or it is empty.
        /// </summary>
        private static readonly string CoefficientMeta = "[0.5, 1, 51]";
        private static readonly string CoefficientDefaultValue = "0.75";

        /// <summary>
        /// Traces;
        /// </summary>
        public StraightLine Diam { get; private set; }
        public Trace TAMAX { get; private set; }
        public FloatParameter Coefficient { get; private set; }

        protected FlowVolTaMax(ItemMeta meta, Alsaren.Modules.MeasureModule.Items.IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TAMAX = meta.ChildItems[ItemTaMaxKey].CreateItem(this) as Trace;
            string coefficientParamValue;
            if (!meta.TryGetArgValue(CoefficientKey, out coefficientParamValue) || string.IsNullOrEmpty(coefficientParamValue))
            {
                coefficientParamValue = CoefficientDefaultValue;
            }
            Coefficient = MeasureItem.CreateLinearFloatParam(CoefficientKey,
                    CoefficientMeta, coefficientParamValue);
            // Every change to the coefficient, including the angle-derived update in OnExecute,
            // reruns the calculator through OnCoefficientChanged.
            Coefficient.ValueChanged += OnCoefficientChanged;
            // Diam and TAMAX are added to ChildItems only when both casts succeed; the Coefficient
            // parameter is created in either case and is not a child item.
            if (Diam != null && TAMAX != null)
            {
                ChildItems.Add(Diam);
                ChildItems.Add(TAMAX);
            }
        }

        /// <summary>
        /// Value changes made before a calculator is attached trigger no calculation.
        /// </summary>
        private void OnCoefficientChanged(object sender, EventArgs e)
        {
            if (Calculator != null)
            {
                Calculator.Calculate();
            }
        }

        /// <summary>
        /// A right tap while the TAMAX trace is active can leave the trace in a different visual
        /// area; the coefficient is then refreshed from that area's X0Angle.
        /// </summary>
        protected override bool OnExecute(PointInfo args)
        {
            if (CurrentChildItem == TAMAX && args.Action == PointAction.RightTap)
            {
                // The host area before the tap is kept so that the coefficient is recomputed only
                // when the area after base handling differs.
                IVisualArea beforeArea = null;
                if (TAMAX.GeoFeature != null)
                {
                    beforeArea = TAMAX.GeoFeature.HostArea;
                }
                // Base handling runs first, so the host area compared below is the one after the
                // tap.
                var preHandled = base.OnExecute(args);
                if (preHandled && TAMAX.GeoFeature != null
                    && TAMAX.GeoFeature.HostArea != null
                    && TAMAX.GeoFeature.HostArea != beforeArea)
                {
                    var mode = TAMAX.GeoFeature.HostArea.Mode;
                    if (mode != null)
                    {
                        var x0ParamItem = mode.Parameters.TryGetItem(RecordParams.X0Angle) as FloatParameter;
                        if (x0ParamItem != null)
                        {
                            var x0Angle = x0ParamItem.Value;
                            // Same derivation as FlowVolumeCal.ParseCoefficient: degrees to
                            // radians, then FlowVolCoefficient; a NaN result leaves the parameter
                            // unchanged.
                            var x0AngleCoefficient = GeneralFormulas.FlowVolCoefficient((float)NumericTools.ToRadians(x0Angle));
                            if (!float.IsNaN(x0AngleCoefficient))
                            {
                                if (x0AngleCoefficient < CoefficientMin)
                                {
                                    x0AngleCoefficient = CoefficientMin;
                                }
                                else if (x0AngleCoefficient > CoefficientMax)
                                {
                                    x0AngleCoefficient = CoefficientMax;
                                }
                                // Clamped to 0.5 to 1 and rounded to two decimals, so 0.456 gives
                                // 0.5; assigning Value raises ValueChanged and so recalculates.
                                Coefficient.Value = (float)Math.Round(x0AngleCoefficient, 2);
                            }
                        }
                    }
                }
                // The base handler's result is returned whether or not the coefficient changed.
                return preHandled;
            }
            return base.OnExecute(args);
        }

        /// <summary>
        /// Writes FLOW VOL in Unit.mlmin and Flow Area in Unit.cm2.
        /// </summary>
        internal class FlowVolTaMaxCal : Calculator<FlowVolTaMax>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get
                {
                    return new[]
                    {
                        "FLOW VOL",
                        "Flow Area"
                    };
                }
            }

            public FlowVolTaMaxCal(FlowVolTaMax item) : base(item) {}
            public FlowVolTaMaxCal() { }

            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    var flowArea = float.NaN;
                    var meanVelocity = float.NaN;
                    var diamLength = float.NaN;
                    var flowVol = float.NaN;

                    RefItem.Feature.Values.Clear(); // events

                    // The area comes only from the diameter converted to cm; a missing line or a
                    // failed conversion leaves it NaN, and FLOW VOL with it.
                    if (RefItem.Diam.GeoFeature != null
                        && ((float)RefItem.Diam.GeoFeature.Length).TryConvertUnit(
                            RefItem.Diam.GeoFeature.XUnit,
                            Unit.cm, out diamLength))
                    {
                        flowArea = (float)RoundValue(GeneralFormulas.Area(diamLength, diamLength));
                    }

                    // Mean velocity is derived from the Y values of all trace points; an absent or
                    // empty trace leaves it NaN.
                    if (RefItem.TAMAX.GeoFeature != null
                        && RefItem.TAMAX.GeoFeature.Points.Count > 0)
                    {
                        meanVelocity = GeneralFormulas.AverageVelocity(
                            RefItem.TAMAX.GeoFeature.Points.Select(x => x.Y).ToList());
                    }
                    
                    if (!float.IsNaN(flowArea) && !float.IsNaN(meanVelocity)
                        && RefItem.TAMAX.GeoFeature != null)
                    {
                        // Uses the parameter's current value, which is 0.75 unless the meta, a
                        // user edit or an angle update changed it.
                        flowVol = GeneralFormulas.FlowVolTAMAX(flowArea, meanVelocity, RefItem.Coefficient.Value);
                        var tiEnvSeconds = GeneralFormulas.TiEnv(RefItem.TAMAX.GeoFeature.Points.ToList());
                        // The flow per second is multiplied by 60 and reported in milliliters per
                        // minute. tiEnvSeconds is computed here but not used.
                        flowVol *= 60.0f;
                    }

                    foreach (var output in Outputs)
                    {
                        if (string.Equals(output.Name, "FLOW VOL"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(flowVol),
                                Unit.mlmin);
                        }
                        // This is a plain if, not an else if, so each output is tested against
                        // both names.
                        if (string.Equals(output.Name, "Flow Area"))
                        {
                            RefItem.Feature.UpdateValue(output, RoundValue(flowArea),
                                Unit.cm2);
                        }
                    }
                }
            }
        }
    }
}
