/*
 * Describes how one parameter is presented in the UI and turns a ParameterBase into display text.
 * GetParamValue works in one of two ways. It can map the value to a position, either an index or
 * that index as a percentage of the step range, by asking the parameter's ArrayMeta, EnumMeta or
 * LinearMeta. Otherwise it formats the raw value, scaling numbers through TryMultiply.
 * GetDisplayValue builds on that result by blanking it or appending the unit, and GetParamValues
 * lists every selectable value in the same form. A null UIParamMeta always takes the non-index
 * path and falls back to invariant number formatting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;


namespace Alsaren.Models.Base.ParamMetas
{
    public class UIParamMeta : INamedObject<String>
    {
        /// <summary>
        /// Tolerance below which a scaled value counts as a whole number in TryMultiply.
        /// </summary>
        private const float FloatEpsilon = 0.0001f;
        /// <summary>
        /// In index mode the FloatParameter casts sit outside the try, so an exception there
        /// propagates, while the plain path turns any exception into "N/A". The metas are tried in
        /// the order ArrayMeta, EnumMeta, LinearMeta, and the first match wins. A meta of none of
        /// these types yields an empty string.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public static string GetParamValue(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            string value;
            if (uiMeta != null && uiMeta.Index)
            {
                if (uiMeta.PercentOfIndex == false)
                {
                    var arrayMeta = parameterBase.Meta as ArrayMeta;
                    if (arrayMeta != null)
                    {
                        var index = arrayMeta.NearIndexOf(((FloatParameter)parameterBase).Value);
                        return index.ToString(CultureInfo.InvariantCulture);
                    }
                    var enumMeta = parameterBase.Meta as EnumMeta;
                    if (enumMeta != null)
                    {
                        return enumMeta
                            .IndexOf(parameterBase.GetAsString())
                            .ToString(CultureInfo.InvariantCulture);
                    }
                    var metaRange = parameterBase.Meta as LinearMeta;
                    if (metaRange != null)
                    {
                        return (metaRange).NearIndexOf(((FloatParameter)parameterBase).Value)
                            .ToString(CultureInfo.InvariantCulture);
                    }
                    return "";
                }
                else
                {
                    var arrayMeta = parameterBase.Meta as ArrayMeta;
                    if (arrayMeta != null)
                    {
                        var index = arrayMeta.NearIndexOf(((FloatParameter)parameterBase).Value);
                        // Gives the index as a percentage of the last index. For example, index 2
                        // of 5 steps gives 2 * 100 / 4 = 50.
                        return ((index * 100) / (arrayMeta.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    var enumMeta = parameterBase.Meta as EnumMeta;
                    if (enumMeta != null)
                    {
                        var index = enumMeta.IndexOf(parameterBase.GetAsString());
                        return ((index * 100) / (enumMeta.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    var metaRange = parameterBase.Meta as LinearMeta;
                    if (metaRange != null)
                    {
                        var index = metaRange.NearIndexOf(((FloatParameter)parameterBase).Value);
                        return ((index * 100) / (metaRange.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    return "";
                }
            }
            else
            {
                try
                {
                    float testValue = 0;

                    if (parameterBase is FloatParameter)
                    {
                        testValue = (parameterBase as FloatParameter).Value;
                        value = TryMultiply(uiMeta, testValue);
                    }
                    else if (parameterBase is BoolParameter)
                    {
                        // Booleans bypass scaling and print as True or False.
                        return ((parameterBase as BoolParameter).Value).ToString();
                    }
                    else
                    {
                        value = parameterBase.GetAsString();
                        // Text that parses as a number under the current culture is scaled like a
                        // float; anything else is returned as stored.
                        if (Single.TryParse(value, out testValue))
                        {
                            value = TryMultiply(uiMeta, testValue);
                        }
                    }
                }
                catch (Exception)
                {
                    value = "N/A";
                }
                return value;
            }
        }

        /// <summary>
        /// A parameter with DisplayEnabled off gives an empty string. The unit is appended only to
        /// plain values and percentages, never to a bare index, so "8.5" with Unit "cm" becomes
        /// "8.5 cm".
        /// </summary>
        public static string GetDisplayValue(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            var value = GetParamValue(uiMeta, parameterBase);
            if (uiMeta != null)
            {
                if (!uiMeta.DisplayEnabled)
                {
                    value = string.Empty;
                }
                else if ((!uiMeta.Index || uiMeta.PercentOfIndex) && !String.IsNullOrEmpty(uiMeta.Unit))
                {
                    value += string.Format(" {0}", uiMeta.Unit);
                }
            }
            return value;
        }

        /// <summary>
        /// Applies Multiplay and BaseValue, where 0 means not set rather than multiplying or adding
        /// zero, then formats the result. For example, 3 with Multiplay 2.5 and BaseValue 1 gives
        /// 8.5, which is not within FloatEpsilon of 8, so with Precision 1 it prints as 8.5.
        /// </summary>
        private string TryMultiply(float value)
        {
            if (Multiplay != 0)
                value *= Multiplay;
            if (BaseValue != 0)
            {
                value += BaseValue;
            }
            string result;
            // The cast truncates toward zero, so 12.00005 prints as 12, while 11.99995 is not
            // within FloatEpsilon of 11 and goes through the fixed-point format.
            int num = (int)value;
            if ((Math.Abs(num - value) < FloatEpsilon))
            {
                result = num.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                int precision = Precision;
                // Small values get one extra decimal so that a Precision of 1 still shows them;
                // for example, 0.05 is formatted with F2.
                if (precision == 1 && Math.Abs(value) < 0.1)
                {
                    precision++;
                }
                // Unlike the integer branch, this formatting uses the current culture.
                result = value.ToString("F" + precision);
            }
            return result;
        }

        /// <summary>
        /// Wrapper that accepts a null meta: without one, the value is printed unscaled with the
        /// invariant culture.
        /// </summary>
        private static string TryMultiply(UIParamMeta meta, float value)
        {
            if (meta != null)
            {
                return meta.TryMultiply(value);
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lists the choices a control can offer, in the same form GetParamValue gives for the
        /// current value. These are indices 0 to steps - 1, their percentages, scaled range values,
        /// the enum's values, or True and False. Any other meta yields an empty array.
        /// </summary>
        public static string[] GetParamValues(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            if (uiMeta != null && uiMeta.Index)
            {
                var steps = parameterBase.Meta.GetSteps();//为减少创建临时对象，交由parameterBase.Meta（具体Meta.）去求值
                var results = new List<string>();
                if (!uiMeta.PercentOfIndex)
                {
                    for (var i = 0; i < steps; i++)
                    {
                        results.Add(i.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    for (var i = 0; i < steps; i++)
                    {
                        // Uses the same percentage formula as GetParamValue, so each entry matches
                        // what that method returns for the corresponding index.
                        var value = (i * 100) / (steps - 1);
                        results.Add(value.ToString(CultureInfo.InvariantCulture));
                    }
                }
                return results.ToArray();
            }
            var result = new List<string>();
            var rangeMeta = parameterBase.Meta as IRangeMeta;
            if (rangeMeta != null)
            {

                foreach (var value in rangeMeta.Values)
                {
                    var v = TryMultiply(uiMeta, value);
                    result.Add(v);
                }
            }
            else
            {
                var enumMeta = parameterBase.Meta as EnumMeta;
                if (enumMeta != null)
                {
                    result.AddRange(enumMeta.Values);
                }
                else
                {
                    var boolMeta = parameterBase.Meta as BoolMeta;
                    if (boolMeta != null)
                    {
                        result.Add(true.ToString(CultureInfo.InvariantCulture));
                        result.Add(false.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Exposes Key as the name used for INamedObject lookups.
        /// </summary>
        string INamedObject<string>.Name
        {
            get { return Key; }
        }

        public string Key { get; set; }

        public string ParamId { get; set; }

        public string ShortcutName { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Selects index display instead of the formatted value; PercentOfIndex then turns that
        /// index into a percentage.
        /// </summary>
        public bool Index { get; set; }

        /// <summary>
        /// Scale factor applied in TryMultiply; the value 0 leaves numbers unscaled.
        /// </summary>
        public float Multiplay { get; set; }

        public float BaseValue { get; set; }

        public bool PercentOfIndex { get; set; }

        public string Info { get; set; }

        /// <summary>
        /// Number of decimal places for non-integral values; when it is 1, it is raised by one for
        /// magnitudes below 0.1.
        /// </summary>
        public int Precision { get; set; }

        public bool DisplayEnabled { get; set; }

        public bool ReverseOrder { get; set; }

        public bool IsCyclic { get; set; }

        public float AccFactor { get; set; }
        public int AccIntervals { get; set; }

    }
}
