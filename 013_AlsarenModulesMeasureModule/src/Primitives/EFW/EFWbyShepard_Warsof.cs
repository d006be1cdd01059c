/*
 * Provides one EFW method, "Shepard & Warsof", which needs BPD and AC. GetMatchedMethod reports it
 * once both names appear among the items, and GetDependentItems returns the shared two-name list.
 * EstimateFetalWeight converts the two values to cm, passes them to EFWFormulas.Shepard_Warsof and
 * wraps the result as a kg weight.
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
    class EFWbyShepard_Warsof : EFWMethodGroup
    {
        public EFWbyShepard_Warsof()
            : base("Shepard & Warsof", new[] {MeasureTypes.EfwByShepard_Warsof})
        {
        }

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            var result = MeasureTypes.None;
            var hasBpd = false;
            var hasAc = false;
            foreach (var item in items)
            {
                if (item == MeasureNames.BPD)
                    hasBpd = true;
                else if (item == MeasureNames.AC)
                    hasAc = true;
                // The scan stops as soon as both names have been seen; if either is missing, the
                // result stays MeasureTypes.None.
                if (hasBpd && hasAc)
                {
                    result = MeasureTypes.EfwByShepard_Warsof;
                    break;
                }
            }
            return result;
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Any method other than EfwByShepard_Warsof, not only null, raises
            // ArgumentNullException.
            if ((method == null) || (method != MeasureTypes.EfwByShepard_Warsof))
                throw new ArgumentNullException("method");
            return Dependents;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            if ((method == null) || (method != MeasureTypes.EfwByShepard_Warsof))
                throw new ArgumentNullException("method");
            // Stays NaN when BPD or AC is missing from dependents, and the NaN is still passed to
            // CreateWeightValue.
            var efw = float.NaN;
            FloatValue bpdValue = null;
            FloatValue acValue = null;
            foreach (var value in dependents)
            {
                if (value.Name == MeasureNames.BPD)
                    bpdValue = value;
                else if (value.Name == MeasureNames.AC)
                    acValue = value;
                // A later BPD that arrives before any AC replaces the earlier one; for example,
                // BPD1, BPD2, AC uses BPD2.
                if ((bpdValue != null) && (acValue != null))
                {
                    var ac = GetMeasuredValueInCm(acValue);
                    var bpd = GetMeasuredValueInCm(bpdValue);
                    // Arguments are passed as AC first, then BPD.
                    efw = EFWFormulas.Shepard_Warsof(ac, bpd);
                    break;
                }
            }

            return CreateWeightValue(efw, Unit.kg);
        }

        /// <summary>
        /// Every caller of GetDependentItems receives this same list instance.
        /// </summary>
        private static readonly NotificationList<string> Dependents = new NotificationList<string>(){ MeasureNames.BPD, MeasureNames.AC };
    }


}
