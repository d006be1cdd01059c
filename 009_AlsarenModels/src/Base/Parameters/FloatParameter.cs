/*
 * Float parameter that can be addressed either by value or by position in an ArrayMeta or
 * LinearMeta value list. Positions outside the list are logged and clamped to its ends. Text is
 * read and written culture-invariantly. Equality uses a 1E-20 tolerance, which the Parameter<T>
 * setter uses to skip unchanged values.
 */
using System;
using System.Globalization;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    public class FloatParameter : Parameter<float>
    {
        public const float Epsilon = 1E-20f;

        public override int Index
        {
            get
            {
                // The meta's NearIndexOf maps the value to a position, which is then clamped. With
                // 4 values, 7 becomes 3 and -2 becomes 0.
                if (Meta is ArrayMeta arrayMeta)
                {
                    int index = arrayMeta.NearIndexOf(Value);
                    if (index >= arrayMeta.Values.Length || index < 0)
                    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
                        index = Math.Min(arrayMeta.Values.Length - 1, Math.Max(0, index));
                    }

                    return index;
                }

                if (Meta is LinearMeta linearMeta)
                {
                    int index = linearMeta.NearIndexOf(Value);
                    if (index >= linearMeta.Values.Length || index < 0)
                    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
                        index = Math.Min(linearMeta.Values.Length - 1, Math.Max(0, index));
                    }

                    return index;
                }

                // Metas other than ArrayMeta and LinearMeta have no positions and report -1.
                return -1;
            }

            set
            {
                // GetValue returns NaN for other metas, and then the value is left untouched and
                // no change events fire.
                float num = GetValue(value);
                if (!float.IsNaN(num))
                    Value = num;
            }
        }

        /// <summary>
        /// Returns the list entry at the clamped index, or NaN when the meta is neither ArrayMeta
        /// nor LinearMeta.
        /// </summary>
        public float GetValue(int index)
        {
            float value = float.NaN;
            if (Meta is ArrayMeta arrayMeta)
            {
                if (index >= arrayMeta.Values.Length || index < 0)
                {
                    Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
                    index = Math.Min(arrayMeta.Values.Length - 1, Math.Max(0, index));
                }

                value = arrayMeta.Values[index];
            }
            else
            {
                if (Meta is LinearMeta linearMeta)
                {
                    if (index >= linearMeta.Values.Length || index < 0)
                    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
                        index = Math.Min(linearMeta.Values.Length - 1, Math.Max(0, index));
                    }

                    value = linearMeta.Values[index];
                }
            }

            return value;
        }

        public FloatParameter(ParameterMeta meta) : base(meta)
        {
        }

        public override string GetAsString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public override void SetFromString(string textValue)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                Logger.WriteLineVerbose("Param:{0}, no default value, keep current value {1}", Name, Value);
                return;
            }

            // Read as GetAsString writes it, culture-invariant; bad text throws, empty text keeps
            // the current value.
            Value = float.Parse(textValue, CultureInfo.InvariantCulture);
        }

        public override void SetFromObject(object value)
        {
            // Convert.ToSingle parses strings with the current culture, unlike SetFromString.
            Value = Convert.ToSingle(value);
        }

        public override object GetAsObject()
        {
            return Value;
        }

        protected override bool Equals(float value)
        {
            // Differences under 1E-20 count as equal, so such an assignment is ignored without
            // events.
            return Math.Abs(Value - value) < Epsilon;
        }
    }
}
