/*
 * Implements the single Osaka fetal-weight method, which needs BPD, FTA and FL. It reports a match
 * once all three names occur in the items and gives back a shared static list of those names as
 * its dependents. It computes the gram weight from the first complete set of the three values.
 */
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyOsaka : EFWMethodGroup
    {
        public EFWbyOsaka()
            : base("Osaka", MeasureTypes.EfwByOsaka)
        {
        }

        /// <summary>
        /// The scan stops when all three flags are set. Order does not matter, and a missing name
        /// leaves the result as None.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            bool isBPDPresented = false;
            bool isFTAPresented = false;
            bool isFLPresented = false;
            foreach (string item in items)
            {
                if (item == "BPD")
                {
                    isBPDPresented = true;
                }
                else if (item == "FTA")
                {
                    isFTAPresented = true;
                }
                else if (item == "FL")
                {
                    isFLPresented = true;
                }
                if (isBPDPresented && isFTAPresented && isFLPresented)
                {
                    result = MeasureTypes.EfwByOsaka;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Only EfwByOsaka is accepted. Null or any other method throws.
            if (method == null || method != MeasureTypes.EfwByOsaka)
                throw new System.ArgumentNullException("method");
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByOsaka)
                throw new System.ArgumentNullException("method");
            float weight = float.NaN;
            FloatValue bpd = null;
            FloatValue fta = null;
            FloatValue fl = null;
            // Values replace earlier ones with the same name until the set of three is complete,
            // and then the loop breaks. Unlike the JSUM and Richards & Berkowitz groups, this one
            // has no positivity check, so converted values go straight to the formula.
            foreach (FloatValue dependent in dependents)
            {
                if (dependent.Name == "BPD")
                {
                    bpd = dependent;
                }
                else if (dependent.Name == "FTA")
                {
                    fta = dependent;
                }
                else if (dependent.Name == "FL")
                {
                    fl = dependent;
                }
                if (bpd != null && fta != null && fl != null)
                {
                    double bpd_cm = GetMeasuredValueInCm(bpd);
                    double fta_cm = GetMeasuredValueInCm(fta);
                    double fl_cm = GetMeasuredValueInCm(fl);
                    weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Osaka(bpd_cm, fta_cm, fl_cm);
                    break;
                }
            }
            // The weight stays NaN if any of the three values never appears.
            return CreateWeightValue(weight, Unit.g);
        }

        /// <summary>
        /// A single static list shared across calls and instances, in BPD, FTA, FL order.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>() { "BPD", "FTA", "FL" };
    }
}
