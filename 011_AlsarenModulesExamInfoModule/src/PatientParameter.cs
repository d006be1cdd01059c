/*
 * Defines typed patient parameters on an untyped base that stores the value as an object. The base
 * rejects a null initial value with an exception, and a typed subclass's Value setter raises
 * ValueChanged through it; ToString forwards to the stored value. The sealed classes fix the type
 * argument for int, long, double, DateTime, string and GenderType.
 */
using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ExamInfoModule
{
    /// <summary>
    /// The container we saved any patient related parameter
    /// for example birthday, pregnancy, etc
    /// </summary>
    public abstract class PatientParameterBase
    {
        protected object ValueBase;

        public event EventHandler ValueChanged;

        protected PatientParameterBase(object value)
        {
            // Only construction is checked; assignments through Value are stored without this
            // check.
            if (value == null)
                throw new Exception("value can not be null.");

            ValueBase = value;
        }


        protected virtual void OnValueChanged()
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler handler = ValueChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return ValueBase.ToString();
        }
    }

    public sealed class PatientParameterInteger : PatientParameter<int>
    {
        public PatientParameterInteger(int value)
            : base(value)
        {
        }
    }
    public sealed class PatientParameterLong : PatientParameter<long>
    {
        public PatientParameterLong(long value)
            : base(value)
        {
        }
    }

    public sealed class PatientParameterDouble : PatientParameter<double>
    {
        public PatientParameterDouble(double value)
            : base(value)
        {
        }
    }

    public sealed class PatientParameterDatetime : PatientParameter<DateTime>
    {
        public PatientParameterDatetime(DateTime value)
            : base(value)
        {
        }
    }

    public sealed class PatientParameterString : PatientParameter<string>
    {
        public PatientParameterString(string value)
            : base(value)
        {
        }
    }

    public sealed class PatientParameterGender : PatientParameter<GenderType>
    {
        public PatientParameterGender(GenderType value)
            : base(value)
        {
        }
    }


    public abstract class PatientParameter<T> : PatientParameterBase
    {
        public virtual T Value
        {
            get
            {
                // The cast holds because the constructor and the setter only store values of type
                // T.
                return (T)ValueBase;
            }

            set
            {
                // ValueChanged fires on each assignment, even when the new value equals the old
                // one.
                ValueBase = value;
                OnValueChanged();
            }
        }

        protected PatientParameter(T value)
            : base(value)
        {
        }
    }
}
