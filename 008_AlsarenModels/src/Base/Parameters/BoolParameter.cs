/*
 * Boolean parameter that maps true and false to index 1 and 0 and converts to and from text and
 * objects. Every assignment goes through the inherited Value setter, so changes raise the base
 * class's changing and changed notifications.
 */
using System;
using System.Globalization;

using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    public class BoolParameter : Parameter<bool>
    {
    	public override int Index
    	{
    		get { return Value ? 1 : 0; }
    		// Any non-zero index means true, so 5 and -1 both set Value to true.
    		set { Value = value != 0; }
    	}

		/// <summary>
		/// Constructor
		/// </summary>
		public BoolParameter(ParameterMeta meta) : base(meta)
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
				Logger.WriteLineWarning("Param:{0}, no default value, keep current value {1}", Name, Value);
				return;
			}

			// Only "0" and "false" in any letter case give false; any other non-empty text, such
			// as "no" or "1", gives true.
			Value = textValue != "0" && textValue.ToLower() != "false";
		}

		public override void SetFromObject(object value)
		{
			var stringValue = value as string;
			if (stringValue != null)
			{
				Value = (stringValue != "0") && (stringValue.ToLower() != "false");
			}
			else
			{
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
