/*
 * A backlight slider for one monitor that writes changed values back to that monitor's backlight
 * setting. Each change of CurrentValue schedules SetBacklightAction through a DelayAction at
 * normal dispatcher priority. The delay comes from the MccsConfig resource and defaults to 100.
 * The write happens only when the monitor supports backlight and its value differs from the
 * slider's; afterwards the slider reads back the monitor's value. The reset command sets the
 * monitor to its default value and mirrors that value in the slider.
 */
using System;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class DisplayBacklightConfigViewModel : RangeViewModel
    {
        private readonly MonitorInfo _monitor;
        private bool _supportBacklight;
        private readonly DelayAction _delayAction;

        public ButtonCommand ResetBacklightCommand { get; private set; }
           
        public bool SupportBacklight
        {
            get
            {
                return _supportBacklight;
            }
            set
            {
                _supportBacklight = value;
                RaisePropertyChanged(() => SupportBacklight);
            }
        }

        /// <summary>
        /// Step size exposed for binding, 5 unless changed.
        /// </summary>
        private int _smallChange = 5;
        public int SmallChange
        {
            get
            {
                return _smallChange;
            }
            set
            {
                _smallChange = value;
                RaisePropertyChanged(() => SmallChange);
            }
        }
        public DisplayBacklightConfigViewModel(string name, MonitorInfo monitor)
            : base(name, 5)
        {
            _monitor = monitor;

            ResetBacklightCommand = new ButtonCommand("ResetBacklight", OnResetBacklightExecute)
            {
                Description = "Reset"
            };

            var delay = ResourceManager.GetValue<int>("MccsConfig", "BacklightAdjustDelay", 100);
            _delayAction = new DelayAction(delay, DispatcherPriority.Normal, SetBacklightAction);
        }

        protected override void OnCurrentValueChanged()
        {
            base.OnCurrentValueChanged();

            // Every value change goes through the deferred write, including the changes made by
            // reset and by the read-back below.
            SetBacklight();
        }

        private void OnResetBacklightExecute(object args)
        {
            try
            {
                if (_monitor!=null && _monitor.IsSupportBacklight && _monitor.BackLightValue != null)
                {
                    // Reset does nothing when the monitor is already at its default value.
                    if ( _monitor.BackLightValue.CurrentValue != _monitor.BackLightValue.DefaultValue)
                    {
                        _monitor.BackLightValue.CurrentValue = _monitor.BackLightValue.DefaultValue;
                        // Setting CurrentValue here schedules SetBacklight again. The later action
                        // then normally finds the monitor and the slider equal and writes nothing.
                        this.CurrentValue =  _monitor.BackLightValue.CurrentValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Set backlight error:{0}", ex.Message);
            }
        }

        private void SetBacklight()
        {
            _delayAction.BeginInvoke();
        }

        private void SetBacklightAction()
        {
            try
            {
                if (_monitor != null && _monitor.IsSupportBacklight && _monitor.BackLightValue != null)
                {
                    // Comparing first avoids a write when the slider already matches the monitor.
                    if (_monitor.BackLightValue.CurrentValue != this.CurrentValue)
                    {
                        _monitor.BackLightValue.CurrentValue = CurrentValue;
                        // Reads the value back from the monitor, so the slider shows what the
                        // monitor holds after the write.
                        this.CurrentValue = _monitor.BackLightValue.CurrentValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Set backlight error:{0}", ex.Message);
            }
        }

    }
}
