/*
 * Computes percent stenosis for a protocol item that also exposes two sub-parameters, A and B. The
 * constructor requires the item to implement IParameterAb; otherwise it logs an error and throws.
 * The parameterless constructor leaves that field null. OnCalculate reads each sub-parameter's
 * float value, passes both to GeneralFormulas.Stenosis, and writes the rounded result under the
 * primary output in percent.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule.Formulas;
using Alsaren.Modules.MeasureModule.Items;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.Calculators
{
    internal class StenosisCal : Calculator<ProtocolItem>
    {
        private readonly IParameterAb _parameterAb;
        public StenosisCal(ProtocolItem twoStuff)
            : base(twoStuff)
        {
            _parameterAb = twoStuff as IParameterAb;
            if (_parameterAb == null)
            {
                Logger.WriteLineError("Can't cast {0} to IParameterAb", twoStuff);
                throw new System.InvalidCastException(string.Format("Can't cast {0} to IParameterAb", twoStuff));
            }
        }

        // Only for unit test
        internal StenosisCal() { }

        protected internal override string[] SupportedOutputKeys
        {
            get { return new[] { "%Stenosis" }; }
        }

        protected override void OnCalculate()
        {
            // If the protocol item has no feature, there is nowhere to write a result, so nothing
            // is calculated.
            if (RefItem.Feature == null)
            {
                return;
            }

            if (_parameterAb.ParamA.Feature != null && _parameterAb.ParamB.Feature != null)
            {
                // A sub-parameter whose feature value is not a FloatValue contributes 0 instead of
                // stopping the calculation.
                float sA     = 0f;
                float sB     = 0f;

                var FloatValuesA = _parameterAb.ParamA.Feature.Value as FloatValue;
                if (FloatValuesA != null)
                {
                    sA = FloatValuesA.Value;
                }

                var FloatValuesB = _parameterAb.ParamB.Feature.Value as FloatValue;
                if (FloatValuesB != null)
                {
                    sB = FloatValuesB.Value;
                }

                float stenosis = GeneralFormulas.Stenosis(sA,sB);
                RefItem.Feature.UpdateValue(PrimaryOutput, RoundValue(stenosis), Unit.percent, true);               
            }
            else
            {
                // If either sub-parameter lacks a feature, NaN is written in place of a number.
                RefItem.Feature.UpdateValue(PrimaryOutput, float.NaN, Unit.percent, true);
            }
        }
    }
}
