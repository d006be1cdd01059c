using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.ImageProcess
{
    /// <summary>
    /// One adjustable setting of the carotid images: a whole number between Min and Max that starts at its
    /// standard value; ValueChanged is raised when it changes, Reset brings back the standard value.
    /// </summary>
    public abstract class ImageParameter
    {
        private int _value;

        protected ImageParameter(int min, int max, int standard)
        {
            Min = min;
            Max = max;
            Standard = standard;
            _value = standard;
        }

        public event EventHandler ValueChanged;

        public int Min { get; }

        public int Max { get; }

        public int Standard { get; }

        public int Value
        {
            get => _value;
            set
            {
                var newValue = Math.Max(Min, Math.Min(Max, value));
                if (_value != newValue)
                {
                    _value = newValue;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// True while the value differs from the standard one.
        /// </summary>
        public bool Changed => Value != Standard;

        public void Reset()
        {
            Value = Standard;
        }
    }
}
