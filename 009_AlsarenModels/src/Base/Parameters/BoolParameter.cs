/*
 * Boolean parameter whose index is 1 for true and 0 for false, and whose text parsing treats only
 * "0" and "false" (in any case) as false.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    public class BoolParameter : Parameter<bool>
    {
        public override int Index
        {
            get => Value ? 1 : 0;
            // Any nonzero index, such as 2 or -1, sets true.
            set => Value = value != 0;
        }

        public BoolParameter(ParameterMeta meta) : base(meta)
        {
        }

        public override string GetAsString()
        {
            return Value.ToString();
        }

        public override void SetFromString(string textValue)
        {
            if (string.IsNullOrEmpty(textValue))
            {
                Logger.WriteLineWarning("Param:{0}, no default value, keep current value {1}", Name, Value);
                return;
            }

            // Any other nonempty text is true, so "no" gives true and "FALSE" gives false.
            Value = textValue != "0" && textValue.ToLower() != "false";
        }

        public override void SetFromObject(object value)
        {
            if (value is string sValue)
            {
                Value = sValue != "0" && sValue.ToLower() != "false";
            }
            else
            {
                // Non-strings go through Convert.ToBoolean, so 0 gives false and 5 gives true.
                Value = Convert.ToBoolean(value);
            }
        }

        public override object GetAsObject()
        {
            return Value;
        }

        protected override bool Equals(bool value)
        {
            return Value == value;
        }
    }
}
