/*
 * Formats parameter values for display according to per-parameter UI settings. When Index is set,
 * GetParamValue turns a parameter into its position in the meta's value list, or that position as
 * a percent. Otherwise it turns the value into a scaled number through TryMultiply.
 * GetDisplayValue then blanks the text when DisplayEnabled is false, or appends Unit.
 * GetParamValues lists every selectable choice in the same form, and GetParamDisplayValues passes
 * each choice through the string overload of GetDisplayValue. A null UIParamMeta is accepted
 * throughout and yields raw, unscaled text with no unit.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.ParamMetas
{
    public class UIParamMeta : INamedObject<string>
    {
        /// <summary>
        /// Tolerance for treating a scaled value as whole in TryMultiply, so 4.00003 prints as "4".
        /// </summary>
        private const float FloatEpsilon = 0.0001f;

        public string Key { get; set; }
        public string ParamId { get; set; }
        public string ShortcutName { get; set; }
        public string Unit { get; set; }
        public bool Index { get; set; }
        public float Multiplay { get; set; }
        public float BaseValue { get; set; }
        public bool PercentOfIndex { get; set; }
        public string Info { get; set; }
        public int Precision { get; set; }
        public bool DisplayEnabled { get; set; }
        public bool ReverseOrder { get; set; }
        public bool IsCyclic { get; set; }
        public float AccFactor { get; set; }
        public int AccIntervals { get; set; }
        public bool IsDelayUpload { get; set; }
        public bool IgnoreInParamTool { get; set; }
        public bool OtvfSensitive { get; set; }

        /// <summary>
        /// With Index set, the result is a position rather than a value: the meta's index for the
        /// current value, or with PercentOfIndex that index scaled to 0–100 over the last index.
        /// Otherwise the value goes through TryMultiply, which prints it raw when uiMeta is null.
        /// The ArrayMeta and LinearMeta branches cast the parameter to FloatParameter.
        /// </summary>
        public static string GetParamValue(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            string result;
            if (uiMeta != null && uiMeta.Index)
            {
                if (!uiMeta.PercentOfIndex)
                {
                    if (parameterBase.Meta is ArrayMeta arrayMeta)
                    {
                        int index = arrayMeta.NearIndexOf(((FloatParameter) parameterBase).Value);
                        result = index.ToString(CultureInfo.InvariantCulture);
                    }
                    else if (parameterBase.Meta is EnumMeta enumMeta)
                    {
                        result = enumMeta.IndexOf(parameterBase.GetAsString()).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (parameterBase.Meta is LinearMeta linearMeta)
                    {
                        result = linearMeta.NearIndexOf(((FloatParameter) parameterBase).Value)
                            .ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Metas other than ArrayMeta, EnumMeta and LinearMeta, such as a BoolMeta,
                        // give an empty string in index mode.
                        result = "";
                    }
                }
                else
                {
                    if (parameterBase.Meta is ArrayMeta arrayMeta)
                    {
                        int index = arrayMeta.NearIndexOf(((FloatParameter) parameterBase).Value);
                        // Integer division truncates. With 4 steps the last index is 3, so index 1
                        // gives 100 / 3 = 33 and index 3 gives 100.
                        result = (index * 100 / (arrayMeta.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (parameterBase.Meta is EnumMeta enumMeta)
                    {
                        // Enum positions are found from the parameter's text, not from a float
                        // value.
                        int index = enumMeta.IndexOf(parameterBase.GetAsString());
                        result = (index * 100 / (enumMeta.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    else if (parameterBase.Meta is LinearMeta linearMeta)
                    {
                        int index = linearMeta.NearIndexOf(((FloatParameter) parameterBase).Value);
                        result = (index * 100 / (linearMeta.GetSteps() - 1)).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else
            {
                // Any exception thrown by the casts or formatting in this branch yields "N/A".
                try
                {
                    float value = 0;
                    if (parameterBase is FloatParameter floatParameter)
                    {
                        value = floatParameter.Value;
                        result = TryMultiply(uiMeta, value);
                    }
                    else if (parameterBase is BoolParameter)
                    {
                        // Booleans print as "True" or "False" and are never scaled.
                        result = ((BoolParameter)parameterBase).Value.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        result = parameterBase.GetAsString();
                        // Text that parses as a float is scaled, so "3" with Multiplay 2 becomes
                        // "6". Non-numeric text is returned unchanged.
                        if (float.TryParse(result, out value))
                        {
                            result = TryMultiply(uiMeta, value);
                        }
                    }
                }
                catch (Exception)
                {
                    result = "N/A";
                }
            }

            return result;
        }

        /// <summary>
        /// Formats a bare float given only the parameter's type, with no Index handling;
        /// parameterMeta is not read. A BoolParameter type prints the float itself, so 1 becomes
        /// "1". Other types print the float and parse it back, and it is scaled like a float when
        /// parsing succeeds.
        /// </summary>
        public static string GetParamValue(UIParamMeta uiMeta, ParameterMeta parameterMeta, float paraValue,
            Type parameterType)
        {
            string result;
            try
            {
                float value = 0;
                if (parameterType == typeof(FloatParameter))
                {
                    value = paraValue;
                    result = TryMultiply(uiMeta, value);
                }
                else if (parameterType == typeof(BoolParameter))
                {
                    result = paraValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    result = paraValue.ToString(CultureInfo.InvariantCulture);
                    if (float.TryParse(result, out value))
                    {
                        result = TryMultiply(uiMeta, value);
                    }
                }

            }
            catch (Exception ex)
            {
                result = "N/A";
            }
            return result;
        }

        /// <summary>
        /// The value is computed first, then blanked when DisplayEnabled is false. A unit is added
        /// only to plain or percent values, so bare index strings stay unitless. For example,
        /// "12.5" with Unit "dB" becomes "12.5 dB". A null uiMeta returns the value as computed.
        /// </summary>
        public static string GetDisplayValue(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            var result = GetParamValue(uiMeta, parameterBase);
            if (uiMeta != null)
            {
                if (!uiMeta.DisplayEnabled)
                {
                    result = string.Empty;
                }
                else if ((!uiMeta.Index || uiMeta.PercentOfIndex) && !string.IsNullOrEmpty(uiMeta.Unit))
                {
                    result += string.Format(" {0}", uiMeta.Unit);
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the same display rules to an already formatted value; GetParamDisplayValues
        /// calls it for each list entry.
        /// </summary>
        public static string GetDisplayValue(UIParamMeta uiMeta, string valueString)
        {
            if (uiMeta != null)
            {
                if (!uiMeta.DisplayEnabled)
                {
                    valueString = string.Empty;
                }
                else if ((!uiMeta.Index || uiMeta.PercentOfIndex) && !string.IsNullOrEmpty(uiMeta.Unit))
                {
                    valueString += string.Format(" {0}", uiMeta.Unit);
                }
            }

            return valueString;
        }

        /// <summary>
        /// A zero Multiplay or BaseValue counts as unset, so the value is multiplied, then offset,
        /// only by nonzero settings. For example, 3 with Multiplay 0.5 and BaseValue 1 gives 2.5,
        /// which prints as "2.5" with Precision 1.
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
            // The cast truncates toward zero, so only values just past a whole number in that
            // direction count as whole. 2.00005 prints "2", while 2.99995 goes to the fixed-point
            // branch.
            int valueInt = (int) value;
            if (Math.Abs(valueInt - value) < FloatEpsilon) //(int)value == value
            {
                result = valueInt.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                int precision = Precision;
                // With one decimal place, magnitudes below 0.1 get a second one, so 0.05 prints as
                // "0.05" instead of being rounded to one place.
                if (precision == 1 && Math.Abs(value) < 0.1)
                {
                    precision++;
                }

                // No culture is passed here, so the decimal separator follows the current culture,
                // unlike the invariant whole-number branch.
                result = value.ToString("F" + precision);
            }

            return result;
        }

        /// <summary>
        /// A null meta prints the value culture-invariantly with default formatting and no
        /// precision setting.
        /// </summary>
        public static string TryMultiply(UIParamMeta meta, float value)
        {
            if (meta != null)
            {
                return meta.TryMultiply(value);
            }

            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lists every choice in the same form GetParamValue produces. In index mode these are 0 to
        /// steps-1 or their percents, so 5 steps give 0, 25, 50, 75, 100. Otherwise range values
        /// are scaled, enum values are copied, and BoolMeta gives "True" then "False". Any other
        /// meta gives an empty array.
        /// </summary>
        public static string[] GetParamValues(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            List<string> valueList = new List<string>();
            if (uiMeta != null && uiMeta.Index)
            {
                int steps = parameterBase.Meta.GetSteps();
                if (!uiMeta.PercentOfIndex)
                {
                    for (int j = 0; j < steps; j++)
                    {
                        valueList.Add(j.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    for (int j = 0; j < steps; j++)
                    {
                        int percent = j * 100 / (steps - 1);
                        valueList.Add(percent.ToString(CultureInfo.InvariantCulture));
                    }
                }
            }
            else
            {
                if (parameterBase.Meta is IRangeMeta rangeMeta)
                {
                    foreach (float i in rangeMeta.Values)
                    {
                        string valueString = TryMultiply(uiMeta, i);
                        valueList.Add(valueString);
                    }
                }
                else if (parameterBase.Meta is EnumMeta enumMeta)
                {
                    valueList.AddRange(enumMeta.Values);
                }
                else if (parameterBase.Meta is BoolMeta)
                {
                    valueList.Add(true.ToString(CultureInfo.InvariantCulture));
                    valueList.Add(false.ToString(CultureInfo.InvariantCulture));
                }
            }

            return valueList.ToArray();
        }

        public static string[] GetParamDisplayValues(UIParamMeta uiMeta, ParameterBase parameterBase)
        {
            // Entries are rewritten in place in the array GetParamValues just built.
            string[] values = GetParamValues(uiMeta, parameterBase);
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetDisplayValue(uiMeta, values[i]);
            }

            return values;
        }

        /// <summary>
        /// INamedObject exposes Key as the object's name.
        /// </summary>
        string INamedObject<string>.Name => Key;
    }
}
