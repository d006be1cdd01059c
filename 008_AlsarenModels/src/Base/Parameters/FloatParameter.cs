/*
 * Float parameter whose index maps onto a list of allowed values held by an ArrayMeta or
 * LinearMeta. The Index getter finds the entry nearest the current Value, and the setter looks a
 * value up through GetValue. Out-of-range indexes are logged and clamped to the list; with any
 * other meta the index is -1 and index writes are ignored. Text and object conversions use the
 * invariant culture, and all writes go through the inherited Value setter.
 */
using System;
using System.Globalization;

using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
	public class FloatParameter : Parameter<float>
	{
		/// <summary>
		/// Tolerance used by Equals: a new value closer than this to the current one counts as
		/// equal, so assigning it raises no change notifications.
		/// </summary>
		public const float Epsilon = 1e-20f;

		public override int Index
		{
			get
			{
				var arrayMeta = Meta as ArrayMeta;
				if (arrayMeta != null)
				{
                    int index = arrayMeta.NearIndexOf(Value);
				    if (index >= arrayMeta.Values.Length || index < 0)
				    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
				        // Clamps into 0..Length-1; for example -3 becomes 0, and 12 with 5 values
				        // becomes 4.
				        index = Math.Min(arrayMeta.Values.Length - 1, Math.Max(0, index));
				    }

				    return index;
				}

				var linearMeta = Meta as LinearMeta;
				if (linearMeta != null)
				{
                    int index = linearMeta.NearIndexOf(Value);
                    if (index >= linearMeta.Values.Length || index < 0)
                    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
                        index = Math.Min(linearMeta.Values.Length - 1, Math.Max(0, index));
                    }

				    return index;
				}

				// Neither meta type is present, so -1 signals that this parameter has no index.
				return -1;
			}

			set
			{
				float newValue = GetValue(value);
				// GetValue returns NaN when the meta has no value list; in that case Value is left
				// unchanged.
				if (!float.IsNaN(newValue))
				{
					Value = newValue;
				}
			}
		}

		public float GetValue(int index)
		{
			float newValue = float.NaN;

			var arrayMeta = Meta as ArrayMeta;
			if (arrayMeta != null)
			{
			    if (index >= arrayMeta.Values.Length || index < 0)
			    {
                    Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
			        index = Math.Min(arrayMeta.Values.Length - 1, Math.Max(0, index));
			    }
                
                newValue = arrayMeta.Values[index];
			}
			else
			{
				var linearMeta = Meta as LinearMeta;
				if (linearMeta != null)
				{
				    if (index >= linearMeta.Values.Length || index < 0)
				    {
                        Logger.WriteLineWarning("FloatParameter:{0} index:{1} out of range", Name, index);
				        index = Math.Min(linearMeta.Values.Length - 1, Math.Max(0, index));
				    }

					newValue = linearMeta.Values[index];
				}
			}

			return newValue;
		}

		/// <summary>
		/// Constructor
		/// </summary>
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
			
			// float.Parse throws on malformed text; with the invariant culture the decimal
			// separator is a dot, as in "2.5".
			Value = float.Parse(textValue, CultureInfo.InvariantCulture);
		}

		public override void SetFromObject(object value)
		{
			Value = Convert.ToSingle(value);
		}

		public override object GetAsObject()
		{
			return Value;
		}

		protected override bool Equals(float value)
		{
			return Math.Abs(Value - value) < Epsilon;
		}
	}
}
