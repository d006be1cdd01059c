/*
 * Factories for bool and string parameters created at run time. Each one builds a meta from the
 * name alone, wraps it in a subclass marked with IRuntimeParameter, and sets Name and the starting
 * Value.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.DataManager.Infrastructure;

using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
	internal class RuntimeBoolParameter : BoolParameter, IRuntimeParameter
	{
		public RuntimeBoolParameter(ParameterMeta meta) : base(meta)
		{
		}
	}

	internal class RuntimeStringParameter : StringParameter, IRuntimeParameter
	{
		public RuntimeStringParameter(ParameterMeta meta) : base(meta)
		{
		}
	}

	public static class RuntimeParameters
	{
		public static BoolParameter CreateBoolParameter(string name, bool defaultValue)
		{
			var boolMeta = new BoolMeta(name);

			// Value is assigned through the normal setter; for a bool parameter whose default is
			// false nothing changes, so no notification is raised.
			var boolParameter = new RuntimeBoolParameter(boolMeta) {Name = name, Value = defaultValue};

			return boolParameter;
		}

		public static StringParameter CreateStringParameter(string name, string defaultValue)
		{
			var stringMeta = new StringMeta(name);

			var stringParameter = new RuntimeStringParameter(stringMeta) {Name = name, Value = defaultValue};

			return stringParameter;
		}
	}
}
