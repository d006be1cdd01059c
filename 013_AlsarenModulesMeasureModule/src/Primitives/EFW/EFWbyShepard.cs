/*
 * Implements the Shepard fetal-weight method from BPD and AC. Its matching, dependent list and
 * input gathering follow the same steps as the Richards & Berkowitz group. Unlike the other groups
 * here, the weight is tagged in kilograms rather than grams. It is NaN when a value is missing or
 * not positive after conversion.
 */
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyShepard : EFWMethodGroup
    {
        public EFWbyShepard()
            : base("Shepard", MeasureTypes.EfwByShepard)
        {
        }

        /// <summary>
        /// Stops scanning once both BPD and AC have been seen, and returns None if either never
        /// appears.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            bool isBPDPresented = false;
            bool isACPresented = false;
            foreach (string item in items)
            {
                if (item == "BPD")
                {
                    isBPDPresented = true;
                }
                else if (item == "AC")
                {
                    isACPresented = true;
                }
                if (isBPDPresented && isACPresented)
                {
                    result = MeasureTypes.EfwByShepard;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Only EfwByShepard is accepted. Null or any other method throws.
            if (method == null || method != MeasureTypes.EfwByShepard)
                throw new System.ArgumentNullException("method");
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByShepard)
                throw new System.ArgumentNullException("method");
            float weight = float.NaN;
            FloatValue bpd = null;
            FloatValue ac = null;
            // The first point at which both values are set fixes the pair used. Later items are
            // not read, because of the break.
            foreach (FloatValue dependent in dependents)
            {
                if (dependent.Name == "BPD")
                {
                    bpd = dependent;
                }
                else if (dependent.Name == "AC")
                {
                    ac = dependent;
                }
                if (bpd != null && ac != null)
                {
                    double ac_cm = GetMeasuredValueInCm(ac);
                    double bpd_cm = GetMeasuredValueInCm(bpd);
                    // Both measurements must be above zero in centimetres for the formula to run,
                    // and otherwise the weight remains NaN.
                    if (ac_cm > 0 && bpd_cm > 0)
                    {
                        weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Shepard(ac_cm, bpd_cm);
                    }
                    break;
                }
            }
            // The unit passed here is kg, so callers receive this method's weight in kilograms.
            return CreateWeightValue(weight, Unit.kg);
        }

        /// <summary>
        /// Static list shared by every call, in BPD, AC order.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>() { "BPD", "AC" };
    }
}
