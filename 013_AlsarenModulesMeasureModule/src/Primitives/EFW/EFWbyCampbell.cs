/*
 * Estimates fetal weight with one Campbell method that uses abdominal circumference (AC) alone;
 * the result is in kilograms, or NaN when no AC is supplied.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Primitives.EFW
{
    internal class EFWbyCampbell : EFWMethodGroup
    {
        // members
        private static readonly IReadableList<string> Dependents
            = new NotificationList<string>(null, 4) { "AC" };

        public EFWbyCampbell()
            : base("Campbell", new[]{MeasureTypes.EfwByCampbell})
        {            
        }

        public override BaseType GetMatchedMethod(IEnumerable<string> items)
        {
            // Match on a measurement name; any folder containing "AC" qualifies.
            if (items.Contains("AC"))
            {
                return MeasureTypes.EfwByCampbell;
            }
            
            return MeasureTypes.None;
        }

        public override FloatValue EstimateFetalWeight(BaseType method, IEnumerable<FloatValue> dependents)
        {
            // Only the single Campbell method is accepted; any other value throws.
            if (method != MeasureTypes.EfwByCampbell) 
            {
                throw new System.ArgumentException("method");
            }

            // Inputs are selected by name, and a missing AC becomes null, which yields NaN rather
            // than an exception.
            var ac = dependents.FirstOrDefault(x => x.Name == "AC");

            return CalculateEFW(ac);
        }

        private FloatValue CalculateEFW(FloatValue ac)
        {
            float efw = float.NaN;

            if (ac != null)
            {
                var inCm = EFW.GetMeasuredValueInCm(ac);

                efw = (float)EFWFormulas.Campbell(inCm);
            }

            // Returned in kg; EFWMethod.ConvertToGram turns it into grams.
            return CreateWeightValue(efw, Unit.kg);
        }

        public override IReadableList<string> GetDependentItems(BaseType method)
        {
            // Both null and any method other than EfwByCampbell throw ArgumentNullException here.
            if (method == null || method != MeasureTypes.EfwByCampbell) throw new System.ArgumentNullException("method");
            return Dependents;
        }
    }
}
