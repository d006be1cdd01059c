/*
 * Chooses between two Hansmann fetal-weight variants: BPD with TTD, or BPD with THD. It also lists
 * the inputs each variant needs and computes the gram weight from the matching measurements.
 * GetMatchedMethod scans the item names from the end, so the later of TTD and THD decides the
 * variant. EstimateFetalWeight collects values by name and calls the matching EFWFormulas
 * function. It returns NaN when a needed value is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyHansmann : EFWMethodGroup
    {
        public EFWbyHansmann()
            : base("Hansmann", MeasureTypes.EfwByHansmann1, MeasureTypes.EfwByHansmann2)
        {
        }

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            bool isBPDPresented = false;
            bool isTTDPresented = false;
            bool isTHDPresented = false;
            // Walking the names backwards means that the TTD or THD nearer the end is seen first,
            // and that name then blocks the other from being flagged. For example, [BPD, THD, TTD]
            // reversed reads TTD, skips THD, then reads BPD, which gives EfwByHansmann1. The scan
            // stops at the first complete pair, and without BPD the result is None.
            foreach (string item in items.Reverse())
            {
                if (item == "BPD")
                {
                    isBPDPresented = true;
                }
                else if (item == "TTD" && isTHDPresented == false)
                {
                    isTTDPresented = true;
                }
                else if (item == "THD" && isTTDPresented == false)
                {
                    isTHDPresented = true;
                }

                // Both pairs are checked after every name. Only one of TTD and THD can be set, so
                // at most one of these tests can succeed.
                if (isBPDPresented && isTTDPresented)
                {
                    result = MeasureTypes.EfwByHansmann1;
                    break;
                }
                if (isBPDPresented && isTHDPresented)
                {
                    result = MeasureTypes.EfwByHansmann2;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // BPD is always the first dependent, followed by the one thickness measurement of the
            // chosen variant.
            var dependents = new NotificationList<string>() { "BPD" };
            if (method == MeasureTypes.EfwByHansmann1)
            {
                dependents.Add("TTD");
            }
            else if (method == MeasureTypes.EfwByHansmann2)
            {
                dependents.Add("THD");
            }
            else
            {
                throw new System.Security.Authentication.AuthenticationException("method");
            }
            return dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            // Stays NaN when a needed value is absent, and that NaN is what gets wrapped and
            // returned.
            float weight = float.NaN;
            FloatValue bpd = null;
            FloatValue ttd = null;
            FloatValue thd = null;
            foreach (FloatValue dependent in dependents)
            {
                // Later duplicates overwrite earlier ones, so the last value with each name is
                // used.
                switch (dependent.Name)
                {
                    case "BPD":
                        bpd = dependent;
                        break;
                    case "TTD":
                        ttd = dependent;
                        break;
                    case "THD":
                        thd = dependent;
                        break;
                }
            }
            if (method == MeasureTypes.EfwByHansmann1)
            {
                if (bpd != null && ttd != null)
                {
                    double bpd_cm = GetMeasuredValueInCm(bpd);
                    double ttd_cm = GetMeasuredValueInCm(ttd);
                    weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hansmann1(bpd_cm, ttd_cm);
                }
            }
            else if (method == MeasureTypes.EfwByHansmann2)
            {
                if (bpd != null && thd != null)
                {
                    double bpd_cm = GetMeasuredValueInCm(bpd);
                    double thd_cm = GetMeasuredValueInCm(thd);
                    weight = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hansmann2(bpd_cm, thd_cm);
                }
            }
            else
            {
                throw new ArgumentException(@"method");
            }
            // Either variant's weight is tagged in grams.
            return this.CreateWeightValue(weight, Unit.g);
        }
    }
}
