/*
 * Holds an integer clamped between MinValue and MaxValue, with commands that step it up or down to
 * multiples of the interval. UpdateRangeValues loads the bounds and value from a parameter that
 * has a LinearMeta. Every accepted change to CurrentValue calls an optional callback before
 * raising the property change.
 */
#region

using System;
using System.Linq.Expressions;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;

#endregion

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class RangeViewModel : UpDownViewModel
    {
        private readonly Action _currentValueChangedCallBack;
        private readonly int _interval;
        private int _currentValue;
        private int _maxValue;
        private int _minValue;

        public int CurrentValue
        {
            get { return _currentValue; }
            set
            {
                // The equality test uses the incoming value before clamping. With MaxValue 100 and
                // CurrentValue 100, setting 120 still passes, is clamped back to 100, and raises
                // the callback and change notification again.
                if (_currentValue != value)
                {
                    if (value > MaxValue)
                    {
                        value = MaxValue;
                    }
                    else if (value < MinValue)
                    {
                        value = MinValue;
                    }
                    _currentValue = value;
                    OnCurrentValueChanged();
                    RaisePropertyChanged(() => CurrentValue);
                }
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                // Changing a bound doesn't re-clamp CurrentValue; the new bound only takes effect
                // on the next assignment.
                _maxValue = value;
                RaisePropertyChanged(() => MaxValue);
            }
        }

        public int MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                RaisePropertyChanged(() => MinValue);
            }
        }

        public ButtonCommand IncreaseCommand { get; private set; }
        public ButtonCommand DecreaseCommand { get; private set; }

        public RangeViewModel(string name, int interval = 5) : base(name)
        {
            _interval = interval;
            IncreaseCommand = new ButtonCommand("Increase", OnIncreaseCommandExecuted);
            DecreaseCommand = new ButtonCommand("Decrease", OnDecreaseCommandExecuted);
        }

        /// <summary>
        /// Chaining to this(name) first sets the interval to the default 5; the assignment below
        /// then replaces it with the given interval.
        /// </summary>
        public RangeViewModel(string name, Action currentValueChangedCallBack, int interval = 5)
            : this(name)
        {
            _interval = interval;
            _currentValueChangedCallBack = currentValueChangedCallBack;
        }

        public void UpdateRangeValues(ParameterBase parameter)
        {
            if (parameter == null)
            {
                new ArgumentNullException("parameter");
                return;
            }

            // Parameters whose meta isn't a LinearMeta leave the range and value unchanged.
            var linearMeta = parameter.Meta as LinearMeta;
            if (linearMeta != null)
            {
                // Bounds are set before the value so the value is clamped to the new range. The
                // casts truncate toward zero, so 12.9 becomes 12. When the meta is a LinearMeta,
                // the parameter is cast to FloatParameter to read its value.
                MaxValue = (int)linearMeta.Max;
                MinValue = (int)linearMeta.Min;
                CurrentValue = (int)(parameter as FloatParameter).Value;
            }
        }

        protected virtual void OnDecreaseCommandExecuted(object state)
        {
            if (CurrentValue > MinValue)
            {
                // Within one interval of MinValue the value jumps to MinValue; otherwise it drops
                // to the previous multiple of the interval. With interval 5 and min 0, 23 goes to
                // 20, 20 goes to 15, and 4 goes to 0.
                if (CurrentValue - MinValue <= _interval)
                {
                    CurrentValue = MinValue;
                }
                else
                {
                    var res = CurrentValue % _interval;
                    if (res == 0)
                    {
                        CurrentValue = CurrentValue - _interval;
                    }
                    else
                    {
                        CurrentValue = CurrentValue - res;
                    }
                }
            }
        }

        protected virtual void OnIncreaseCommandExecuted(object state)
        {
            if (CurrentValue < MaxValue)
            {
                // This mirrors the decrease step. With interval 5 and max 100, 23 goes to 25 and
                // 25 goes to 30, while 97 jumps to 100 because it is within one interval of the
                // maximum.
                if (MaxValue - CurrentValue <= _interval)
                {
                    CurrentValue = MaxValue;
                }
                else
                {
                    var res = CurrentValue % _interval;
                    if (res == 0)
                    {
                        CurrentValue = CurrentValue + _interval;
                    }
                    else
                    {
                        CurrentValue = CurrentValue + (_interval - res);
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so subclasses can react differently; by default it only invokes the callback
        /// given to the constructor, if there is one.
        /// </summary>
        protected virtual void OnCurrentValueChanged()
        {
            if (_currentValueChangedCallBack != null)
            {
                _currentValueChangedCallBack();
            }
        }
    }
}
