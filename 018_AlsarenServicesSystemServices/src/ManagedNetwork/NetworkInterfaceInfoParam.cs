/*
 * A named setting holding a current value and a default, with a change event on the value. Dirty
 * shows unsaved edits.
 */
using System;

using Alsaren.Infrastructure.Collections;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    public class NetworkInterfaceInfoParam<T> : INamedObject<string>
    {
        private T _value;

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public T Value
        {
            get { return _value; }
            set
            {
                // Equal values are ignored, so ValueChanged fires only on a real change;
                // object.Equals handles nulls.
                if (!object.Equals(_value, value))
                {
                    _value = value;

                    var handler = ValueChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public T DefaultValue { get; internal set; }

        public bool Dirty
        {
            get
            {
                return !object.Equals(Value, DefaultValue);
            }
        }

        public EventHandler ValueChanged;

        public NetworkInterfaceInfoParam(string name, T value)
        {
            Name = name;
            _value = value;
            DefaultValue = value;
        }

        internal void UpdateDefaultValue(T value)
        {
            // Value is set first, so ValueChanged fires before the default catches up. Afterwards
            // Dirty is false.
            Value = value;
            DefaultValue = value;
        }
    }
}
