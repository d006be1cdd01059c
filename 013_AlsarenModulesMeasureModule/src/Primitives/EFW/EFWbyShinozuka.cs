/*
 * Provides three EFW variants that all need BPD plus one pair: AC with FL, AxT with FL, or AxT
 * with SL. GetMatchedMethod records the last position of each name in the item sequence and picks
 * the variant whose pair was completed latest. GetDependentItems builds a new list of BPD plus
 * that pair. EstimateFetalWeight collects the values by name, converts them to cm and calls the
 * matching EFWFormulas function, returning a kg weight that is NaN when an input is missing.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Formulas;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    class EFWbyShinozuka : EFWMethodGroup
    {
        public EFWbyShinozuka()
            : base("Shinozuka", new[]
            {
                MeasureTypes.EfwByShinozuka1, MeasureTypes.EfwByShinozuka2, MeasureTypes.EfwByShinozuka3
            })
        {
        }

        /// <summary>
        /// For example, BPD, AC, FL, AxT gives indexAc 1, indexFL 2 and indexAxT 3, so efw1 is 2,
        /// efw2 is 3 and efw3 is -1; the maximum, 3, selects Shinozuka2.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            var hasBpd = false;
            var indexAc = -1;
            var indexFL = -1;
            var indexAxT = -1;
            var indexSL = -1;
            // Starts at -1 so the increment gives the first item index 0.
            var i = -1;
            foreach (var item in items)
            {
                i++;
                // A repeated name overwrites its index, so each index is the last occurrence; for
                // BPD only its presence counts.
                if (item == MeasureNames.BPD)
                    hasBpd = true;
                else if (item == MeasureNames.AC)
                    indexAc = i;
                else if (item == MeasureNames.AxT)
                    indexAxT = i;
                else if (item == MeasureNames.FL)
                    indexFL = i;
                else if (item == MeasureNames.SL)
                    indexSL = i;
            }

            if (hasBpd)
            {
                var efw1 = -1;
                var efw2 = -1;
                var efw3 = -1;
                if ((indexAc != -1) && (indexFL != -1))
                {
                    efw1 = Math.Max(indexAc, indexFL);
                }

                if ((indexAxT != -1) && (indexFL != -1))
                {
                    efw2 = Math.Max(indexAxT, indexFL);
                }

                if ((indexAxT != -1) && (indexSL != -1))
                {
                    efw3 = Math.Max(indexAxT, indexSL);
                }

                // -1 marks an incomplete pair, so a maximum of -1 means no pair is complete and
                // the result stays None.
                var maxIndexBiometry = Math.Max(Math.Max(efw1, efw2), efw3);
                if (maxIndexBiometry != -1)
                {
                    // Ties go to the earlier variant; for example, AC at 0, AxT at 1 and FL at 2
                    // make efw1 and efw2 both 2, and Shinozuka1 is chosen.
                    if (maxIndexBiometry == efw1)
                        result = MeasureTypes.EfwByShinozuka1;
                    else if (maxIndexBiometry == efw2)
                        result = MeasureTypes.EfwByShinozuka2;
                    else if (maxIndexBiometry == efw3)
                        result = MeasureTypes.EfwByShinozuka3;
                }
            }

            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            var result = new NotificationList<string>
            {
                MeasureNames.BPD
            };
            // Any method outside the three variants throws ArgumentException.
            if (method == MeasureTypes.EfwByShinozuka1)
            {
                result.Add(MeasureNames.AC);
                result.Add(MeasureNames.FL);
            }
            else if (method == MeasureTypes.EfwByShinozuka2)
            {
                result.Add(MeasureNames.AxT);
                result.Add(MeasureNames.FL);
            }
            else if (method == MeasureTypes.EfwByShinozuka3)
            {
                result.Add(MeasureNames.AxT);
                result.Add(MeasureNames.SL );
            }
            else
                throw new ArgumentException("method");

            return result;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            // There is no method check before the scan; an unknown method throws only after the
            // values are collected.
            var efw = float.NaN;
            FloatValue bpdValue = null;
            FloatValue acValue = null;
            FloatValue axTValue = null;
            FloatValue flValue = null;
            FloatValue slValue = null;
            foreach (var value in dependents)
            {
                // Later values with the same name replace earlier ones, so the last of each name
                // is used.
                if (value.Name == MeasureNames.BPD)
                    bpdValue = value;
                else if (value.Name == MeasureNames.AC)
                    acValue = value;
                else if (value.Name == MeasureNames.AxT)
                    axTValue = value;
                else if (value.Name == MeasureNames.FL)
                    flValue = value;
                else if (value.Name == MeasureNames.SL)
                    slValue = value;
            }

            if (method == MeasureTypes.EfwByShinozuka1)
            {
                if ((bpdValue != null) && (acValue != null) && (flValue != null))
                {
                    var bpd = GetMeasuredValueInCm(bpdValue);
                    var ac = GetMeasuredValueInCm(acValue);
                    var fl = GetMeasuredValueInCm(flValue);
                    efw = EFWFormulas.Shinozuka1(ac, bpd, fl);
                }
            }
            else if (method == MeasureTypes.EfwByShinozuka2)
            {
                if ((bpdValue != null) && (axTValue != null) && (flValue != null))
                {
                    var bpd = GetMeasuredValueInCm(bpdValue);
                    // For variants 2 and 3 the AxT value is held in a local named ac, and in
                    // variant 3 the SL value in one named fl. These variants pass BPD first, while
                    // variant 1 passes AC first.
                    var ac = GetMeasuredValueInCm(axTValue);
                    var fl = GetMeasuredValueInCm(flValue);
                    efw = EFWFormulas.Shinozuka2(bpd, ac, fl);
                }
            }
            else if (method == MeasureTypes.EfwByShinozuka3)
            {
                if ((bpdValue != null) && (axTValue != null) && (slValue != null))
                {
                    var bpd = GetMeasuredValueInCm(bpdValue);
                    var ac = GetMeasuredValueInCm(axTValue);
                    var fl = GetMeasuredValueInCm(slValue);
                    efw = EFWFormulas.Shinozuka3(bpd, ac, fl);
                }
            }
            else
                throw new ArgumentException("method");
            // The result is NaN in kg when the chosen variant's three inputs are not all present.
            return CreateWeightValue(efw, Unit.kg);
        }
    }
}
