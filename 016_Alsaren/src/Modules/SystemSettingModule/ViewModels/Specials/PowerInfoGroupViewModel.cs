/*
 * Shows battery readings from the power manager in a settings group. While the group is active, it
 * listens to BatteryDataUpdated, and it also refreshes immediately on activation. Each update
 * copies temperature, voltage, current and capacity into change-notifying properties and builds
 * two translated text lines. When no battery info is available, the numbers are zeroed and the
 * texts emptied.
 */
using System;
using System.Text;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class PowerInfoGroupViewModel : GroupViewModel
    {
        /// <summary>
        /// Fetched once in the constructor; if it is null, the group never subscribes and every
        /// value stays at its default.
        /// </summary>
        private readonly IPowerManager _powerManager;
        private double _temperature;
        private double _voltage;

        private ushort _electricCurrent;
        private ushort _batteryLifePercent;
        private string _chargingDescription;
        private string _genericDescription;

        public double Temperature
        {
            get { return _temperature; }
            set
            {
                // An exact inequality test; a NaN reading is never stored, because Math.Abs(NaN) >
                // 0 is false.
                if (Math.Abs(_temperature - value) > 0)
                {
                    _temperature = value;
                    RaisePropertyChanged(() => Temperature);
                }
            }
        }

        public double Voltage
        {
            get { return _voltage; }
            set
            {
                // Same exact comparison as Temperature, so NaN is never stored here either.
                if (Math.Abs(_voltage - value) > 0)
                {
                    _voltage = value;
                    RaisePropertyChanged(() => Voltage);
                }
            }
        }

        public ushort ElectricCurrent
        {
            get { return _electricCurrent; }
            set
            {
                if (_electricCurrent != value)
                {
                    _electricCurrent = value;
                    RaisePropertyChanged(() => ElectricCurrent);
                }
            }
        }

        public ushort BatteryLifePercent
        {
            get { return _batteryLifePercent; }
            set
            {
                if (_batteryLifePercent != value)
                {
                    _batteryLifePercent = value;
                    RaisePropertyChanged(() => BatteryLifePercent);
                }
            }
        }

        public string ChargingDescription
        {
            get { return _chargingDescription; }
            set
            {
                if (_chargingDescription != value)
                {
                    _chargingDescription = value;
                    RaisePropertyChanged(() => ChargingDescription);
                }
            }
        }

        public string GenericDescription
        {
            get { return _genericDescription; }
            set
            {
                if (_genericDescription != value)
                {
                    _genericDescription = value;
                    RaisePropertyChanged(() => GenericDescription);
                }
            }
        }

        /// <summary>
        /// Reused across updates and cleared before each one.
        /// </summary>
        private readonly StringBuilder _strBuilder = new StringBuilder();


        public PowerInfoGroupViewModel(string name)
            : base(name)
        {
            _powerManager = ServiceManager.Instance.GetService<IPowerManager>();
        }

        /// <summary>
        /// Subscribes when the group becomes active and unsubscribes when it becomes inactive.
        /// After subscribing, the handler is called once directly so the values appear without
        /// waiting for the next update.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (_powerManager != null)
            {
                if (IsActive)
                {
                    _powerManager.BatteryDataUpdated += OnBatteryDataUpdated;
                    // The handler ignores both of its arguments, so passing null is fine.
                    OnBatteryDataUpdated(null, null);
                }
                else
                {
                    _powerManager.BatteryDataUpdated -= OnBatteryDataUpdated;
                }
            }


        }

        private void OnBatteryDataUpdated(object sender, EventArgs args)
        {
            var battery = _powerManager.BatteryInfo;
            if (battery != null)
            {
                Temperature = battery.Temperature;
                Voltage = battery.Voltage;
                ElectricCurrent = battery.ElectricCurrent;
                BatteryLifePercent = battery.CapacityPercent;
                // At 100 percent, only the full-capacity text is shown. Below that, the text joins
                // the charging or discharging text and the finished or not-finished text as "A,
                // B.".
                if(BatteryLifePercent==100)
                {
                    ChargingDescription = TranslateHelper.Translate("PowerBatteryCapacityIsFull");
                }else
                {
                    ChargingDescription = String.Format("{0}, {1}."
                        ,battery.IsBatteryCharging
					     ? TranslateHelper.Translate("PowerBatteryIsCharging")
					     : TranslateHelper.Translate("PowerBatteryIsDischarging")
                         , battery.IsChargingFinished
					     ? TranslateHelper.Translate("PowerChargingFinish")
                         :TranslateHelper.Translate("PowerChargingNotFinish"));
                }
                _strBuilder.Clear();
                // The translated format receives the line break as {0}, then designed, remaining
                // and full-charged capacity, then remaining minutes, then charge release times.
                // Minutes are replaced by "--" while charging or at 100 percent: charging at 80
                // percent gives "--", while discharging at 60 percent with 95 minutes left gives
                // "95".
                _strBuilder.Append(string.Format(TranslateHelper.Translate("PowerParamsDescription"),
                    "\r\n",
                    battery.CapacityDesigned,
                    battery.CapacityRemaining,
                    battery.CapacityFullCharged,
                    battery.IsBatteryCharging || BatteryLifePercent==100 ? "--" : battery.RemainingMinutes.ToString(),
                    battery.ChargeReleaseTimes));
              
                GenericDescription = _strBuilder.ToString();
            }
            else
            {
                // A chained assignment that sets both properties to 0 through their setters, so
                // each still raises its change notification.
                Temperature = Voltage = 0;
               ElectricCurrent = 0; BatteryLifePercent = 0;
                ChargingDescription = GenericDescription = string.Empty;
            }
        }
    }
}
