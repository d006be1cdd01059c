// Written for the build: declared nowhere in the sources. The PSA density: the prostate volume measured
// by three lines (the child MeasureTypes names "Prostate Volume"), the exam's PSA and PPSA coefficient
// (edited through PSA and PPSACoefficient, as the PSAD view model does; the measure settings keep them
// for the exam), PSAD = PSA / volume and PPSA = volume x coefficient. With no PSA entered PSAD is not
// known; the predicted PSA takes 0.12 ng/ml per ml of prostate unless the exam names another coefficient.
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives
{
    /// <summary>
    /// Has one measured child, the prostate volume. PSA and the PPSA coefficient are FloatValues
    /// held on the item itself rather than child items, so editing them does not need any
    /// measuring.
    /// </summary>
    public class PSAD : ProtocolItem
    {
        internal const float PSADefaultValue = float.NaN;
        internal const float PPSACoefficientDefaultValue = 0.12f;
        internal static readonly string ProstateVolumeKey = "Prostate Volume";

        internal PSAD(ItemMeta meta, IMeasureItem parent)
            : base(meta, false, parent)
        {
            ProstateVolume = meta.ChildItems[ProstateVolumeKey].CreateItem(this);
            ChildItems.Add(ProstateVolume);

            // The settings object is fetched once here and captured by both handlers below. Both
            // values start from whatever the current exam has stored.
            var settings = ServiceManager.Instance.GetService<IMeasureService>().Settings;
            PSA = new FloatValue("PSA") { Value = settings.GetCurrentExamPSA(), Unit = Unit.ngml };
            PPSACoefficient = new FloatValue("PPSA Coefficient") { Value = settings.GetCurrentExamPPSACoefficient(), Unit = Unit.None };
            // Each edit is written back to the exam settings first, so the stored value already
            // matches when OnExecuted(null) runs. The coefficient handler below follows the same
            // order.
            PSA.ValueChanged += (sender, e) =>
            {
                settings.SetPSA(PSA.Value);
                OnExecuted(null);
            };
            PPSACoefficient.ValueChanged += (sender, e) =>
            {
                settings.SetPPSACoefficient(PPSACoefficient.Value);
                OnExecuted(null);
            };
        }

        internal MeasureItem ProstateVolume { get; private set; }

        public FloatValue PSA { get; private set; }

        public FloatValue PPSACoefficient { get; private set; }

        internal static PSAD Create(ItemMeta meta, IMeasureItem parent)
        {
            if (meta == null || meta.BaseType != MeasureTypes.PSAD)
            {
                throw new ArgumentException();
            }

            var item = new PSAD(meta, parent);
            item.Calculator = new PSADCal(item);
            return item;
        }

        internal class PSADCal : Calculator<PSAD>
        {
            protected internal override string[] SupportedOutputKeys
            {
                get { return new[] { "PSAD", "PSA", "PPSA", "PPSA Coefficient", "Prostate Volume" }; }
            }

            public PSADCal(PSAD item) : base(item)
            {
            }

            internal PSADCal()
            {
            }

            protected override void OnCalculate()
            {
                if (RefItem.Feature == null) return;
                // The volume comes from the child's primary Value and is converted to ml. For
                // example, 20000 mm3 becomes 20 ml; with PSA 4 ng/ml that gives PSAD 4 / 20 = 0.2
                // and PPSA 20 x 0.12 = 2.4. With no child value the volume stays NaN.
                var volumeValue = RefItem.ProstateVolume.Feature != null ? RefItem.ProstateVolume.Feature.Value as FloatValue : null;
                float volume = float.NaN;
                // A failed conversion is forced back to NaN because the out argument may have been
                // overwritten during the attempt.
                if (volumeValue != null && !volumeValue.Value.TryConvertUnit(volumeValue.Unit, Unit.ml, out volume))
                {
                    volume = float.NaN;
                }
                // Only outputs present in Outputs are written, and only when their Name matches
                // one of the case labels exactly; all others are skipped without error.
                foreach (var output in Outputs)
                {
                    switch (output.Name)
                    {
                        case "PSAD":
                            RefItem.Feature.UpdateValue(output, RoundValue(UrologyFormulas.PSAD(RefItem.PSA.Value, volume)), Unit.UnitMlSqcm);
                            break;
                        case "PSA":
                            // PSA and the coefficient are echoed as outputs, rounded like the
                            // computed values, so the entered inputs appear among the results.
                            RefItem.Feature.UpdateValue(output, RoundValue(RefItem.PSA.Value), Unit.ngml);
                            break;
                        case "PPSA":
                            RefItem.Feature.UpdateValue(output, RoundValue(UrologyFormulas.PPSA(volume, RefItem.PPSACoefficient.Value)), Unit.ngml);
                            break;
                        case "PPSA Coefficient":
                            RefItem.Feature.UpdateValue(output, RoundValue(RefItem.PPSACoefficient.Value), Unit.None);
                            break;
                        case "Prostate Volume":
                            RefItem.Feature.UpdateValue(output, RoundValue(volume), Unit.ml);
                            break;
                    }
                }
            }
        }
    }
}
