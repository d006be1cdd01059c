/*
 * Factories for parameters built in code rather than from loaded definitions. Each parameter is
 * marked with IRuntimeParameter, named, and given an initial value through the normal Value
 * setter.
 */
using System;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    internal class RuntimeBoolParameter : BoolParameter, IRuntimeParameter
    {
        public RuntimeBoolParameter(ParameterMeta meta) : base(meta)
        {
        }
    }

    [Serializable]
    internal class RuntimeStringParameter : StringParameter, IRuntimeParameter
    {
        public RuntimeStringParameter(ParameterMeta meta) : base(meta)
        {
        }
    }

    [Serializable]
    internal class RuntimeFloatParameter : FloatParameter, IRuntimeParameter
    {
        public RuntimeFloatParameter(ParameterMeta meta) : base(meta)
        {
        }
    }

    public static class RuntimeParameters
    {
        /// <summary>
        /// The same name is used for the generated meta and the parameter.
        /// </summary>
        public static BoolParameter CreateBoolParameter(string name, bool defaultValue)
        {
            var meta = new BoolMeta(name);
            var parameter = new RuntimeBoolParameter(meta);

            parameter.Name = name;
            // The Value setter skips equal values, so a default of false, which matches the
            // initial field value, raises no change and leaves OldValue at false.
            parameter.Value = defaultValue;

            return parameter;
        }

        public static StringParameter CreateStringParameter(string name, string defaultValue)
        {
            var meta = new StringMeta(name);
            var parameter = new RuntimeStringParameter(meta);

            parameter.Name = name;
            parameter.Value = defaultValue;

            return parameter;
        }

        /// <summary>
        /// Unlike the other factories, the caller supplies the meta, which decides the parameter's
        /// Index behaviour.
        /// </summary>
        public static FloatParameter CreateFloatParameter(string name, float defaultValue, ParameterMeta meta)
        {
            var parameter = new RuntimeFloatParameter(meta);

            parameter.Name = name;
            parameter.Value = defaultValue;

            return parameter;
        }
    }
}
