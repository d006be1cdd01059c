using System;
using System.Collections.Generic;

namespace Alsaren.IUS.Common.ConfigModel.Parameters
{
    /// <summary>
    /// A setting holding one value. It counts as changed while its value differs from the one last
    /// marked initial, and raises ValueChanged (the parameter as sender) when a different value is set.
    /// </summary>
    public abstract class Parameter<T> : IParameter
    {
        private T _value;
        private T _initialValue;

        public event EventHandler ValueChanged;

        public string Name { get; set; }

        public string Section { get; set; }

        public T Value
        {
            get => _value;
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsChanged => !Equals(_value, _initialValue);

        public void ChangeInitialValue()
        {
            _initialValue = _value;
        }

        /// <summary>
        /// Takes the value of another parameter of the same value type, such as a saved user
        /// setting, or a bare value.
        /// </summary>
        public void ChangeParameterValue(object value)
        {
            Value = value is Parameter<T> parameter ? parameter.Value : (T)value;
        }
    }

    /// <summary>
    /// A parameter of a plain value with no range or choices; it is saved as it is.
    /// </summary>
    public interface IParameterBase : IParameter
    {
    }

    public class StringParameter : Parameter<string>, IParameterBase
    {
    }

    public class IntParameter : Parameter<int>, IParameterBase
    {
    }

    public class LongParameter : Parameter<long>, IParameterBase
    {
    }

    public class BoolParameter : Parameter<bool>, IParameterBase
    {
    }

    /// <summary>
    /// A value chosen from Source.
    /// </summary>
    public abstract class EnumParameterBase<T> : Parameter<T>
    {
        public IList<T> Source { get; set; } = new List<T>();
    }

    public class EnumStringParameter : EnumParameterBase<string>
    {
    }

    public class RangeIntParameter : Parameter<int>
    {
        public int MinValue { get; set; }

        public int MaxValue { get; set; }
    }

    public class RangeLongParameter : Parameter<long>
    {
        public long MinValue { get; set; }

        public long MaxValue { get; set; }
    }
}
