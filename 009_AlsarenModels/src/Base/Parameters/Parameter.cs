/*
 * Typed value holder that sends every real change through ParameterBase's veto-then-notify hooks
 * and keeps the previous and pending values.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    [Serializable]
    public abstract class Parameter<T> : ParameterBase
    {
        private T _value;
        private T _newValue;

        /// <summary>
        /// Subclasses define equality; FloatParameter compares with a tolerance.
        /// </summary>
        protected abstract bool Equals(T value);

        public T Value
        {
            get => _value;
            set
            {
                // Values equal to the current one are dropped without any events.
                if (!Equals(value))
                {
                    // NewValue lets ValueChanging handlers see the pending value; on a veto it is
                    // reset to the current value.
                    _newValue = value;
                    if (InvokeValueChanging())
                    {
                        // OldValue is set before the swap so ValueChanged handlers see both
                        // values.
                        OldValue = _value;
                        _value = value;
                        InvokeValueChanged();
                    }
                    else
                    {
                        _newValue = _value;
                    }
                }
            }
        }

        public T NewValue => _newValue;

        public T OldValue { get; private set; }

        public Parameter(ParameterMeta meta) : base(meta)
        {
        }
    }
}
