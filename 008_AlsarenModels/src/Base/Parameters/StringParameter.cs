/*
 * String parameter whose index is its position in an EnumMeta's value list. Text assigned under an
 * EnumMeta must match one of those values or be empty, while other metas accept any text.
 */
using System;

using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
	public class StringParameter : Parameter<string>
	{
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
					int newIndex = value;
					// Out-of-range indexes are clamped: with three values, 7 selects the last one
					// and -1 the first.
					newIndex = Math.Min(enumMeta.Values.Length - 1, Math.Max(0, newIndex));
					Value = enumMeta.Values[newIndex];
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public StringParameter(ParameterMeta meta) : base(meta)
		{
			// Starts as an empty string rather than null, so GetAsString returns an empty string
			// before any value is set.
			Value = string.Empty;
		}

		public override string GetAsString()
		{
			return Value;
		}

		public override void SetFromString(string textValue)
		{
			if (textValue == null)
				textValue = string.Empty;

			var enumMeta = Meta as EnumMeta;
			if (enumMeta != null)
			{
				if (enumMeta.Values != null)
				{
			        var index = enumMeta.IndexOf(textValue);
					if (index < 0 && !string.IsNullOrEmpty(textValue))
					{
						Infrastructure.Logger.WriteLineError("StringParameter.SetFromString, Invalid value, Id:{0}, value:{1}", NameId, textValue);
						return;
					}                    
				}
			}
			Value = textValue;
		}
        
		public override void SetFromObject(object value)
		{
			// Any non-string object, such as a boxed number, arrives here as null and so sets an
			// empty string.
			SetFromString(value as string);
		}

		public override object GetAsObject()
		{
			return Value;
		}
        
		protected override bool Equals(string value)
		{
			return Value == value;
		}
	}
}
