/*
 * Provides a single JSUM fetal-weight method that needs BPD, AC and FL. It reports the method as
 * matched once all three names are seen. For this method it returns a fixed, shared list of those
 * three names. It computes the gram weight only when all three values are present and each is
 * above zero, and otherwise returns NaN.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyJSUM : EFWMethodGroup
    {
        public EFWbyJSUM()
            : base("JSUM", MeasureTypes.EfwByJSUM)
        {
        }

        /// <summary>
        /// Sets a flag for each of the three names and stops at the first point where all three are
        /// set. Order and extra names do not matter, and any missing name leaves the result as
        /// None.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            bool isBPDPresented = false;
            bool isACPresented = false;
            bool isFLPresented = false;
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
                else if (item == "FL")
                {
                    isFLPresented = true;
                }
                if (isBPDPresented && isACPresented && isFLPresented)
                {
                    result = MeasureTypes.EfwByJSUM;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Only EfwByJSUM is accepted. Any other value, including null, throws.
            if (method == null || method != MeasureTypes.EfwByJSUM)
                throw new System.ArgumentNullException("method");
            // The same static list instance is returned on every call and to every instance.
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByJSUM)
                throw new System.ArgumentNullException("method");
            float weight = float.NaN;
            FloatValue bpd = null;
            FloatValue ac = null;
            FloatValue fl = null;

            // Values overwrite earlier ones with the same name until all three are present. The
            // loop then stops, so for [BPD a, BPD b, AC, FL] BPD b is used, and any names after
            // the first complete set are ignored.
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
                else if (dependent.Name == "FL")
                {
                    fl = dependent;
                }
                if (bpd != null && ac != null && fl != null)
                {
                    double bpd_cm = GetMeasuredValueInCm(bpd);
                    double ac_cm = GetMeasuredValueInCm(ac);
                    double fl_cm = GetMeasuredValueInCm(fl);
                    // If any measurement converts to zero or less, the formula is skipped and the
                    // weight stays NaN.
                    if (bpd_cm > 0 && ac_cm > 0 && fl_cm > 0)
                    {
                        weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.JSUM(ac_cm, bpd_cm, fl_cm);
                    }
                    break;
                }
            }
            return CreateWeightValue(weight, Unit.g);
        }

        /// <summary>
        /// Static and shared by all instances, listed in BPD, AC, FL order.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>() { "BPD", "AC", "FL" };
    }
}
