/*
 * Holds the process-wide picture of the primary monitor and the optional secondary (touch)
 * monitor, built once from CCDUtility by Initialize. It also keeps registered windows positioned
 * when display settings change. Initialize must run before PrimaryMonitor, SecondaryMonitor or
 * IsEnableTouch is read, since these throw until it completes; it also maps the touch digitizer to
 * the monitors and records whether a touch panel exists. Windows register through AddWindow, get
 * an immediate UpdateLocation, are repositioned on every DisplaySettingsChanged and drop out when
 * they close. SetMonitorStatus powers the displays off or on and, with backlight controller type
 * 1, drives the secondary backlight around that step.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.StorageVolumeService.AdvantechController;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
    public static class MonitorConfiguration
    {

        private static MonitorInfo _primaryMonitor;
        private static MonitorInfo _secondaryMonitor;
        private static bool _initialized = false;

        /// <summary>
        /// The change callback hooks Closed on windows that are added and unhooks it on windows
        /// that are removed. Membership changes must therefore go through this list for the
        /// handlers to stay balanced.
        /// </summary>
        private static readonly NotificationList<ILocationUpdater> WindowLocationUpdaters =
            new NotificationList<ILocationUpdater>(OnWindowsCollectionChanged, 4);

        /// <summary>
        /// Initialize replaces this with the VideoOutput/MinPelsResolution setting when that
        /// setting parses; otherwise it stays at 800x600.
        /// </summary>
        private static Int32Size _videoOutputMinResolution = new Int32Size(800, 600);

        #region user32.dll

        [DllImport("user32.dll")]
        private static extern IntPtr SendNotifyMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        #endregion

        public static MonitorInfo PrimaryMonitor
        {
            get
            {
                if (!_initialized)
                {
                    throw new InvalidOperationException("Monitor info not initialized yet");
                }
                return _primaryMonitor;
            }
        }



        public static MonitorInfo SecondaryMonitor
        {
            get
            {
                if (!_initialized)
                {
                    throw new InvalidOperationException("Monitor info not initialized yet");
                }

                // With the FactoryDebug noTouchPanelHardware flag set, this reports no secondary
                // monitor even when one was detected. The field itself is still populated.
                return DebugWithSingleMonitor ? null : _secondaryMonitor;
            }
        }

        public static bool IsEnableTouch
        {
            get
            {
                // Reads SecondaryMonitor, so it throws before Initialize. Touch is enabled only
                // when all of these hold: a secondary monitor exists, the cursor debug flag is
                // off, the system is tablet-capable, MaximumTouches is positive, and the
                // OpenCursorOnTouch runtime override is off.
                return SecondaryMonitor != null && !DebugWithCursor && SystemParameters.IsTabletPC &&
                       SecondaryMonitor.MaximumTouches > 0 && !ResourceManager.GetRuntimeResource<bool>("OpenCursorOnTouch", false);
            }
        }

        public static bool HasTouchDevice { 
             get; private set; }

        private static  CCDUtility CCDUtility = new CCDUtility();

        private static bool DebugWithCursor
        {
            get { return ResourceManager.GetValue("FactoryDebug", "debugShowCursor", false); }
        }

        private static bool DebugWithSingleMonitor
        {
            get { return ResourceManager.GetValue("FactoryDebug", "noTouchPanelHardware", false); }
        }

        public static void Initialize()
        {
            // Later calls return at once, so configuration read below is not picked up again.
            if (_initialized) return;

            string parameter = ResourceManager.GetValue("VideoOutput", "MinPelsResolution", "800x600");
            _videoOutputMinResolution = ParseValue(parameter, _videoOutputMinResolution);

            CCDUtility.Initialize();
            Logger.ForceWriteLine("RefreshMonitors {0} Monitor devices:", CCDUtility.MonitorDevices.Count);
            foreach (var value in CCDUtility.MonitorDevices)
            {
                Logger.ForceWriteLine("\t{0}",value);
            }
            // Runs only when CCDUtility reports IsCorrectly false and at least one monitor exists.
            // The Advantech board is brought up first, only for controller type 1 while it is
            // still uninitialized, and then UserAdjust(false) runs.
            if (!CCDUtility.IsCorrectly)
            {
                if (CCDUtility.MonitorDevices.Count > 0)
                {
                    var backlightControllerType = ResourceManager.GetValue("Product-GeneralSpecification", "MonitorBacklightController", 0);
                    if (backlightControllerType == 1 &&  AdvantechBoardManager.Instance != null && AdvantechBoardManager.Instance.State == AdvantechBoardStateEnum.UnInitialized)
                    {
                        AdvantechBoardManager.Instance.Initialize();
                        if (AdvantechBoardManager.Instance.State == AdvantechBoardStateEnum.Initialized)
                        {
                            AdvantechBoardManager.Instance.InitializeBackLight();
                        }
                    }
                    CCDUtility.UserAdjust(false);
                }
            }
            CCDUtility.DisplaySettingsChanged += OnDisplaySettingChanged;
            var primaryMonitorDevice = CCDUtility.MainMonitorDevice;
            var secondaryMonitorDevice = CCDUtility.TouchMonitorDevice;

            _primaryMonitor = new MonitorInfo(primaryMonitorDevice);
            if (secondaryMonitorDevice != null)
            {
                _secondaryMonitor = new MonitorInfo(secondaryMonitorDevice);
            }
            // Must be set before VerifyDigitizerToMonitor, which reads PrimaryMonitor and
            // SecondaryMonitor and would otherwise throw.
            _initialized = true;
            VerifyDigitizerToMonitor();
        }

        /// <summary>
        /// Stops CCDUtility and detaches the display-change handler. The monitor snapshots and
        /// _initialized are left as they were, so a later Initialize call does not rebuild them.
        /// </summary>
        internal static void Terminate()
        {
            CCDUtility.Terminate();
            CCDUtility.DisplaySettingsChanged -= OnDisplaySettingChanged;
        }

        public static bool MonitorDiagnostic()
        {
            return CCDUtility.UserAdjust(true);
        }

        /// <summary>
        /// Added windows are positioned straight away. An exception from one updater is logged, and
        /// the rest of the batch is still processed.
        /// </summary>
        private static void OnWindowsCollectionChanged(object sender, CollectionChangedArgs<ILocationUpdater> e)
        {
            foreach (ILocationUpdater removedItem in e.RemovedItems)
            {
                var window = removedItem as Window;
                if (window != null)
                {
                    window.Closed -= OnWindowClosed;
                }
            }
            foreach (ILocationUpdater addedItem in e.AddedItems)
            {
                var window = addedItem as Window;
                if (window != null)
                {
                    window.Closed += OnWindowClosed;
                }
                if (addedItem != null)
                {
                    try
                    {
                        addedItem.UpdateLocation();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed update location for window:{0}!ex:{1}", addedItem.Title, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Removing the closed window fires the collection callback, which unhooks this handler
        /// from it.
        /// </summary>
        private static void OnWindowClosed(object sender, EventArgs e)
        {
            var locationUpdater = sender as ILocationUpdater;
            if (locationUpdater != null)
            {
                WindowLocationUpdaters.Remove(locationUpdater);
            }
        }

        /// <summary>
        /// Null windows and windows already registered are ignored, so repeated calls for the same
        /// window neither duplicate it nor reposition it again.
        /// </summary>
        public static void AddWindow(ILocationUpdater window)
        {
            if (window != null && !WindowLocationUpdaters.Contains(window))
            {
                WindowLocationUpdaters.Add(window);
            }
        }

        /// <summary>
        /// Each registered updater is repositioned in turn. A failure is logged per window, so one
        /// failing window does not stop the rest.
        /// </summary>
        private static void OnDisplaySettingChanged(object sender, EventArgs e)
        {
            foreach (ILocationUpdater locationUpdater in WindowLocationUpdaters)
            {
                if (locationUpdater != null)
                {
                    try
                    {
                        locationUpdater.UpdateLocation();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed update location for window:{0}!ex:{1}", locationUpdater.Title, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when CCDUtility finds no video output monitor for the requested resolution;
        /// otherwise it returns a new MonitorInfo that is not stored here.
        /// </summary>
        public static MonitorInfo IdentifyAndVerifyVideoOutputMonitor(Int32Size resolution)
        {

            var monitorDevice = CCDUtility.TryGetVideoOutputMonitorDevice( resolution);
            return monitorDevice != null ? new MonitorInfo(monitorDevice) : null;
        }

        public static void SetMonitorStatus(bool isPowerOff,bool setBacklight)
        {
            Logger.ForceWriteLine("SetMonitorStatus {0}",isPowerOff ? "PowerOff" : "PowerOn");
            int backlightControllerType = ResourceManager.GetValue("Product-GeneralSpecification", "MonitorBacklightController", 0);
            // Checks the _secondaryMonitor field rather than SecondaryMonitor, so the
            // single-monitor debug flag does not disable backlight control here. Passing
            // setBacklight false skips the backlight entirely.
            bool backlightControllerEnable = backlightControllerType == 1 && _secondaryMonitor != null && setBacklight;

            const int wmSyscommand = 0x0112;//274
            const int scMonitorpower = 0xF170;//61808
            const int powerOff = 2;
            const int powerOn = -1;

            try
            {
                // On power-off the backlight on channel 1 drops to 0 before the displays are told
                // to sleep. On power-on it is restored afterwards from the secondary monitor's
                // CurrentValue in MonitorBacklightHelper.
                if (backlightControllerEnable && isPowerOff)
                {
                    AdvantechBoardManager.Instance.SetBacklightValue(1, 0);
                    Logger.ForceWriteLine("Set secondary monitor backlight 0");
                }

                var handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                // Sends WM_SYSCOMMAND with SC_MONITORPOWER, where lParam 2 turns the displays off
                // and -1 turns them on. SendNotifyMessage does not wait for the main window to
                // handle the message when that window runs on another thread.
                SendNotifyMessage(handle,wmSyscommand,scMonitorpower,isPowerOff? powerOff : powerOn);
                if (backlightControllerEnable && !isPowerOff)
                {
                    var value = MonitorBacklightHelper.Instance.SecondaryMonitorBacklight.CurrentValue;
                    AdvantechBoardManager.Instance.SetBacklightValue(1, value);
                    Logger.ForceWriteLine("Set secondary monitor backlight {0}", value);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("SetMonitorStatus to {0} failed!ex:{1}", isPowerOff ? "PowerOff" : "PowerOn", ex);
            }
        }

        /// <summary>
        /// Parses "WIDTHxHEIGHT": "1024x768" splits into "1024" and "768" and yields 1024x768.
        /// Anything else falls back to defaultValue. For example, "1024x" leaves one piece once
        /// empty entries are removed, "1024X768" does not split because the separator is
        /// case-sensitive, and "axb" fails TryParse.
        /// </summary>
        private static Int32Size ParseValue(string parameter, Int32Size defaultValue)
        {
            bool success = false;
            Int32Size result = Int32Size.Empty;

            if (!string.IsNullOrEmpty(parameter))
            {
                try
                {
                    string[] sections = parameter.Split(new[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                    if (sections.Length == 2)
                    {
                        int width;
                        int height;
                        if (int.TryParse(sections[0], out width) && int.TryParse(sections[1], out height))
                        {
                            result = new Int32Size(width, height);
                            success = true;
                        }
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
            }

            return success ? result : defaultValue;
        }

        private static void VerifyDigitizerToMonitor()
        {
            bool hasTouchPanel;
            using (new Performance("MapDigitizerToMonitor"))
            {
                // Timed under the MapDigitizerToMonitor label. The mapper sets MaximumTouches on
                // the secondary MonitorInfo, which IsEnableTouch later reads.
                Multidigimon.MapDigitizerToMonitor(PrimaryMonitor, SecondaryMonitor, out hasTouchPanel);
            }
            HasTouchDevice = hasTouchPanel;
        }
    }

}
