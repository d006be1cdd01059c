/*
 * Binds a FloatValue to an input field that shows it in its output unit while it is stored in its
 * own unit. Reads convert from the stored unit to the output unit, and writes convert back. While
 * active, the view model listens for changes to the value and re-raises them to the view.
 */
using System;

using System.Linq.Expressions;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class MeasureInputVM:ActivableViewModel
    {
        private readonly FloatValue _value;


        public string Unit
        {
            get
            {
                return _value.OutputUnit.GetDescription();
            }
        }

        public float Value
        {
            get
            {
                float value;
                // If no conversion exists between the two units, the field shows NaN.
                var found = _value.Value.TryConvertUnit(_value.Unit, _value.OutputUnit, out value);
                return found ? value : float.NaN;
            }
            set
            {
                float convert;
                // Input is converted back into the storage unit; a failed conversion drops the
                // input and raises nothing.
                var success = value.TryConvertUnit(_value.OutputUnit, _value.Unit, out convert);
                if (success)
                {
                    // An input equal to the stored value after conversion raises nothing.
                    if (_value.Value != convert)
                    {
                        _value.Value = convert;
                        RaisePropertyChanged(() => Value);
                    }
                }
            }
        }

        public MeasureInputVM(FloatValue value)
        {
            _value = value;
            Description = value.Description;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                if (_value != null)
                {
                    _value.ValueChanged += OnValueChanged;
                    // Raising once right away brings the bound field up to date with changes made
                    // while it was inactive.
                    OnValueChanged(_value,EventArgs.Empty);
                }
            }
            else
            {
                
                if (_value != null)
                {
                    _value.ValueChanged -= OnValueChanged;
                }
            }
        }

        private void OnValueChanged(object sender,EventArgs e)
        {
            RaisePropertyChanged(() => Value);
        }

    }
}
