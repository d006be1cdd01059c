using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;

namespace Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels
{
    public class SerializableParameter : ISerializableParameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class SerializableParameterSection : ISerializableParameterSection
    {
        public string Name { get; set; }

        public IList<ISerializableParameter> Parameters { get; set; } = new List<ISerializableParameter>();
    }

    /// <summary>
    /// Where a parameter stands in a settings file and the type its value is read as.
    /// </summary>
    public class FileParameterStruct
    {
        public string SettingFileName { get; set; }

        public string SectionName { get; set; }

        public string ParameterName { get; set; }

        public Type ValueType { get; set; }
    }

    /// <summary>
    /// A number with its bounds, written as {"MinValue":..,"MaxValue":..,"DefaultValue":..}.
    /// </summary>
    public class IntRangeValue
    {
        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public int DefaultValue { get; set; }
    }

    public class LongRangeValue
    {
        public long MinValue { get; set; }

        public long MaxValue { get; set; }

        public long DefaultValue { get; set; }
    }

    /// <summary>
    /// A choice with its options, written as {"DefaultValue":"..","Source":[..]}.
    /// </summary>
    public class SourceValue
    {
        public string DefaultValue { get; set; }

        public IList<object> Source { get; set; }
    }
}
