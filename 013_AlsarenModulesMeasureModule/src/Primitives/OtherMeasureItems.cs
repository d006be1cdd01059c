/*
 * Defines composite protocol measurements built from child measure items, each combining the
 * children's results through a nested calculator. Each factory checks the meta's BaseType,
 * constructs the item, which creates its children from meta.ChildItems by key, and then attaches
 * the calculator. The calculator reads the children's features and writes its outputs into the
 * parent's Feature. FlowAreaByVTI and Pisa combine a line length with Doppler trace auto-measured
 * values through CardiacFormulas and write NaN when an input is missing. TwoSV hands its two SV
 * children to a ratio calculator, and Afi sums four line values, counting missing ones as zero.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class FlowAreaByVTI : ProtocolItem
    {
        /// <summary>
        /// Keys the constructor uses to look up each child in meta.ChildItems.
        /// </summary>
        internal static readonly string ItemOTDiamKey = "OTDiam";
        internal static readonly string ItemOTTraceKey = "OTTrace";
        internal static readonly string ItemVTITraceKey = "VTI";

        /// <summary>
        ///     Gets the OT Diameter item which is a two-point straight line.
        /// </summary>
        public StraightLine OTDiam { get; private set; }

        /// <summary>
        ///     Gets the OT Trace item which is a semi-manual trace.
        /// </summary>
        public SemiManualTrace OTTrace { get; private set; }

        /// <summary>
        ///     Gets the VTI Trace item which is a semi-manual trace.
        /// </summary>
        public SemiManualTrace VTITrace { get; private set; }

        /// <summary>
        /// Each child is created with this item as parent and cast with as, so a child of the wrong
        /// type becomes null. The three children are registered in ChildItems only when every cast
        /// succeeds.
        /// </summary>
        protected FlowAreaByVTI(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            OTDiam = meta.ChildItems[ItemOTDiamKey].CreateItem(this) as StraightLine;
            OTTrace = meta.ChildItems[ItemOTTraceKey].CreateItem(this) as SemiManualTrace;
            VTITrace = meta.ChildItems[ItemVTITraceKey].CreateItem(this) as SemiManualTrace;

            if (OTDiam != null && OTTrace != null && VTITrace != null)
            {
                ChildItems.Add(OTDiam);
                ChildItems.Add(OTTrace);
                ChildItems.Add(VTITrace);
            }
        }

        internal static FlowAreaByVTI Create(ItemMeta meta, IMeasureItem parent)
        {
            // A null meta, or a meta of another base type, throws before any child is created. The
            // calculator is attached only after construction finishes.
            if (meta == null || meta.BaseType != MeasureTypes.FlowAreaByVTI)
            {
                throw new ArgumentException();
            }

            var measureItem = new FlowAreaByVTI(meta, parent);
            measureItem.Calculator = new FlowAreaByVtiCal(measureItem);

            return measureItem;
        }

        #region FlowAreaByVtiCal class

        internal class FlowAreaByVtiCal : Calculator<FlowAreaByVTI>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "Flow Area" }; }
            }

            internal FlowAreaByVtiCal(FlowAreaByVTI item) : base(item) { }

            internal FlowAreaByVtiCal() { }

            /// <summary>
            /// Flow area is computed only when the diameter line has geometry and both traces are
            /// Doppler trace features with a VTI auto-measure. In every other case lfArea stays
            /// NaN, and that NaN is still written to the output.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    var lfArea = Single.NaN;

                    var otTraceFeature = RefItem.OTTrace.Feature as DopplerTraceFeature;
                    var vtiTraceFeature = RefItem.VTITrace.Feature as DopplerTraceFeature;

                    if (RefItem.OTDiam.GeoFeature != null && otTraceFeature != null && vtiTraceFeature != null)
                    {
                        var lfOTDiam = Single.NaN;
                        // The line length is cast to float and converted from the line's X unit to
                        // cm. A failed conversion skips the formula and leaves the area NaN.
                        if (((float)RefItem.OTDiam.GeoFeature.Length).TryConvertUnit(RefItem.OTDiam.GeoFeature.XUnit, Unit.cm, out lfOTDiam))
                        {
                            var otVtiValue = otTraceFeature.AutoMeasureValues.TryGetItem("VTI");
                            var vtiVtiValue = vtiTraceFeature.AutoMeasureValues.TryGetItem("VTI");

                            if (otVtiValue != null && vtiVtiValue != null &&
                                !(Single.IsNaN(lfOTDiam) || Single.IsNaN(otVtiValue.Value) || Single.IsNaN(vtiVtiValue.Value)))
                            {
                                lfArea = CardiacFormulas.FlowAreaByVTI(lfOTDiam, otVtiValue.Value, vtiVtiValue.Value);
                            }
                        }
                    }

                    // Only outputs configured with the name Flow Area are written, in cm².
                    foreach (OutputItem outputItem in Outputs)
                    {
                        if (string.Equals(outputItem.Name, "Flow Area"))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfArea), Unit.cm2, true);
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// PISA in M/R Hemodynamics
    /// </summary>
    public class Pisa : ProtocolItem
    {
        /// <summary>
        /// Radius and VTI index meta.ChildItems. Placeholder, Vmax, RV, EROA, Flow Rate and Als.Vel
        /// are the calculator's output names.
        /// </summary>
        internal static readonly string PlaceholderKey = "Placeholder";
        internal static readonly string RadiusKey = "Radius";
        public static readonly string AlsVelKey = "Als.Vel";
        internal static readonly string VTIKey = "VTI";
        internal static readonly string SVKey = "SV";
        internal static readonly string VmaxKey = "Vmax";
        internal static readonly string RVKey = "RV";
        internal static readonly string EROAKey = "EROA";
        internal static readonly string FlowRateKey = "Flow Rate";

        public StraightLine Radius { get; private set; }

        public SemiManualTrace VTITrace { get; private set; }

        public SV Sv { get; private set; }

        /// <summary>
        /// Set value by user
        /// </summary>
        public FloatValue AlsVel { get; private set; }

        /// <summary>
        /// Only the radius line and the VTI trace become children. The aliasing velocity is a value
        /// held on this item, not a child item.
        /// </summary>
        protected Pisa(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, false, parent)
        {
            Radius = meta.ChildItems[RadiusKey].CreateItem(this) as StraightLine;
            VTITrace = meta.ChildItems[VTIKey].CreateItem(this) as SemiManualTrace;


            if (Radius != null && VTITrace != null)
            {
                ChildItems.Add(Radius);
                ChildItems.Add(VTITrace);

            }

            // The value starts at 40 cm/s, but OnInitialize resets it to NaN. After
            // initialization, EROA, RV and Flow Rate therefore stay NaN until UpdateAlsVelocity
            // supplies a value.
            AlsVel = new FloatValue(AlsVelKey)
            {
                Value = 40f,
                Description = "Aliasing Velocity",
                Unit = Unit.cms,
                TargetUnit = Unit.cms
            };
        }

        /// <summary>
        /// Stores the new velocity in AlsVel's own unit and recalculates at once, so the outputs
        /// reflect it. The Calculator is assigned only in Create.
        /// </summary>
        public void UpdateAlsVelocity(float alsVel)
        {
            AlsVel.Value = alsVel;
            Calculator.Calculate();
        }

        internal static Pisa Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.PISA)
            {
                throw new ArgumentException();
            }

            var measureItem = new Pisa(meta, parent);
            measureItem.Calculator = new PisaCal(measureItem);

            return measureItem;
        }

        protected override bool OnInitialize(MeasuredFeature measuredFeature)
        {
            // Clears the aliasing velocity on every initialization, before the base initialization
            // runs.
            if (AlsVel != null && !Single.IsNaN(AlsVel.Value))
                AlsVel.Value = Single.NaN;

            return base.OnInitialize(measuredFeature);
        }

        #region PisaCal class

        internal class PisaCal : Calculator<Pisa>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { PlaceholderKey, VmaxKey, RVKey, EROAKey, FlowRateKey, AlsVelKey }; }
            }

            internal PisaCal(Pisa item)
                : base(item) { }

            internal PisaCal() { }

            /// <summary>
            /// All values are cleared first, so outputs from an earlier run do not remain. The
            /// primary output is then written as a string entry carrying its name and descriptions,
            /// ahead of the numeric outputs.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem.Feature != null)
                {
                    RefItem.Feature.Values.Clear();

                    if (PrimaryOutput != null)
                    {
                        RefItem.Feature.UpdateValue(
                            PrimaryOutput.Name, new StringValue(PrimaryOutput.Name)
                            {
                                Description = PrimaryOutput.Description,
                                BriefDescription = PrimaryOutput.BriefDescription
                            });
                    }

                    #region Radius

                    var lfRadius = Single.NaN;
                    // The radius is converted to cm. Without geometry it stays NaN.
                    if (RefItem.Radius.GeoFeature != null)
                    {
                        ((float)RefItem.Radius.GeoFeature.Length).TryConvertUnit(RefItem.Radius.GeoFeature.XUnit, Unit.cm, out lfRadius);
                    }

                    #endregion

                    #region Velocity Integral

                    var lfVTI = Single.NaN;
                    var lfVmax = Single.NaN;

                    var traceFeature = RefItem.VTITrace.Feature as DopplerTraceFeature;
                    // VTI and Vmax come from the trace's auto-measured values. A missing or NaN
                    // entry leaves the value NaN.
                    if (traceFeature != null)
                    {
                        var vtiValue = traceFeature.AutoMeasureValues.TryGetItem("VTI");
                        if (vtiValue != null && !Single.IsNaN(vtiValue.Value)) lfVTI = vtiValue.Value;

                        var vMaxValue = traceFeature.AutoMeasureValues.TryGetItem("Vmax");
                        if (vMaxValue != null && !Single.IsNaN(vMaxValue.Value)) lfVmax = vMaxValue.Value;
                    }

                    #endregion

                    #region Aliasing velocity

                    var lfAlsVel = Single.NaN;
                    // Converted from its stored unit to cm/s, so the formulas receive the velocity
                    // in cm/s.
                    if (RefItem.AlsVel != null && !Single.IsNaN(RefItem.AlsVel.Value))
                    {
                        RefItem.AlsVel.Value.TryConvertUnit(
                            RefItem.AlsVel.Unit, Unit.cms, out lfAlsVel);
                    }

                    #endregion

                    #region Calculate EROA RV FlowRate

                    var lfEROA = Single.NaN;
                    var lfRV = Single.NaN;
                    var lfFlowRate = Single.NaN;

                    // All four inputs are required. RV is derived from the EROA computed just
                    // before it, so these calls must stay in this order. The Vmax and aliasing
                    // velocity outputs are still written when the other three are NaN.
                    if (!(Single.IsNaN(lfRadius) || Single.IsNaN(lfVTI) || Single.IsNaN(lfVmax) || Single.IsNaN(lfAlsVel)))
                    {
                        lfEROA = CardiacFormulas.MREROA(lfRadius, lfAlsVel, lfVmax);
                        lfRV = CardiacFormulas.MRRV(lfEROA, lfVTI);
                        lfFlowRate = CardiacFormulas.MRFlowRate(lfRadius, lfAlsVel);
                    }

                    #endregion

                    // Each configured output is matched by name and written in its fixed unit. The
                    // placeholder is not matched here because it was already written above.
                    foreach (OutputItem outputItem in Outputs)
                    {
                        if (string.Equals(outputItem.Name, VmaxKey))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfVmax), Unit.cms, true);
                        }
                        else if (string.Equals(outputItem.Name, RVKey))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfRV), Unit.ml, true);
                        }
                        else if (string.Equals(outputItem.Name, FlowRateKey))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfFlowRate), Unit.mls, true);
                        }
                        else if (string.Equals(outputItem.Name, EROAKey))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfEROA), Unit.cm2, true);
                        }
                        else if (string.Equals(outputItem.Name, AlsVelKey))
                        {
                            RefItem.Feature.UpdateValue(outputItem, RoundValue(lfAlsVel), Unit.cms, true);
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Pairs two SV items, Qp and Qs, and exposes them through IParameterAb for the ratio
    /// calculator.
    /// </summary>
    public class TwoSV : ProtocolItem, IParameterAb
    {
        internal static readonly string QpKey = "Qp";
        internal static readonly string QsKey = "Qs";

        public SV Qp { get; private set; }
        public SV Qs { get; private set; }

        /// <summary>
        /// ParamA maps to Qp and ParamB maps to Qs.
        /// </summary>
        IMeasureItem IParameterAb.ParamA { get { return Qp; } }
        IMeasureItem IParameterAb.ParamB { get { return Qs; } }

        internal TwoSV(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            Qp = meta.ChildItems[QpKey].CreateItem(this) as SV;
            Qs = meta.ChildItems[QsKey].CreateItem(this) as SV;

            ChildItems.Add(Qp);
            ChildItems.Add(Qs);
        }

        /// <summary>
        /// Only the BaseType is checked here. The calculator receives GetValue, which it uses to
        /// pull each child's value.
        /// </summary>
        internal static TwoSV CreateQpQs(ItemMeta meta, IMeasureItem parent)
        {
            if (meta.BaseType != MeasureTypes.QpQs)
            {
                throw new ArgumentException();
            }

            var measureItem = new TwoSV(meta, parent);
            measureItem.Calculator = new QpQsCalculator(measureItem, GetValue);

            return measureItem;
        }

        /// <summary>
        /// Returns the child's "SV" entry as a FloatValue. It returns null when the item is not an
        /// SV, has no feature, lacks the SV entry, or holds another value type.
        /// </summary>
        private static FloatValue GetValue(IMeasureItem measureItem)
        {
            ValueBase target = null;
            var sv = measureItem as SV;

            if (sv != null && sv.Feature != null)
            {
                sv.Feature.Values.TryGetValue("SV", out target);

            }
            return target as FloatValue;

        }

        #region QpQsCalculator class

        /// <summary>
        /// Adds nothing to AbRatioCal; it only forwards the item and the value accessor.
        /// </summary>
        private class QpQsCalculator : AbRatioCal
        {
            public QpQsCalculator(ProtocolItem twoStuff, Func<IMeasureItem, FloatValue> getValueFunc = null)
                : base(twoStuff, getValueFunc)
            {

            }
        }

        #endregion
    }

    public class MultiQpQs : MultiMethodItem
    {
        /// <summary>
        /// The type check runs after the base constructor has already received meta. Any BaseType
        /// other than MultiQpQs throws ArgumentException.
        /// </summary>
        public MultiQpQs(ItemMeta meta, IMeasureItem parent = null)
            : base(meta, parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.MultiQpQs)
            {
                throw new ArgumentException();
            }
        }

        public static MultiQpQs Create(ItemMeta meta, IMeasureItem parent)
        {
            return new MultiQpQs(meta, parent);
        }
    }

    /// <summary>
    /// AFI = Q1 + Q2 + Q3 + Q4
    /// </summary>
    internal class Afi : ProtocolItem
    {
        internal static readonly string LineQ1Key = "Q1";
        internal static readonly string LineQ2Key = "Q2";
        internal static readonly string LineQ3Key = "Q3";
        internal static readonly string LineQ4Key = "Q4";

        public StraightLine Q1 { get; private set; }

        public StraightLine Q2 { get; private set; }

        public StraightLine Q3 { get; private set; }

        public StraightLine Q4 { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        internal Afi(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            // The four lines are created by key. They are registered only if every cast to
            // StraightLine succeeds.
            Q1 = meta.ChildItems[LineQ1Key].CreateItem(this) as StraightLine;
            Q2 = meta.ChildItems[LineQ2Key].CreateItem(this) as StraightLine;
            Q3 = meta.ChildItems[LineQ3Key].CreateItem(this) as StraightLine;
            Q4 = meta.ChildItems[LineQ4Key].CreateItem(this) as StraightLine;

            if (Q1 != null && Q2 != null && Q3 != null && Q4 != null)
            {
                ChildItems.Add(Q1);
                ChildItems.Add(Q2);
                ChildItems.Add(Q3);
                ChildItems.Add(Q4);
            }
        }

        /// <summary>
        /// CreateAfi MeasureItem factory method.
        /// </summary>
        internal static Afi CreateAfi(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.Afi)
            {
                throw new ArgumentException();
            }

            var afi = new Afi(meta, parent);
            afi.Calculator = new AfiSumCal(afi);
            return afi;
        }

        #region AfiSumCal class

        internal class AfiSumCal : Calculator<Afi>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "AFI" }; }
            }

            public AfiSumCal(Afi item)
                : base(item)
            {
            }

            public AfiSumCal()
            {
            }

            /// <summary>
            /// Each quadrant contributes its FloatValue, or 0 when it has no feature or its value
            /// is not a FloatValue. The unit comes from the last quadrant that had a value, and the
            /// values are added without unit conversion. Example: Q1 3.2, Q2 4.1, Q3 missing and Q4
            /// 2.0 give 9.3 in Q4's unit. With no values at all, the result is 0 with Unit.None.
            /// </summary>
            protected override void OnCalculate()
            {
                if (RefItem != null && RefItem.Feature != null)
                {
                    double lfValueQ1 = 0;
                    double lfValueQ2 = 0;
                    double lfValueQ3 = 0;
                    double lfValueQ4 = 0;
                    Unit newUnit = Unit.None;

                    // get Q1, Q2, Q3, Q4 values
                    if (RefItem.Q1.Feature != null)
                    {
                        var feature = RefItem.Q1.Feature.Value as FloatValue;
                        if (feature != null)
                        {
                            lfValueQ1 = feature.Value;
                            newUnit = feature.Unit;
                        }
                    }

                    if (RefItem.Q2.Feature != null)
                    {
                        var feature = RefItem.Q2.Feature.Value as FloatValue;
                        if (feature != null)
                        {
                            lfValueQ2 = feature.Value;
                            newUnit = feature.Unit;
                        }
                    }

                    if (RefItem.Q3.Feature != null)
                    {
                        var feature = RefItem.Q3.Feature.Value as FloatValue;
                        if (feature != null)
                        {
                            lfValueQ3 = feature.Value;
                            newUnit = feature.Unit;
                        }
                    }

                    if (RefItem.Q4.Feature != null)
                    {
                        var feature = RefItem.Q4.Feature.Value as FloatValue;
                        if (feature != null)
                        {
                            lfValueQ4 = feature.Value;
                            newUnit = feature.Unit;
                        }
                    }

                    // The sum is taken in double and rounded by RoundValue before it is written to
                    // the primary output.
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue((lfValueQ1 + lfValueQ2 + lfValueQ3 + lfValueQ4)), newUnit, true);
                }
            }
        }

        #endregion
    }

}
