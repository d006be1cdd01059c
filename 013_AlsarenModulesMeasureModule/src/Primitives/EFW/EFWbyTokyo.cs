/*
 * Provides the "Tokyo" EFW method, which needs BPD, APTD, TTD and FL. It matches once all four
 * names appear among the items, and its dependency list is a shared static list of those names.
 * Estimation gathers the four values by name, converts each to cm, passes them to
 * EFWFormulas.Tokyo in that order and wraps the result as a kg weight.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    class EFWbyTokyo : EFWMethodGroup
    {
        public EFWbyTokyo() : base("Tokyo", new[] {MeasureTypes.EfwByTokyo})
        {
        }

        /// <summary>
        /// Returns None unless all four names are present; their order does not matter, and the
        /// loop ends at the item that completes the set.
        /// </summary>
        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            var hasBpd = false;
            var hasApTD = false;
            var hasTTD = false;
            var hasFL = false;
            foreach (var item in items)
            {
                if (item == MeasureNames.BPD)
                    hasBpd = true;
                else if (item == MeasureNames.APTD)
                    hasApTD = true;
                else if (item == MeasureNames.TTD)
                    hasTTD = true;
                else if (item == MeasureNames.FL)
                    hasFL = true;
                if (hasBpd && hasApTD && hasTTD && hasFL)
                {
                    result = MeasureTypes.EfwByTokyo;
                    break;
                }
            }

            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Any method other than EfwByTokyo throws ArgumentNullException, even when the method
            // is not null.
            if ((method == null) || (method != MeasureTypes.EfwByTokyo))
                throw new ArgumentNullException("method");
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if ((method == null) || (method != MeasureTypes.EfwByTokyo))
                throw new ArgumentNullException("method");
            // Stays NaN, and is passed on to CreateWeightValue, if any of the four values never
            // appears.
            var efw = float.NaN;
            FloatValue bpdValue = null;
            FloatValue apTdValue = null;
            FloatValue ttdValue = null;
            FloatValue flValue = null;
            foreach (var value in dependents)
            {
                if (value.Name == MeasureNames.BPD)
                    bpdValue = value;
                else if (value.Name == MeasureNames.APTD)
                    apTdValue = value;
                else if (value.Name == MeasureNames.TTD)
                    ttdValue = value;
                else if (value.Name == MeasureNames.FL)
                    flValue = value;
                // The formula runs once, as soon as all four values are known, and later items are
                // not read; for example, BPD, APTD, TTD, FL, BPD uses the first BPD.
                if ((bpdValue != null) && (apTdValue != null) && (ttdValue != null) && (flValue != null))
                {
                    var bpd = GetMeasuredValueInCm(bpdValue);
                    var apTD = GetMeasuredValueInCm(apTdValue);
                    var ttd = GetMeasuredValueInCm(ttdValue);
                    var fl = GetMeasuredValueInCm(flValue);
                    efw = EFWFormulas.Tokyo(bpd, apTD, ttd, fl);
                    break;
                }
            }

            return CreateWeightValue(efw, Unit.kg);
        }

        /// <summary>
        /// Shared by every instance and returned directly from GetDependentItems.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>(){ MeasureNames.BPD, MeasureNames.APTD, MeasureNames.TTD, MeasureNames.FL };
    }
}
