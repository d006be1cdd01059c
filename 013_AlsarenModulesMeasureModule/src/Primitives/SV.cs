/*
 * Combines a straight-line diameter child and a semi-manual trace child to derive SV, SI, CO and
 * CI. The constructor builds both children from the meta's "SV Diam" and "TA" entries. Input goes
 * to whichever child is current. SVCal clears the previous values, converts the diameter to mm and
 * takes VTI from the Doppler trace's auto values. It then adds heart rate and body surface area
 * and publishes what can be computed, or NaN on the primary output when the inputs are missing.
 */
using System;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    public class SV : ProtocolItem
    {
        internal static readonly string ItemDiamKey = "SV Diam";

        internal static readonly string ItemTraceKey = "TA";

        /// <summary>
        /// The meta must contain both child keys. Children are added in the order Diam, then TA.
        /// </summary>
        protected SV(ItemMeta meta, IMeasureItem parent = null) : base(meta, false, parent) {
            Diam = meta.ChildItems[ItemDiamKey].CreateItem(this) as StraightLine;
            TA = meta.ChildItems[ItemTraceKey].CreateItem(this) as SemiManualTrace;
            ChildItems.Add(Diam);
            ChildItems.Add(TA);
        }

        public StraightLine Diam { get; private set; }
        public SemiManualTrace TA { get; private set; }

        /// <summary>
        /// Requires a meta whose base type is Sv and throws ArgumentException otherwise.
        /// </summary>
        internal static SV Create(ItemMeta meta, IMeasureItem parent) {
            if (meta == null || meta.BaseType != MeasureTypes.Sv) {
                throw new ArgumentException();
            }
            var sv = new SV(meta, parent);
            sv.Calculator = new SVCal(sv);
            return sv;
        }

        /// <summary>
        /// Returns false when no child is current. Otherwise the child's own result is returned.
        /// </summary>
        protected override bool OnExecute(PointInfo args) {
            return CurrentChildItem != null &&
                   CurrentChildItem.Execute(args);
        }

        internal class SVCal : Calculator<SV>
        {
            protected internal override string[] SupportedOutputKeys { get { return new string[] { "SV", "SI", "CO", "CI" }; } }

            public SVCal(SV item) : base(item) {
            }

            public SVCal() {
            }

            protected override void OnCalculate() {
                // Returns without clearing when there is no feature.
                if (this.RefItem.Feature == null) {
                    return;
                }
                var trace = this.RefItem.TA.Feature as DopplerTraceFeature;
                var diam = this.RefItem.Diam.GeoFeature;
                (this.RefItem.Feature.Values as NotifyDictionary<ValueBase>).Clear();
                float distance;
                // Needs a diameter, a Doppler trace, and a successful conversion of the diameter
                // length to mm. If any is missing, only the primary output is set, to NaN in cm/s.
                if(diam != null && trace != null && ((float)diam.Length).TryConvertUnit(diam.XUnit, Unit.mm, out distance)) {
                    var vti = trace.AutoMeasureValues.TryGetItem("VTI");
                    var hr = ValueReferenceProcessor.FindHeartRateValue(this.RefItem, diam.HostArea);
                    float sv = float.NaN;
                    float co = float.NaN;
                    float si = float.NaN;
                    float ci = float.NaN;

                    float bsa = float.NaN;
                    // BSA stays NaN when no measure service is registered, which suppresses SI and
                    // CI.
                    IMeasureService service = ServiceManager.Instance.GetService<IMeasureService>();
                    if (service != null) bsa = service.Settings.GetCurrentExamBSA();

                    // Each value depends on the one before. SV needs distance and VTI, SI needs SV
                    // and BSA, CO needs SV and heart rate, and CI needs SV, BSA and heart rate.
                    if (!float.IsNaN(distance) && vti != null && !float.IsNaN(vti.Value)) {
                        sv = GeneralFormulas.SV_Diam(distance, vti.Value);
                        if (!float.IsNaN(bsa)) si = CardiacFormulas.SI(sv, bsa);
                    }
                    if (hr != null && !float.IsNaN(hr.Value) && !float.IsNaN(sv)) {
                        co = CardiacFormulas.CO(sv, hr.Value);
                        if (!float.IsNaN(bsa)) ci = CardiacFormulas.CI(sv, bsa, hr.Value);
                    }

                    // SV and SI are always written, possibly as NaN, while CO and CI are written
                    // only when they are numbers. Example: with no heart rate, SV and SI appear
                    // and CO and CI stay absent after the clear.
                    foreach (var output in Outputs) {
                        if (string.Equals(output.Name, "SV")) {
                            this.RefItem.Feature.UpdateValue(output, this.RoundValue(sv), Unit.ml, true);
                        }
                        else if (string.Equals(output.Name, "CO") && !float.IsNaN(co)) {
                            this.RefItem.Feature.UpdateValue(output, this.RoundValue(co), Unit.Lmin, true);
                        }
                        else if (string.Equals(output.Name, "SI")) {
                            this.RefItem.Feature.UpdateValue(output, this.RoundValue(si), Unit.mlm2, true);
                        }
                        else if (string.Equals(output.Name, "CI") && !float.IsNaN(ci)) {
                            this.RefItem.Feature.UpdateValue(output, this.RoundValue(ci), Unit.Lminm2, true);
                        }
                    }
                }
                else {
                    this.RefItem.Feature.UpdateValue(this.PrimaryOutput, float.NaN, Unit.cms, true);
                }
            }
        }
    }
}
