/*
 * Picks one of five Hadlock fetal-weight variants from the names of the available measurements,
 * lists the measurement names each variant needs, and computes the weight for a chosen variant. A
 * caller typically calls GetMatchedMethod with the item names it has, then GetDependentItems for
 * that variant, and then EstimateFetalWeight with the matching values. EstimateFetalWeight sorts
 * the values by name and dispatches to a private helper per variant. Each helper converts its
 * inputs through GetMeasuredValueInCm and calls the matching EFWFormulas function. The result is
 * wrapped as a gram value, and it is NaN when an input is missing.
 */
using System;
using System.Collections.Generic;

using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyHadlock : EFWMethodGroup
    {
        public EFWbyHadlock()
            : base("Hadlock", MeasureTypes.EfwByHadlock1, MeasureTypes.EfwByHadlock2, MeasureTypes.EfwByHadlock3, MeasureTypes.EfwByHadlock4, MeasureTypes.EfwByHadlock5)
        {
        }

        /// <summary>
        /// Records which of BPD, HC, AC and FL occur, then tests the variants from richest to
        /// poorest so the one using the most inputs wins. For example, {BPD, AC, FL} gives
        /// EfwByHadlock3, and {BPD, HC, AC} with no FL falls through to EfwByHadlock1. Input
        /// without both AC and at least one of HC or FL returns MeasureTypes.None.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            BaseType result = MeasureTypes.None;
            bool isBPDPresented = false;
            bool isHCPresented = false;
            bool isACPresented = false;
            bool isFLPresented = false;
            // Names other than the four are ignored, and repeated names only set the same flag
            // again, so order and duplicates do not affect the result.
            foreach (string item in items)
            {
                switch (item)
                {
                    case "BPD":
                        isBPDPresented = true;
                        break;
                    case "HC":
                        isHCPresented = true;
                        break;
                    case "AC":
                        isACPresented = true;
                        break;
                    case "FL":
                        isFLPresented = true;
                        break;
                }
            }
            // The order of these tests decides ties: the four-input set is tested first, then
            // HC+AC+FL ahead of BPD+AC+FL, and so on down to the two-input sets.
            if (isBPDPresented && isHCPresented && isACPresented && isFLPresented)
            {
                result = MeasureTypes.EfwByHadlock5;
            }
            else if (isHCPresented && isACPresented && isFLPresented)
            {
                result = MeasureTypes.EfwByHadlock4;
            }
            else if (isBPDPresented && isACPresented && isFLPresented)
            {
                result = MeasureTypes.EfwByHadlock3;
            }
            else if (isACPresented && isFLPresented)
            {
                result = MeasureTypes.EfwByHadlock2;
            }
            else if (isHCPresented && isACPresented)
            {
                result = MeasureTypes.EfwByHadlock1;
            }
            return result;
        }

        /// <summary>
        /// Builds a new list on each call with the names the given variant reads, in BPD, HC, AC,
        /// FL order. These are the same sets GetMatchedMethod tests for.
        /// </summary>
        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            var dependents = new NotificationList<string>()
                {
                };
            if (method == MeasureTypes.EfwByHadlock1)
            {
                dependents.Add("HC");
                dependents.Add("AC");
            }
            else if (method == MeasureTypes.EfwByHadlock2)
            {
                dependents.Add("AC");
                dependents.Add("FL");
            }
            else if (method == MeasureTypes.EfwByHadlock3)
            {
                dependents.Add("BPD");
                dependents.Add("AC");
                dependents.Add("FL");
            }
            else if (method == MeasureTypes.EfwByHadlock4)
            {
                dependents.Add("HC");
                dependents.Add("AC");
                dependents.Add("FL");
            }
            else if (method == MeasureTypes.EfwByHadlock5)
            {
                dependents.Add("BPD");
                dependents.Add("HC");
                dependents.Add("AC");
                dependents.Add("FL");
            }
            else
            {
                throw new System.Security.Authentication.AuthenticationException("method");
            }
            return dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            FloatValue bpd = null;
            FloatValue hc = null;
            FloatValue ac = null;
            FloatValue fl = null;
            // Each recognised name overwrites the earlier one, so with duplicate names the last
            // value in the sequence is used, and unrecognised names are skipped.
            foreach (FloatValue dependent in dependents)
            {
                switch (dependent.Name)
                {
                    case "BPD":
                        bpd = dependent;
                        break;
                    case "HC":
                        hc = dependent;
                        break;
                    case "AC":
                        ac = dependent;
                        break;
                    case "FL":
                        fl = dependent;
                        break;
                }
            }
            float weight;
            // Any method outside the five Hadlock types throws before a weight is computed. A
            // known method whose inputs are incomplete still returns, with NaN from the helper.
            if (method == MeasureTypes.EfwByHadlock1)
            {
                weight = this.EFWbyHadlock1(hc, ac);
            }
            else if (method == MeasureTypes.EfwByHadlock2)
            {
                weight = this.EFWbyHadlock2(ac, fl);
            }
            else if (method == MeasureTypes.EfwByHadlock3)
            {
                weight = this.EFWbyHadlock3(bpd, ac, fl);
            }
            else if (method == MeasureTypes.EfwByHadlock4)
            {
                weight = this.EFWbyHadlock4(hc, ac, fl);
            }
            else if (method == MeasureTypes.EfwByHadlock5)
            {
                weight = this.EFWbyHadlock5(bpd, hc, ac, fl);
            }
            else
            {
                throw new ArgumentException(@"method");
            }
            // The weight is always tagged in grams.
            return this.CreateWeightValue(weight, Unit.g);
        }

        /// <summary>
        /// Each helper starts from NaN and only computes when every input it needs is non-null. So
        /// a missing measurement yields a NaN weight rather than an exception.
        /// </summary>
        private float EFWbyHadlock1(FloatValue hc, FloatValue ac)
        {
            float ret = float.NaN;
            if (hc != null && ac != null)
            {
                double hc_cm = GetMeasuredValueInCm(hc);
                double ac_cm = GetMeasuredValueInCm(ac);
                // The formula takes AC first, so the arguments are passed in a different order
                // from this helper's parameters.
                ret = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hadlock1
                    (ac_cm, hc_cm);
            }
            return ret;
        }

        private float EFWbyHadlock2(FloatValue ac, FloatValue fl)
        {
            float ret = float.NaN;
            if (ac != null && fl != null)
            {
                double ac_cm = GetMeasuredValueInCm(ac);
                double fl_cm = GetMeasuredValueInCm(fl);
                ret = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hadlock2
                    (ac_cm, fl_cm);
            }
            return ret;
        }

        private float EFWbyHadlock3(FloatValue bpd, FloatValue ac, FloatValue fl)
        {
            float ret = float.NaN;
            if (bpd != null && ac != null && fl != null)
            {
                double bpd_cm = GetMeasuredValueInCm(bpd);
                double ac_cm = GetMeasuredValueInCm(ac);
                double fl_cm = GetMeasuredValueInCm(fl);
                // Passed as AC, FL, BPD, which is the formula's order and not the helper's
                // parameter order.
                ret = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hadlock3
                    (ac_cm, fl_cm, bpd_cm);
            }
            return ret;
        }

        private float EFWbyHadlock4(FloatValue hc, FloatValue ac, FloatValue fl)
        {
            float ret = float.NaN;
            if (hc != null && ac != null && fl != null)
            {
                double hc_cm = GetMeasuredValueInCm(hc);
                double ac_cm = GetMeasuredValueInCm(ac);
                double fl_cm = GetMeasuredValueInCm(fl);
                ret = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hadlock4
                    (ac_cm, fl_cm, hc_cm);
            }
            return ret;
        }

        private float EFWbyHadlock5(FloatValue bpd, FloatValue hc, FloatValue ac, FloatValue fl)
        {
            float ret = float.NaN;
            if (bpd != null && hc != null && ac != null && fl != null)
            {
                double bpd_cm = GetMeasuredValueInCm(bpd);
                double hc_cm = GetMeasuredValueInCm(hc);
                double ac_cm = GetMeasuredValueInCm(ac);
                double fl_cm = GetMeasuredValueInCm(fl);
                // The formula order here is AC, FL, HC, BPD.
                ret = Alsaren.Modules.MeasureModule.Formulas.EFWFormulas.Hadlock5
                    (ac_cm, fl_cm, hc_cm, bpd_cm);
            }
            return ret;
        }
    }
}
