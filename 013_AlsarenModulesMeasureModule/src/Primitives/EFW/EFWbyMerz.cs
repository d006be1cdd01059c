/*
 * Offers two Merz fetal-weight variants: Merz1 from AC alone, and Merz2 from BPD and AC. The
 * matching step settles on Merz1 as soon as AC is seen and upgrades to Merz2 once BPD also
 * appears. Weight computation converts the values through GetMeasuredValueInCm and calls the
 * matching EFWFormulas function. The result is returned in grams, or as NaN when inputs are
 * missing.
 */
using System.Collections.Generic;
using System.Linq;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyMerz : EFWMethodGroup
    {
        public EFWbyMerz()
            : base("Merz", MeasureTypes.EfwByMerz1, MeasureTypes.EfwByMerz2)
        {
        }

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
                // Once AC has been seen, Merz1 is held as a provisional answer, and meeting BPD at
                // any point ends the scan with Merz2. So [AC] gives Merz1, [AC, BPD] gives Merz2,
                // and [BPD] alone gives None.
                if (isBPDPresented && isACPresented)
                {
                    result = MeasureTypes.EfwByMerz2;
                    break;
                }
                else if (isACPresented)
                {
                    result = MeasureTypes.EfwByMerz1;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            NotificationList<string> dependents = new NotificationList<string>() { "AC" };
            if (method == MeasureTypes.EfwByMerz2)
            {
                // Inserting at index 0 makes Merz2's list read BPD, AC, while Merz1 keeps just AC.
                dependents.Insert(0, "BPD");
            }
            else if (method != MeasureTypes.EfwByMerz1)
            {
                throw new System.ArgumentException("method");
            }
            return dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            float weight = float.NaN;
            if (method == MeasureTypes.EfwByMerz1)
            {
                // Takes the first AC value in the sequence. Merz2's loop below also keeps the
                // first complete pair, because it stops as soon as both values are set.
                FloatValue ac = dependents.FirstOrDefault(x => x.Name == "AC");
                if (ac != null)
                {
                    double ac_cm = GetMeasuredValueInCm(ac);
                    weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Merz1(ac_cm);
                }
            }
            else if (method == MeasureTypes.EfwByMerz2)
            {
                FloatValue ac = null;
                FloatValue bpd = null;
                foreach (FloatValue dependent in dependents)
                {
                    if (dependent.Name == "AC")
                    {
                        ac = dependent;
                    }
                    else if (dependent.Name == "BPD")
                    {
                        bpd = dependent;
                    }
                    if (ac != null && bpd != null)
                    {
                        double ac_cm = GetMeasuredValueInCm(ac);
                        double bpd_cm = GetMeasuredValueInCm(bpd);
                        weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Merz2(ac_cm, bpd_cm);
                        break;
                    }
                }

            }
            // A method that is neither Merz type does not throw here; it simply leaves the weight
            // as NaN.
            var ret = CreateWeightValue(weight, Unit.g);
            return ret;
        }
    }
}
