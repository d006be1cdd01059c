/*
 * Wraps a string parameter for editing. The constructor rejects any parameter that is not a
 * StringParameter and copies its value in. After that, each change to Value is written straight
 * back to the parameter, with an overridable hook that runs before the change.
 */
using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure.Settings
{
    public class StringItemVm : NamedViewModelBase
    {
        private StringParameter _parameter;
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                // Assigning the same string again does nothing, so neither hook runs and the
                // parameter is not rewritten.
                if (_value != value)
                {
                    OnValueChanging();

                    _value = value;

                    OnValueChanged();
                }
            }
        }

        public int MaxLength { get; private set; }
        public bool IsNumberOnly { get; private set; }

        /// <summary>
        /// parameter.Name is read before the type check, so a null parameter fails in the base call
        /// before the ArgumentException is reached.
        /// </summary>
        public StringItemVm(ParameterBase parameter, int maxLength = 1024, bool isNumberOnly = false)
            : base(parameter.Name)
        {
            MaxLength = maxLength;
            IsNumberOnly = isNumberOnly;

            _parameter = parameter as StringParameter;

            if (_parameter == null)
            {
                throw new ArgumentException("Wrong parameter type.");
            }

            Initialize();
        }

        private void Initialize()
        {
            // Assigning through the property runs OnValueChanged, which writes the same value back
            // into the parameter. If the parameter's value is null, nothing happens because _value
            // already starts as null.
            Value = _parameter.Value;
        }

        protected virtual void OnValueChanging()
        {
        }

        protected virtual void OnValueChanged()
        {
            _parameter.Value = Value;
        }
    }
}
