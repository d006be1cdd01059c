/*
 * Holds a snapshot of one monitor taken from a MonitorDevice at construction: names, ids, device
 * path, connector, desktop bounds and monitor type. Capability flags and a backlight value are
 * filled in later by other code. The capability getters are gated on the
 * Product-GeneralSpecification/SupportDDCCI setting, which is re-read on each access. Turning that
 * setting off therefore hides gamma, backlight and auto-adjust support without changing the stored
 * flags.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService.Devices;


namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public class MonitorInfo
    {
        private readonly VideoOutputTechnology _videoOutputType;
        private readonly string _monitorDevicePath;
        private readonly string _monitorId;
        private MonitorBackLightValue _backLightValue;
        private int _maximumTouches;
        private bool _isSupportBacklight;
        private bool _isSupportGamma;
        private bool _isSupportAutoAdjust;
        private int _firmwareVersion;
        public Int32Rect Bounds
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string MonitorId
        {
            get
            {
                return _monitorId;
            }
        }

        public string FriendlyName
        {
            get;
            private set;
        }
        
        public string MonitorDevicePath
        {
            get
            {
                return _monitorDevicePath;
            }
        }

        /// <summary>
        /// The getter returns Empty whenever backlight is unsupported, and the setter ignores
        /// values while it is unsupported. A newly accepted non-null value is linked back to this
        /// instance through its MonitorInfo property. Because the constructor clears backlight
        /// support, IsSupportBacklight must be set true before assigning here.
        /// </summary>
        public MonitorBackLightValue BackLightValue
        {
            get
            {
                if (!IsSupportBacklight)
                {
                    return MonitorBackLightValue.Empty;
                }
                return _backLightValue;
            }
            set
            {
                if (IsSupportBacklight && _backLightValue != value)
                {
                    _backLightValue = value;
                    if (_backLightValue!=null)
                    {
                        _backLightValue.MonitorInfo = this;
                    }
                }
            }
        }
        public bool IsSupportGamma
        {
            get { return DebugSupportDDCCI && _isSupportGamma; }
            set
            {
                _isSupportGamma = value;
            }
        }

        public bool IsSupportBacklight
        {
            get { return DebugSupportDDCCI && _isSupportBacklight; }
            set
            {
                _isSupportBacklight = value;
            }
        }

        public bool IsSupportAutoAdjust
        {
            get
            {
                return DebugSupportDDCCI && _isSupportAutoAdjust;
            }
            set
            {
                _isSupportAutoAdjust = value;
            }
        }

        public int MaximumTouches
        {
            get
            {
                return _maximumTouches;
            }
            // Internal, so only code in this assembly, such as the digitizer mapping, sets the
            // touch count. It stays 0 when no touch device was mapped.
            internal set
            {
                if (_maximumTouches != value)
                {
                    _maximumTouches = value;
                }
            }
        }

        /// <summary>
        /// For the main monitor, the stored version is reported only when gamma is supported (which
        /// also requires SupportDDCCI); otherwise it reports 0. Other monitor types report the
        /// stored value.
        /// </summary>
        public int FirmwareVersion
        {
            get
            {
                if (MonitorType == MonitorType.MainMonitor)
                {
                    return IsSupportGamma ? _firmwareVersion : 0;
                }
                return _firmwareVersion;
            }
            set { _firmwareVersion = value; }
        }

        /// <summary>
        /// Copied from the device's preferred setting and, unlike the capability flags, not
        /// affected by the SupportDDCCI configuration.
        /// </summary>
        public bool IsSupportDDCCI
        {
            get;
            private set;
        }

        public MonitorType MonitorType{get; private set;}

        private static bool DebugSupportDDCCI
        {
            get
            {
                return ResourceManager.GetValue("Product-GeneralSpecification", "SupportDDCCI", true);
            }
          
        }

        internal MonitorInfo(MonitorDevice monitorDevice)
        {
            Name = monitorDevice.DisplaySourceName;
            FriendlyName = monitorDevice.FriendlyName;
            _monitorId = monitorDevice.Id;

            IsSupportDDCCI = monitorDevice.PreferSetting.SupportDDCCI;
            _monitorDevicePath = monitorDevice.DevicePath;
            _videoOutputType = monitorDevice.Connector;
            IsSupportBacklight = false;
            IsSupportGamma = false;
            _backLightValue = MonitorBackLightValue.Empty;

            DisplaySetting setting = monitorDevice.CurrentSetting;
            // Width and Height are explicitly converted to int to build the rectangle. Bounds is
            // never refreshed afterwards, even if the device's setting changes.
            Bounds = new Int32Rect(setting.Left, setting.Top, (int)setting.Width, (int)setting.Height);

            _maximumTouches = 0;
            MonitorType = monitorDevice.MonitorType;
        }

        public override string ToString()
        {
            // Placeholders are numbered out of order, so Id is placeholder 5 and SupportGamma is
            // 7. Keep the indices and arguments in step when editing.
            return string.Format(
                "Name:{0} \tId:{5},\tVideoOutputType:{1} \n\t DeviceId:{2} \n\t SupportBacklight?{3}, SupportAutoAdjust?{4},SupportGamma?{7},\tBounds:{6}",
                Name, _videoOutputType.GetDescription(), MonitorDevicePath, IsSupportBacklight, IsSupportAutoAdjust, MonitorId, Bounds, IsSupportGamma);
        }
    }
}
