/*
 * Polls a battery through an embedded-controller library's SMBus and GPIO calls, drives a fan
 * speed from a temperature sensor, and reports lid open and close changes from Windows power
 * notifications. If the native library initializes, the constructor starts a dispatcher timer.
 * Each tick reads battery registers into a PortableBattery, updates IsCapacityLow and
 * IsAcLinePlugIn, raises BatteryDataUpdated, and may start a shutdown flow when charge is at or
 * below the lower threshold. PostInitialize, when the product supports it, writes a default fan
 * speed and starts a worker thread that polls the "Local_Temp" sensor and picks a speed from a
 * sorted table of temperature bands. Terminate stops the lid listener, then signals the fan thread
 * and waits for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Alsaren.DataManager.Threads;
using Alsaren.Devices.Sensor;
using UtilityService;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Services.SystemServices
{
    using ServiceManager = Alsaren.Infrastructure.ServiceManager;

    /// <summary>
    /// Battery state is written from the dispatcher timer's thread, while fan state is written from
    /// the worker thread started in PostInitialize. The lid listener runs on the main window's
    /// message loop.
    /// </summary>
    public class PowerManagerImpl : IPowerManager, IPostInitialize
    {
        /// <summary>
        /// Counts consecutive failed battery reads and is reset to 0 by a successful read. It
        /// limits logging to the first failure and every 500th one after it.
        /// </summary>
        private int _exceptionTimes = 0;
        /// <summary>
        /// Set to null whenever the presence probe fails, and BatteryInfo returns it as is, so
        /// consumers can see null.
        /// </summary>
        private PortableBattery _portableBattery;
        /// <summary>
        /// Warning threshold in percent behind IsCapacityLow (default 10). The field below is the
        /// shutdown threshold (default 5).
        /// </summary>
        private readonly int _batteryLowLevel1;
        private readonly int _batteryLowLevel0;
        /// <summary>
        /// Seconds between battery polls; read from config as an int and stored as a double for
        /// TimeSpan.FromSeconds.
        /// </summary>
        private readonly double _batteryMonitorInterval;
        private DispatcherTimer _batterymonitorTimer;

        /// <summary>
        /// Last speed written to the scan controller, in the same units as FanRotationRate. A new
        /// speed is written only when it differs from this.
        /// </summary>
        private double _currentSpeed;
        /// <summary>
        /// Sorted ascending by temperature (Item1); Item2 is a multiplier applied to
        /// FanRotationRate.
        /// </summary>
        private List<Tuple<double, double>> _fanSpeedRange;
        private Thread _fanSpeedController;
        /// <summary>
        /// Serves as the fan loop's sleep through its WaitOne timeout; Terminate sets it to end the
        /// loop.
        /// </summary>
        private ManualResetEvent _fanSpeedExitEvent;
        /// <summary>
        /// Makes the "failed to read proper temperature" error log only once per instance.
        /// </summary>
        private bool _logError = false;
        /// <summary>
        /// Temperature at the last logged reading; starts at 0, so the first reading above 3
        /// degrees is logged.
        /// </summary>
        private double _lastTemperature;
        private static bool _debug  = false;

        public event EventHandler BatteryDataUpdated;

        public IBatteryInfo BatteryInfo
        {
            get { return _portableBattery; }
        }

        public bool IsCapacityLow { get; private set; }
        public bool IsAcLinePlugIn { get; private set; }

        /// <summary>
        /// SMBus device address for every word read. IsBatteryExist also passes it as the register,
        /// which is the same offset string as the StateRegister entry.
        /// </summary>
        private readonly byte _baseAddress = (byte)DataConvert.HexDecStringToNumber("0x16");

        /// <summary>
        /// ReadBatteryOffsets walks this in the dictionary's enumeration order. ElectricCurrent
        /// uses IsBatteryCharging, which is set by the StateRegister entry earlier in the same
        /// pass, or else left from the previous tick.
        /// </summary>
        private readonly Dictionary<string, string> _paramsAddress = GetBatteryParamtersAddress();

        private bool _debugFan = false;
        /// <summary>
        /// Temperature at the last actual speed change. Starting at -100 lets the first valid
        /// reading pass the hysteresis test in FanSpeedTimerOnTick.
        /// </summary>
        private double _lastTemperatureThreshold = -100;
        /// <summary>
        /// Stays true until a reading with a value gets past the range check, so the
        /// incompatibility test runs only on that first reading.
        /// </summary>
        private bool _firstRead = true;
        /// <summary>
        /// Once false, the fan loop condition fails and the thread ends, leaving the fan at its
        /// last written speed.
        /// </summary>
        private bool _hardwareCompatible = true;

        /// <summary>
        /// Order matters: thresholds and interval are read first, because InitializeEApiLib builds
        /// the timer from _batteryMonitorInterval.
        /// </summary>
        public PowerManagerImpl()
        {
            _batteryLowLevel1 = ResourceManager.GetValue<int>("PowerManager", "BatteryLowLevel1", 10);
            _batteryLowLevel0 = ResourceManager.GetValue<int>("PowerManager", "BatteryLowLevel0", 5);
            _batteryMonitorInterval = ResourceManager.GetValue<int>("PowerManager", "BatteryMonitorInterval", 5);

            InitializeEApiLib();

            // Any non-zero PreventLidFlag skips lid monitoring; IsLidClose then stays false and
            // LidStateChanged never fires.
            int preventLid = ResourceManager.GetValue("FactoryDebug", "PreventLidFlag", 0);
            if (preventLid == 0)
            {
                InitializeLid();
            }
        }

        /// <summary>
        /// Battery polling starts only if the DLL file exists in either folder and initialization
        /// returns SUCCESS or INITIALIZED. Otherwise the failure is logged, no timer exists, and
        /// BatteryInfo stays null.
        /// </summary>
        private void InitializeEApiLib()
        {
            //Find Library
            string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string windir = Environment.GetEnvironmentVariable("windir");
            string x64LibPath = systemPath + @"\EAPI_1.dll";
            string x86LibPath = windir + @"\SysWOW64\EAPI_1.dll";

            // The check only gates the attempt. The DllImport loads "EAPI_1.dll" through normal
            // DLL search, not from either of these paths.
            if (System.IO.File.Exists(x64LibPath) || System.IO.File.Exists(x86LibPath))
            {
                try
                {
                    uint status = SUSI_EC_BOARD.EApiLibInitialize();
                    // INITIALIZED is accepted alongside SUCCESS, so a library that is already
                    // initialized still starts polling.
                    if (status != SUSI_EC_BOARD.EAPI_STATUS_SUCCESS && status != SUSI_EC_BOARD.EAPI_STATUS_INITIALIZED)
                    {
                        Logger.WriteLineError("SMBManager: EApiLibInitialize() failed! ErrorCode=0x{0}", Convert.ToString((long)status, 16));
                    }
                    else
                    {
                        // A DispatcherTimer ticks on the dispatcher of the thread that created it,
                        // so GetBatteryData and the BatteryDataUpdated event run there.
                        _batterymonitorTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(_batteryMonitorInterval)};
                        _batterymonitorTimer.Tick += OnBatteryMonitorTimerTick;
                        _batterymonitorTimer.Start();
                    }
                }
                catch (Exception ex)
                {
                    // A failed native load or a missing entry point surfaces as an exception from
                    // the P/Invoke call and leaves polling off.
                    Logger.WriteLineError(
                        "SMBManager: Initialization Exception -> EApiLibInitialize() failed! Details: {0}",
                        ex);
                }
            }
            else
            {
                Logger.WriteLineError("SMBManager: Load Library failed! Library file not exist.");
            }
        }

        /// <summary>
        /// Parses PowerSaving.FanAdjustRange into bands. The default gives (50, 0.7), (60, 0.8),
        /// (300, 1). Empty or fully unparsable config yields an empty list, and DesireSpeed then
        /// always returns the full default speed.
        /// </summary>
        private List<Tuple<double, double>> InitFanSpeedRange()
        {
            var array = new List<Tuple<double, double>>();

            //处理字符串
            var param =
                (ParamMetaSection.CreateMeta(ResourceManager.AppSettings("PowerSaving", "FanAdjustRange", "[\"50,0.7\" \"60,0.8\" \"300,1\"]")) as EnumMeta);

            // A setting that does not produce an EnumMeta gives null, so the list stays empty.
            if (param != null && param.Values !=null && param.Values.Length != 0)
            {
                foreach (var item in param.Values)
                {
                    // Each entry must be "temperature,rate" with dot decimals; entries with another
                    // number of parts or that fail to parse are dropped silently.
                    var itemResult = item.Split(new char[] {','});
                    if (itemResult.Length == 2)
                    {
                        double value, rate;
                        if (Double.TryParse(itemResult[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)
                            && Double.TryParse(itemResult[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out rate))
                        {
                            array.Add(new Tuple<double, double>(value, rate));
                        }
                    }
                }
            }

            // DesireSpeed takes the first band whose bound exceeds the reading, so the list must
            // be in ascending temperature order.
            if (array.Count != 0)
            {
                //排序{10,60} {11,70} {1000,100}
                array.Sort((x, y) => { return x.Item1 > y.Item1 ? 1 : -1; });
            }

            foreach (var tuple in array)
            {
                Logger.WriteLineInfoIf(_debug, "Temperature range {0} {1}", tuple.Item1, tuple.Item2);
            }

            return array;
        }

        /// <summary>
        /// Worker thread body. It sleeps TemperatureSensorTimer milliseconds (default 1000) between
        /// ticks, and the wait comes first, so the first reading is one interval after start. The
        /// loop ends when the exit event is set or the hardware is marked incompatible. Without an
        /// IDeviceManager it returns at once and no fan control happens.
        /// </summary>
        private uint FanSpeedHandle(object sender)
        {
            int waitTimeout = ResourceManager.GetValue("DiagnosticService", "TemperatureSensorTimer", 1000);

            var storageVolume = ServiceManager.Instance.GetService<IDeviceManager>();
            if (storageVolume != null)
            {
                while (_hardwareCompatible && (!_fanSpeedExitEvent.WaitOne(waitTimeout)))
                {
                    FanSpeedTimerOnTick(sender);
                }
            }

            return 0;
        }

        /// <summary>
        /// One control step: read the sensor, reject bad values, compute a speed, and write it to
        /// the probe's scan controller only if the hysteresis test passes and the speed differs.
        /// Any exception, including a missing service, is caught and only its message is logged, on
        /// every failing tick.
        /// </summary>
        private void FanSpeedTimerOnTick(object sender)
        {
            try
            {
                var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                var probeService = ServiceManager.Instance.GetService<IProbeManager>();
                // The sensor is matched by exact name. If none is found, the tick does nothing and
                // logs nothing.
                var ft = deviceManager.Sensors.FirstOrDefault(x => x.Name == "Local_Temp");
                if (ft != null)
                {
                    ft.Refresh();//安全机制 unknown

                    if (ft.Value != null)
                    {
                        var current = ft.Value.Value;

                        // Checked only on the first valid reading. A match clears
                        // _hardwareCompatible, so FanSpeedHandle exits after this tick with the
                        // speed left as PostInitialize set it.
                        if (_firstRead && (NumericTools.AlmostEquals(current, -1.1f)))
                        {
                            //nv3[-1.1]
                            Logger.WriteLineError("FanControl-Incompatible hardware, keep fan speed:{0}", _currentSpeed);
                            _hardwareCompatible = false;
                            _firstRead = false;
                            return;
                        }

                        // Readings at or below -273 are treated as read errors. Returning here
                        // leaves _firstRead true, so the compatibility check repeats on the next
                        // tick.
                        if (current <= -273)
                        {
                            Logger.WriteLineError("Local_Temp read error,current temperature is {0}", current);
                            return;
                        }

                        var desireSpeed = DesireSpeed(current);

                        var logFlag = false;
                        //方便测试
                        if (Math.Abs(_lastTemperature - current) > 3)
                        {
                            _lastTemperature = current;
                            logFlag = true;
                        }

                        if (logFlag || ResourceManager.GetValue<Boolean>("DebugLog",
                                "FanControl.ShowTemperature", false))
                        {
                            Logger.ForceWriteLine("FanControl: temperature {0}, current speed {1}, desire speed {2}",
                                current, _currentSpeed, desireSpeed);
                        }

                        //当温度发生变化，当前温度低于当前阈值或超过当前区间下限5度时，更改风扇速度
                        var temperatureLowThresholdToReduceFanSpeed =
                            ResourceManager.GetValue<Int32>("PowerSaving", "TemperatureLowThresholdToReduceFanSpeed",
                                5);

                        // Hysteresis, using the default margin of 5. After a change at 55,
                        // readings above 55 or below 50 may change the speed, while readings from
                        // 50 to 55 keep it. The reference moves only when the speed actually
                        // changes, so a reading of 56 that maps to the same band leaves it at 55.
                        if (current > _lastTemperatureThreshold || current < _lastTemperatureThreshold - temperatureLowThresholdToReduceFanSpeed)
                        {
                            if (!NumericTools.AlmostEquals(_currentSpeed, desireSpeed))
                            {
                                // The cast to int drops any fraction, while _currentSpeed keeps
                                // the unrounded double for later comparisons.
                                probeService.ScannController.SetParameter(RecordParams.FanSpeed, (int) desireSpeed);
                                Logger.ForceWriteLine("Set fan speed to {0},temperature is {1}", desireSpeed,
                                    ft.Value.Value);
                                _currentSpeed = desireSpeed;
                                _lastTemperatureThreshold = current;
                            }
                        }

                        // Cleared only after a reading passes every check above.
                        _firstRead = false;
                    }
                    else
                    {
                        if (!_logError)
                        {
                            Logger.WriteLineError("FanSpeed, failed to read proper temperature");
                            _logError = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            { 
                Logger.WriteLineError("FanSpeedTimerOnTick failed. ex:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns the band multiplier times FanRotationRate for the first band whose bound exceeds
        /// the temperature, re-reading the config on each call. With the defaults and 500000: 45
        /// gives 350000 and 55 gives 400000. A reading of exactly 60 is not below 60, so it falls
        /// into the 300 band and gives 500000. Readings of 300 or more also return 500000.
        /// </summary>
        private double DesireSpeed(float temperature)
        {
            int defaultSpeed = ResourceManager.GetValue<int>("Product-GeneralSpecification", "FanRotationRate", 500000);

            foreach (var tuple in _fanSpeedRange)
            {
                if (temperature < tuple.Item1)
                {
                    return tuple.Item2 * defaultSpeed;
                }
            }

            return defaultSpeed;
        }

        /// <summary>
        /// Register offsets are kept as hex strings and parsed on every read. The unit notes give
        /// each register's raw unit before ReadBatteryOffsets converts it.
        /// </summary>
        private static Dictionary<string, string> GetBatteryParamtersAddress()
        {
            return new Dictionary<string, string>
            {
                {"StateRegister", "0x16"},
                {"Temperature", "0x08"}, //单位:[K]
                {"Voltage", "0x09"}, //单位:[mV]
                {"ElectricCurrent", "0x0a"}, //单位:[mA]
                {"CapacityPercent", "0x0d"}, //单位:[%]
                {"CapacticyRemaining", "0x0f"}, //单位:[mAh]
                {"CapacticyFullCharged", "0x10"}, //单位:[mAh]
                {"RemainingMinutes", "0x11"}, //单位:[min]
                {"WaitingMinutes", "0x12"},//单位:[min]
                {"ChargingFullMinutes", "0x13"}, //单位[min]
                {"ChargeReleaseTimes", "0x17"},
                {"CapacityDesigned", "0x18"}
            };
        }

        private void OnBatteryMonitorTimerTick(object sender, EventArgs eventArgs)
        {
            GetBatteryData();
        }

        /// <summary>
        /// Read failures are handled by the inner catch. The finally block runs after a success, an
        /// exception or an early return for a missing battery: it recomputes IsCapacityLow, tests
        /// the shutdown condition and raises BatteryDataUpdated on every tick.
        /// </summary>
        private void GetBatteryData()
        {
            try
            {
                try
                {
                    bool batteryExist = IsBatteryExist();
                    if (!batteryExist)
                    {
                        // With no battery, the finally block sees null, so IsCapacityLow becomes
                        // false and no shutdown is tested. IsAcLinePlugIn keeps its last value.
                        _portableBattery = null;
                        return;
                    }

                    // The same object is kept across ticks, so any register whose read fails keeps
                    // its previous value.
                    if (_portableBattery == null)
                    {
                        _portableBattery = new PortableBattery();
                    }

                    ReadBatteryOffsets();

                    IsAcLinePlugIn = CheckAcLinePlugIn();

                    _exceptionTimes = 0;
                }
                catch (Exception ex)
                {
                    // Example: the failure with counter 0 is logged, counters 1 to 499 are silent,
                    // and 500 is logged again. A successful read resets the count.
                    if (_exceptionTimes % 500 == 0)
                    {
                        Logger.WriteLineError(
                            "SMBManager: GetBatteryInfo Exception -> SusiSMBusReadWord failed! Details: {0}",
                            ex);
                    }
                    _exceptionTimes++;
                }
            }
            finally
            {
                IsCapacityLow = CheckIsPowerLow();

                // All three must hold: capacity at or below Level0, not charging, and no AC line.
                // With the default 5, a capacity of 5 triggers and 6 does not. It is re-evaluated
                // on every tick while the condition lasts.
                if ((_portableBattery != null)
                    && !(_portableBattery.CapacityPercent > _batteryLowLevel0) &&
                    !_portableBattery.IsBatteryCharging && !IsAcLinePlugIn)
                {
                    AutoShutDown();
                }
                UpdateBatteryData();
            }
        }

        /// <summary>
        /// Presence means only that a word read of the state register succeeds; the value read is
        /// ignored.
        /// </summary>
        private bool IsBatteryExist()
        {
            ushort dataW16 = 0;
            uint status = SUSI_EC_SMBUS.SusiSMBusReadWord(_baseAddress, _baseAddress, ref dataW16);
            if (status == (uint)SUSI_EC_BOARD.EAPI_STATUS_SUCCESS)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the AC bit of GPIO bank 0; a level of 0 is reported as plugged in. A failed read
        /// logs and returns false, which counts as unplugged in the shutdown test.
        /// </summary>
        private bool CheckAcLinePlugIn()
        {
            uint level = 0;
            uint status = SUSI_EC_SMBUS.EApiGPIOGetLevel(SUSI_EC_BOARD.EAPI_ID_GPIO_BANK00, SUSI_EC_BOARD.EAPI_BITMASK_ACON, ref level);

            if (status != SUSI_EC_BOARD.EAPI_STATUS_SUCCESS)
            {
                Logger.WriteLineError("SMBManager: Read param Ac On bit fail! Error Code=0x{0}",
                    Convert.ToString((long) status, 16));
                return false;
            }

            return (level == 0);
        }

        /// <summary>
        /// All reads share one buffer. A failed read logs verbosely and skips that entry, leaving
        /// the battery property from the previous tick.
        /// </summary>
        private void ReadBatteryOffsets()
        {
            ushort dataW16 = 0;
            foreach (var param in _paramsAddress)
            {
                byte address = (byte) DataConvert.HexDecStringToNumber(param.Value);
                uint status2 = SUSI_EC_SMBUS.SusiSMBusReadWord(_baseAddress, address, ref dataW16);
                if (status2 != SUSI_EC_BOARD.EAPI_STATUS_SUCCESS)
                {
                    Logger.WriteLineVerbose("SMBManager: Read param '[{0}]' address fail! Error Code=0x{1}", param.Key,
                        Convert.ToString((long) status2, 16));
                    continue;
                }

                switch (param.Key)
                {
                    case "StateRegister":
                        // Padding to 16 characters fixes the indexes: Length-7 is bit 6 and
                        // Length-6 is bit 5. Example: 0x0040 gives "0000000001000000", where index
                        // 9 is '1', so the battery is not charging. Charging means bit 6 is clear,
                        // and finished means bit 5 is set.
                        var stateRegister = Convert.ToString(dataW16, 2).PadLeft(16, '0');
                        _portableBattery.IsBatteryCharging = (stateRegister[stateRegister.Length - 7] == '0');
                        _portableBattery.IsChargingFinished = (stateRegister[stateRegister.Length - 6] == '1');
                        break;
                    case "Temperature":
                        // The formula treats the raw word as tenths of a kelvin. Example: 2981
                        // gives (2981 - 2731.5) / 10 = 24.95 °C.
                        _portableBattery.Temperature = (dataW16 - 2731.5)/10.0; //单位 ℃
                        break;
                    case "Voltage":
                        // Millivolts to volts, for example 12450 becomes 12.45.
                        _portableBattery.Voltage = dataW16/1000.0; //单位 V
                        break;
                    case "ElectricCurrent":
                        // When not charging, the raw word is mirrored as 65535 minus raw, so raw
                        // 65035 gives 500. A result of 65535 (raw 0 while discharging, or raw
                        // 65535 while charging) is then forced to 0.
                        _portableBattery.ElectricCurrent = _portableBattery.IsBatteryCharging
                            ? dataW16
                            : (ushort) (65535 - dataW16);
                        if (_portableBattery.ElectricCurrent == 65535)
                        {
                            _portableBattery.ElectricCurrent = 0;
                        }
                        break;
                    case "CapacityPercent":
                        _portableBattery.CapacityPercent = dataW16;
                        break;
                    case "CapacityDesigned":
                        _portableBattery.CapacityDesigned = dataW16;
                        break;
                    case "CapacticyRemaining":
                        _portableBattery.CapacityRemaining = dataW16;
                        break;
                    case "CapacticyFullCharged":
                        _portableBattery.CapacityFullCharged = dataW16;
                        break;
                    case "RemainingMinutes":
                        _portableBattery.RemainingMinutes = dataW16;
                        break;
                    case "ChargeReleaseTimes":
                        _portableBattery.ChargeReleaseTimes = dataW16;
                        break;
                }
            }
        }

        /// <summary>
        /// Copying the delegate to a local means a handler removed between the null check and the
        /// call cannot cause a null call. It fires on every tick, whether or not any value changed.
        /// </summary>
        private void UpdateBatteryData()
        {
            var handler = BatteryDataUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Uninitializes the library only when the copy in the System folder exists. The returned
        /// status is not checked.
        /// </summary>
        public void Dispose()
        {
            string systemPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string x64LibPath = systemPath + @"\EAPI_1.dll";
            
            if (System.IO.File.Exists(x64LibPath))
            {
                try
                {
                    uint num = SUSI_EC_BOARD.EApiLibUnInitialize();
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("SMBManager Dispose Exception. Details: {0}", ex);
                }
            }
        }

        #region StarFanController
        /// <summary>
        /// Runs only when SupportFanRotationRate is true. It writes FanRotationRate to the scan
        /// controller first, so _currentSpeed matches the hardware before the loop starts
        /// comparing.
        /// </summary>
        public void PostInitialize()
        {
            var fanSpeedSupport = ResourceManager.GetValue("Product-GeneralSpecification", "SupportFanRotationRate", false);
            if (fanSpeedSupport)
            {

                var probeService = ServiceManager.Instance.GetService<IProbeManager>();

                var defaultFanSpeed = ResourceManager.GetValue("Product-GeneralSpecification", "FanRotationRate", 500000);
                probeService.ScannController.SetParameter(RecordParams.FanSpeed, defaultFanSpeed);
                this._currentSpeed = (double)defaultFanSpeed;

                StartFanControlThread();
            }

        }

        /// <summary>
        /// The band table and exit event are created before the thread, because FanSpeedHandle and
        /// DesireSpeed use both from their first iteration.
        /// </summary>
        private void StartFanControlThread()
        {
            this._fanSpeedRange = InitFanSpeedRange();

            _fanSpeedExitEvent = new ManualResetEvent(false);

            _fanSpeedController = ThreadManager.Create("FanSpeedController", FanSpeedHandle, null);
        }
        #endregion

        /// <summary>
        /// Stops the lid listener, then sets the exit event and waits for the fan thread. The wait
        /// can last up to one polling interval plus a running tick.
        /// </summary>
        public void Terminate()
        {
            if (_lidStatusListener != null)
            {
                _lidStatusListener.StopService();
                _lidStatusListener = null;
            }

            if (_fanSpeedController != null)
            {
                _fanSpeedExitEvent.Set();
                ThreadManager.WaitFor(_fanSpeedController);
                _fanSpeedController = null;
            }
        }

        /// <summary>
        /// Re-checks capacity and charging before acting. With a wizard service, it shows a warning
        /// whose callback starts a delayed shutdown; without one, it shuts down at once.
        /// </summary>
        private void AutoShutDown()
        {
            if ((_portableBattery != null) && (_portableBattery.CapacityPercent <= _batteryLowLevel0) && !_portableBattery.IsBatteryCharging)
            {
                Logger.ForceWriteLine("Auto ShutDown by battery low ,CapacityPercent:{0}",
                    _portableBattery.CapacityPercent);

                string message = TranslateHelper.Translate("PowerLowAndShutdown");
                IWizardManager wizard = ServiceManager.Instance.GetService<IWizardManager>();
                if (wizard != null)
                {
                    //timeout成功则关机，用户点击“ok”则关机
                    wizard.Startup("Warning", message, WizardManagerHandleAutoShutDown, double.NaN);
                }
                else
                {
                    ShutdownApplication();
                }
            }
        }

        /// <summary>
        /// Schedules OnWizardManagerAutoShutDownTimeOut once, 5 seconds later, at Background
        /// dispatcher priority.
        /// </summary>
        private void WizardManagerHandleAutoShutDown()
        {
            DispatcherTimerHelper.StartNew(OnWizardManagerAutoShutDownTimeOut, TimeSpan.FromSeconds(5), DispatcherPriority.Background);
        }

        /// <summary>
        /// Closes the warning if the wizard service is still available, then shuts down either way.
        /// </summary>
        private void OnWizardManagerAutoShutDownTimeOut()
        {
            IWizardManager wizard = ServiceManager.Instance.GetService<IWizardManager>();

            if (wizard != null)
            {
                wizard.Close();
            }

            ShutdownApplication();
        }

        //改为调用windows的关机指令
        private void ShutdownApplication()
        {
            var hostManger = ServiceManager.Instance.GetService<IHostManager>();

            if (hostManger != null)
            {
                Application.Current.Shutdown();
                hostManger.RunScript("ShutDown.vbs", "");
            }
        }

        /// <summary>
        /// Null battery counts as not low. With the default Level1 of 10, a capacity of 10 is low
        /// and 11 is not.
        /// </summary>
        private bool CheckIsPowerLow()
        {
            if (_portableBattery == null)
            {
                return false;
            }
            ushort capacityPercent = _portableBattery.CapacityPercent;
            var isPowerLow = (capacityPercent <= _batteryLowLevel1);
            return isPowerLow;
        }

        #region LidMonitor

        /// <summary>
        /// Null when lid monitoring was skipped by PreventLidFlag, or after Terminate.
        /// </summary>
        private LidStatusListener _lidStatusListener = null;

        public bool IsLidClose
        {
            get { return _lidStatusListener  != null && _lidStatusListener.IsLidClose; }
        }

        public event EventHandler LidStateChanged;

        /// <summary>
        /// The handler is attached before StartService, so a notification that arrives during
        /// startup still reaches LidStateChanged.
        /// </summary>
        private void InitializeLid()
        {
            _lidStatusListener = new LidStatusListener();
            _lidStatusListener.LidStatusChangedEvent += OnLidStatusChanged;
            _lidStatusListener.StartService();
        }

        /// <summary>
        /// Re-raises the listener's change as LidStateChanged with this manager as sender.
        /// </summary>
        private void OnLidStatusChanged(object sender, EventArgs eventArgs)
        {
            Logger.ForceWriteLine("Lid status changed to: {0}", _lidStatusListener.IsLidClose ? "Close" : "Open");

            OnLidStateChanged();
        }

        private void OnLidStateChanged()
        {
            EventHandler handler = LidStateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hooks the main window's message loop and registers the window for the lid-switch power
        /// setting. WndProc decodes each notification into IsLidClose. The state starts as open
        /// (false) until the first notification arrives.
        /// </summary>
        private class LidStatusListener
        {
            public event EventHandler LidStatusChangedEvent;

            const int DeviceNotifyWindowHandle = 0;

            private readonly Window _owner;

            public bool IsLidClose
            {
                get { return _isLidClose; }
                // Raises LidStatusChangedEvent only when the value actually changes, so repeated
                // notifications with the same state are silent.
                internal set
                {
                    if (_isLidClose != value)
                    {
                        _isLidClose = value;
                        OnLidStatusChanged();
                    }
                }
            }

            /// <summary>
            /// Passed by ref to the registration call and compared against each incoming
            /// notification's PowerSetting.
            /// </summary>
            private Guid GUID_LIDSWITCH_STATE_CHANGE = new Guid(0xba3e0f4d, 0xb817, 0x4094, 0xa2, 0xd1, 0xd5, 0x63, 0x79, 0xe6, 0xa0, 0xf3);
            private bool _isLidClose = false;

            public LidStatusListener()
            {
                // Captured once, so the main window must already be assigned when PowerManagerImpl
                // is constructed.
                _owner = Application.Current.MainWindow;
            }

            public void StartService()
            {
                // The hook is added before registering, so the window procedure is in place to
                // receive the first notification.
                Logger.ForceWriteLine("[Lid] LidStatusListener.StartService");
                AddHook();
                RegisterForPowerNotifications();
            }

            public void StopService()
            {

                Logger.ForceWriteLine("[Lid] LidStatusListener.StopService");
                // A zero handle means registration never succeeded, so there is nothing to
                // unregister. The hook is removed either way.
                if (_powerSettingHandle != IntPtr.Zero)
                {
                    UnregisterPowerSettingNotification(_powerSettingHandle);
                    _powerSettingHandle = IntPtr.Zero;
                }
                RemoveHook();
            }

            /// <summary>
            /// A flags value of 0 matches DeviceNotifyWindowHandle, telling Windows the recipient
            /// is a window handle.
            /// </summary>
            [DllImport("User32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            static extern IntPtr RegisterPowerSettingNotification(IntPtr hRecipient, ref Guid powerSettingGuid,
                Int32 flags);

            [DllImport("User32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            static extern bool UnregisterPowerSettingNotification(IntPtr handle);

            private void RegisterForPowerNotifications()
            {
                Logger.WriteLineVerbose("[Lid] RegisterForPowerNotifications");
                // WindowInteropHelper returns a zero handle while the window has no native handle
                // yet. Registration then fails and _powerSettingHandle stays zero.
                var windowHandle = new WindowInteropHelper(_owner).Handle;
                _powerSettingHandle = RegisterPowerSettingNotification(windowHandle, ref GUID_LIDSWITCH_STATE_CHANGE, 0);
            }

            private void AddHook()
            {
                // Without an HwndSource, for example before the window is shown, no hook is added
                // and notifications are never seen.
                var source = PresentationSource.FromVisual(_owner) as HwndSource;
                if (source != null)
                {
                    Logger.WriteLineVerbose("[Lid] AddHook");
                    source.AddHook(WndProc);
                }
            }

            private void RemoveHook()
            {
                var source = PresentationSource.FromVisual(_owner) as HwndSource;
                if (source != null)
                {
                    Logger.WriteLineVerbose("[Lid] RemoveHook");
                    source.RemoveHook(WndProc);
                }
            }

            const int WM_POWERBROADCAST = 0x0218;
            const int PBT_POWERSETTINGCHANGE = 0x8013;

            /// <summary>
            /// Sequential layout with Pack = 1 matches the native header read from lParam. Data
            /// takes the first four bytes of the payload.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            struct POWERBROADCAST_SETTING
            {
                public Guid PowerSetting;
                public uint DataLength;
                public int Data;
            }

            private IntPtr _powerSettingHandle;

            /// <summary>
            /// Reacts only to PBT_POWERSETTINGCHANGE carrying the lid GUID: 0 means closed and 1
            /// means open. Other data values are logged and ignored but still marked handled. Every
            /// other message passes through untouched, and the return value is always zero.
            /// </summary>
            private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                switch (msg)
                {
                    case WM_POWERBROADCAST:
                        if ((int) wParam == PBT_POWERSETTINGCHANGE)
                        {
                            try
                            {
                                var ps = (POWERBROADCAST_SETTING) Marshal.PtrToStructure(lParam,
                                    typeof (POWERBROADCAST_SETTING));
                                Logger.WriteLineVerbose("[Lid] msg:{0} ps.PowerSetting: {1}", msg, ps.PowerSetting);
                                if (ps.PowerSetting == GUID_LIDSWITCH_STATE_CHANGE)
                                {
                                    Logger.WriteLineInfo("[Lid] LIDSWITCH_STATE_CHANGE, data:{0}", ps.Data);

                                    if (ps.Data == 0 || ps.Data == 1)
                                    {
                                        Logger.ForceWriteLine("[Lid] current status: {0}, next status: {1}",
                                            this._isLidClose ? "Closed" : "Opened", ps.Data == 0 ? "Closed" : "Opened");
                                        // Setting the property raises LidStatusChangedEvent, which
                                        // OnLidStatusChanged in the outer class forwards as
                                        // LidStateChanged, all on the window's thread.
                                        IsLidClose = (ps.Data == 0);
                                    }

                                    handled = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError("[Lid] exception: {0} stacktrac: {1}", ex.Message, ex.StackTrace);
                            }
                        }
                        break;
                    default:
                        break;
                }

                return IntPtr.Zero;
            }

            private void OnLidStatusChanged()
            {
                EventHandler handler = LidStatusChangedEvent;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }


        #endregion
    }

    /// <summary>
    /// Constants and P/Invoke entry points for the board library. Return values are compared
    /// against the status constants, and non-success codes are logged in hexadecimal.
    /// </summary>
    class SUSI_EC_BOARD
    {
        public const UInt32 EAPI_ID_BOARD_BIOS_REVISION_STR = 4;
        public const UInt32 EAPI_ID_BOARD_BOOT_COUNTER_VAL = 1;
        public const UInt32 EAPI_ID_BOARD_DRIVER_VERSION_VAL = 65536;
        public const UInt32 EAPI_ID_BOARD_FIRMWARE_VERSION_VAL = 65538;
        public const UInt32 EAPI_ID_BOARD_HW_REVISION_STR = 5;
        public const UInt32 EAPI_ID_BOARD_LIB_VERSION_VAL = 65537;
        public const UInt32 EAPI_ID_BOARD_MANUFACTURER_STR = 0;
        public const UInt32 EAPI_ID_BOARD_NAME_STR = 1;
        public const UInt32 EAPI_ID_BOARD_PLATFORM_REV_VAL = 4;
        public const UInt32 EAPI_ID_BOARD_PLATFORM_TYPE_STR = 6;
        public const UInt32 EAPI_ID_BOARD_PNPID_VAL = 3;
        public const UInt32 EAPI_ID_BOARD_REVISION_STR = 2;
        public const UInt32 EAPI_ID_BOARD_RUNNING_TIME_METER_VAL = 2;
        public const UInt32 EAPI_ID_BOARD_SERIAL_STR = 3;
        public const UInt32 EAPI_ID_GET_EAPI_SPEC_VERSION = 0;
        public const UInt32 EAPI_ID_HWMON_CHIPSET_TEMP = 131073;
        public const UInt32 EAPI_ID_HWMON_CHIPSET_TEMP1 = 131089;
        public const UInt32 EAPI_ID_HWMON_CHIPSET_TEMP2 = 131105;
        public const UInt32 EAPI_ID_HWMON_CHIPSET_TEMP3 = 131121;
        public const UInt32 EAPI_ID_HWMON_CPU_TEMP = 131072;
        public const UInt32 EAPI_ID_HWMON_CPU_TEMP1 = 131088;
        public const UInt32 EAPI_ID_HWMON_CPU_TEMP2 = 131104;
        public const UInt32 EAPI_ID_HWMON_CPU_TEMP3 = 131120;
        public const UInt32 EAPI_ID_HWMON_CURRENT = 143360;
        public const UInt32 EAPI_ID_HWMON_FAN_CPU = 139264;
        public const UInt32 EAPI_ID_HWMON_FAN_SYSTEM = 139265;
        public const UInt32 EAPI_ID_HWMON_FAN_THIRD = 139266;
        public const UInt32 EAPI_ID_HWMON_GAP_FAN = 1;
        public const UInt32 EAPI_ID_HWMON_GAP_TEMP = 1;
        public const UInt32 EAPI_ID_HWMON_OTHER_GAP = 1;
        public const UInt32 EAPI_ID_HWMON_SYSTEM_TEMP = 131074;
        public const UInt32 EAPI_ID_HWMON_SYSTEM_TEMP1 = 131090;
        public const UInt32 EAPI_ID_HWMON_SYSTEM_TEMP2 = 131106;
        public const UInt32 EAPI_ID_HWMON_SYSTEM_TEMP3 = 131122;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_12V = 135196;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_2V5 = 135176;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_33VS5 = 135212;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_3V3 = 135180;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_5V = 135188;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_5VSB = 135192;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_BAT = 135208;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_DC = 135200;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_DCSTBY = 135204;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_GAP = 4;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_VBAT = 135184;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_VCORE = 135172;
        public const UInt32 EAPI_ID_HWMON_VOLTAGE_VCOREB = 135216;
        public const UInt32 EAPI_STATUS_ALLOC_ERROR = 4294967293;
        public const UInt32 EAPI_STATUS_BUSY_COLLISION = 4294966269;
        public const UInt32 EAPI_STATUS_DRIVER_TIMEOUT = 4294967292;
        /// <summary>
        /// The GPIO bank and bit mask that CheckAcLinePlugIn reads to test the AC line.
        /// </summary>
        public const UInt32 EAPI_ID_GPIO_BANK00 = 65536;
        public const UInt32 EAPI_BITMASK_ACON = 128;
        public const UInt32 EAPI_STATUS_ERROR = 4294963455;
        public const UInt32 EAPI_STATUS_HW_TIMEOUT = 4294963710;
        public const UInt32 EAPI_STATUS_INITIAL_COM_ERROR = 2147483648;
        public const UInt32 EAPI_STATUS_INITIALIZED = 4294967294;
        public const UInt32 EAPI_STATUS_INVALID_BITMASK = 4294967035;
        public const UInt32 EAPI_STATUS_INVALID_BLOCK_ALIGNMENT = 4294967038;
        public const UInt32 EAPI_STATUS_INVALID_BLOCK_LENGTH = 4294967037;
        public const UInt32 EAPI_STATUS_INVALID_DIRECTION = 4294967036;
        public const UInt32 EAPI_STATUS_INVALID_PARAMETER = 4294967039;
        public const UInt32 EAPI_STATUS_IWBEM_LOCATOR_CONNECT_SERVER_TO_WMI_ERROR = 2147483651;
        public const UInt32 EAPI_STATUS_MORE_DATA = 4294965759;
        public const UInt32 EAPI_STATUS_NOT_FOUND = 4294966271;
        public const UInt32 EAPI_STATUS_NOT_INITIALIZED = 4294967295;
        public const UInt32 EAPI_STATUS_OBTAIN_INITIAL_LOCATOR_TO_WMI_ERROR = 2147483650;
        public const UInt32 EAPI_STATUS_READ_ERROR = 4294966015;
        public const UInt32 EAPI_STATUS_RUNNING = 4294967034;
        public const UInt32 EAPI_STATUS_SET_GENERAL_SECURITY_LEVEL_ERROR = 2147483649;
        public const UInt32 EAPI_STATUS_SET_SECURITY_LEVEL_ON_THE_PROXY_ERROR = 2147483652;
        /// <summary>
        /// Every battery read and the GPIO read compare their status against this zero value.
        /// </summary>
        public const UInt32 EAPI_STATUS_SUCCESS = 0;
        public const UInt32 EAPI_STATUS_SW_TIMEOUT = 4294963711;
        public const UInt32 EAPI_STATUS_TIMEOUT = 4294966270;
        public const UInt32 EAPI_STATUS_UNSUPPORTED = 4294966527;
        public const UInt32 EAPI_STATUS_WRITE_ERROR = 4294966014;

        /// <summary>
        /// Resolved by file name at the first call, so a missing or failed library surfaces as an
        /// exception from that call.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public static extern UInt32 EApiLibInitialize();

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 EApiLibUnInitialize();

        [DllImport("EAPI_1.dll")]
        public static extern UInt32 EApiBoardGetValue(UInt32 Id, ref UInt32 pValue);

        /// <summary>
        /// Takes raw pointers, so callers must run in an unsafe context.
        /// </summary>
        [DllImport("EAPI_1.dll")]
        public unsafe static extern UInt32 EApiBoardGetStringA(UInt32 Id, byte* pBuffer, UInt32* pBufLen);
    }
}
