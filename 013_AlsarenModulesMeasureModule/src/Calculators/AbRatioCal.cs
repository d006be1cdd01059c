/*
 * Computes the ratio of two measured values for a protocol item that pairs them as ParamA and
 * ParamB, and writes it into the item's feature. The constructor fixes the value reader and the
 * absolute-value switch. OnCalculate then reads both parameters and divides them with Calculate.
 * It optionally takes the absolute value and stores the rounded result, scaled to percent when the
 * primary output's unit is percent.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    class AbRatioCal:Calculator<ProtocolItem>
    {
        protected internal override string[] SupportedOutputKeys
        {
            get { return new[] { "Ratio" }; }
        }

        private readonly Func<IMeasureItem, FloatValue> _getValueFunc;

        private readonly IParameterAb _parameterAb;

        private readonly bool _useAbsValue = false;

        public AbRatioCal(ProtocolItem twoStuff,Func<IMeasureItem,FloatValue> getValueFunc=null):base(twoStuff)
        {
            _getValueFunc = getValueFunc ?? DefaultGetValue;
            _parameterAb = twoStuff as IParameterAb;
            // Construction fails unless the item also implements IParameterAb, so OnCalculate can
            // rely on _parameterAb being set.
            if (_parameterAb == null)
            {
                Logger.WriteLineError("Can't cast {0} to IParameterAb", twoStuff);
                throw new InvalidCastException(string.Format("Can't cast {0} to IParameterAb", twoStuff));
            }
            var useAbsParam = Meta.Args.TryGetItem(MeasureParam.UseAbsValueKey);
            // Only the exact, case-sensitive text "True" turns on absolute values; "true" or a
            // missing argument leaves them off.
            _useAbsValue = useAbsParam != null && useAbsParam.Value=="True";
        }

        internal AbRatioCal()
        {
        }

        private FloatValue DefaultGetValue(IMeasureItem measureItem)
        {
            if (measureItem == null || measureItem.Feature == null) return null;
            return measureItem.Feature.Value as FloatValue;
        }

        protected override void OnCalculate()
        {
            if (RefItem.Feature == null) return;
            double absolute = 0, concentration = 0;
            // Both features must exist before either value is read. If one is missing or the
            // reader returns null, that operand stays 0, so the ratio becomes 0/0 = NaN or, for
            // example, 3/0 = +Infinity, since double division does not throw.
            if (_parameterAb.ParamA.Feature != null && _parameterAb.ParamB.Feature != null)
            {
                var abValue = _getValueFunc.Invoke(_parameterAb.ParamA);
                if (abValue != null)
                {
                    absolute = abValue.Value;
                }
                var conValue = _getValueFunc.Invoke(_parameterAb.ParamB);
                if (conValue != null)
                {
                    concentration = conValue.Value;
                }
            }
            double result = Calculate(absolute,concentration);
            if (_useAbsValue)
            {
                result = Math.Abs(result);
            }
            if (PrimaryOutput != null )
            {
                // With a percent unit the ratio is scaled before rounding, so 0.25 is stored as 25
                // percent.
                if (PrimaryOutput.Unit==Unit.percent)
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput,RoundValue(result*100),Unit.percent);
                }
                else
                {
                    RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(result), Unit.None);	
                }
            }
            else
            {
                // Without a primary output, a text value keyed by the item's name is written
                // instead of the ratio, holding its description and brief annotation.
                RefItem.Feature.UpdateValue(RefItem.Name, new StringValue(RefItem.Name)
                {
                    Value = RefItem.Description,
                    BriefDescription = RefItem.BriefAnnotation
                });
            }
        }

    
        public static double Calculate(double d1, double d2)
        {
            return d1 / d2;
        }

    }
}
