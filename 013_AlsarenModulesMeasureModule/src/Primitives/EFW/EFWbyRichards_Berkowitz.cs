/*
 * Implements the Richards & Berkowitz fetal-weight method from BPD and AC. A match is reported
 * once both names occur, the dependents come from a shared static list, and the weight is computed
 * from the first complete BPD/AC pair. The result is a gram value that is NaN when a value is
 * missing or either converted measurement is not above zero.
 */
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyRichards_Berkowitz : EFWMethodGroup
    {
        public EFWbyRichards_Berkowitz()
            : base("Richards & Berkowitz", MeasureTypes.EfwByRichards_Berkowitz)
        {
        }

        /// <summary>
        /// The scan stops at the first point where both names have been seen. Without one of them
        /// the result is None.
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
                    result = MeasureTypes.EfwByRichards_Berkowitz;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Only EfwByRichards_Berkowitz is accepted. Null or any other method throws.
            if (method == null || method != MeasureTypes.EfwByRichards_Berkowitz)
                throw new System.ArgumentNullException("method");
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if (method == null || method != MeasureTypes.EfwByRichards_Berkowitz)
                throw new System.ArgumentNullException("method");
            float weight = float.NaN;
            FloatValue bpd = null;
            FloatValue ac = null;
            // Values are overwritten until both are present, and the first complete pair is used.
            // For example, [AC x, AC y, BPD] computes with AC y.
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
                    // A zero or negative converted value skips the formula and leaves NaN.
                    if (ac_cm > 0 && bpd_cm > 0)
                    {
                        weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Richards_Berkowitz(ac_cm, bpd_cm);
                    }
                    break;
                }
            }
            return CreateWeightValue(weight, Unit.g);
        }

        /// <summary>
        /// Shared static list in BPD, AC order.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>() { "BPD", "AC" };
    }
}
