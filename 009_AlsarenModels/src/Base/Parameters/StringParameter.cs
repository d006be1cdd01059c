/*
 * String parameter whose allowed values come from an EnumMeta when the meta is one; otherwise any
 * string is accepted. Index maps between the string and its position in that enum. SetFromString
 * drops strings not in the enum, and null or non-string input becomes the empty string.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    public class StringParameter : Parameter<String>
    {
        /// <summary>
        /// The getter returns the position of Value in the enum, or -1 when the meta is not an
        /// EnumMeta. The setter clamps into range: with values A, B, C, index 5 selects C and -2
        /// selects A. The setter does nothing for a non-enum meta.
        /// </summary>
        public override int Index
        {
            get
            {
                var enumMeta = Meta as EnumMeta;
                if (enumMeta != null)
                {
                    return enumMeta.IndexOf(Value);
                }
                return -1;
            }
            set
            {
                var enumMeta = Meta as EnumMeta;
                if (enumMeta != null)
                {
                    var index = value;
                    index = Math.Min(enumMeta.Values.Length - 1, Math.Max(0, index));
                    Value = enumMeta.Values[index];
                }
            }
        }

        public StringParameter(ParameterMeta meta)
            : base(meta)
        {
            // Starts empty rather than null.
            this.Value = string.Empty;
        }

        public override string GetAsString()
        {
            return Value;
        }

        /// <summary>
        /// A non-empty string not in the enum is logged and dropped, and the old value is kept. The
        /// empty string is accepted even under an enum meta, and with a non-enum meta or null
        /// Values any text is stored.
        /// </summary>
        public override void SetFromString(string textValue)
        {
            if (textValue == null)
                textValue = string.Empty;
            var enumMeta = Meta as EnumMeta;
            if (enumMeta != null && enumMeta.Values != null)
            {
                var index = enumMeta.IndexOf(textValue);
                if (index < 0 && !string.IsNullOrEmpty(textValue))
                {
                    Logger.WriteLineError("StringParameter.SetFromString, Invalid value, Id:{0}, value:{1}", NameId(), textValue);
                    return;//invalid value
                }
            }

            Value = textValue;
        }

        public override void SetFromObject(object value)
        {
            SetFromString(value as String);
        }

        public override object GetAsObject()
        {
            return Value;
        }

        /// <summary>
        /// Ordinal string comparison; null equals only null.
        /// </summary>
        protected override bool Equals(string value)
        {
            return Value == value;
        }
    }
}
