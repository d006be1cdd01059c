namespace Alsaren.Modules.StatusInfoModule.View.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.Interfaces;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Models.Base;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Modules.ArchiveModule;
    using Alsaren.Modules.ClipboardModule;
    using Alsaren.Modules.ClipboardModule.CustomEventArgs;
    using Alsaren.Modules.ExamInfoModule;
#if MEASURE_INPUT_DECLARED // Alsaren.Modules.MeasureModule.Input is declared nowhere, and nothing here uses it
    using Alsaren.Modules.MeasureModule.Input;
#endif
    using Alsaren.Modules.StatusInfoModule.View.ViewModels.Upload;
    using Alsaren.Presentation.ViewModels.StatusInfoModule;
    using Alsaren.Services.StorageVolumeService;
    using Alsaren.Services.StorageVolumeService.CustomEventArgs;
    using Enums = Alsaren.Services.StorageVolumeService.Enums;
    using Alsaren.Services.SystemServices;

    public class StatusbarViewModel : StatusbarVmBase
    {
        #region WarnImgId
        private enum WarningMsgId
        {
            None = 0,

            Error_HwTimeout = 0x0A,

            Error_AcqCalc = 0x0B,

            Error_FirstImageTimeout = 0x0C,

            Error_InvalidPowerVersion = 1000,
        }
        #endregion

        #region fields

        readonly IPowerManager _powerManager;
        private bool _powerAlarm;
        private bool _isAcLinePlugIn;
        private string _powerStatus ;
        private readonly StringBuilder _batteryDescription = new StringBuilder();
        private bool _showBatteryIcon ;
        private bool _batteryIsCharging ;
        private ushort _batteryCapacityPercent;
        protected string _currentDate;
        private bool _isDiskConnected ;
        private bool _isServerConnected ;
        private bool _isNetworkConnected ;
        private bool _isUsbConnected ;
        private string _modeName;
        private readonly DispatcherTimer _healthyTimer;

        private bool _isUsbBusy ;
        private int _usbQueue ;

        private bool _isServerBusy ;
        private int _serverQueue ;

        private bool _hasBluetoothDongle;
        private bool _isNeedRestartByBluetooth;
        private string _bluetoothToolTip;
        private string _waringMessage;
        private readonly NotificationList<WarningMsgId> _warningMsgIds;
        private readonly Dictionary<WarningMsgId, string> _msgIdToString;

        private int _batteryLevel2 = 20;
        #endregion

        #region properties
        #region BatteryStatus


        public bool ShowBatteryIcon
        {
            get { return _showBatteryIcon; }
            private set
            {
                if (_showBatteryIcon == value)
                    return;
                
                _showBatteryIcon = value;
                if (!_showBatteryIcon)
                {
                    BatteryIsCharging = false;
                    PowerAlarm = false;                    
                }

                RaisePropertyChanged("ShowBatteryIcon");
            }
        }

        public string PowerStatus
        {
            get { return _powerStatus; }
            private set
            {
                // Null or empty text is ignored, so the last battery description stays visible
                // instead of being blanked.
                if (string.IsNullOrEmpty(value))
                    return;

                if (!string.Equals(_powerStatus,value))
                {
                    _powerStatus = value;
                    RaisePropertyChanged("PowerStatus");
                }
            }
        }

        public bool PowerAlarm
        {
            get { return _powerAlarm; }
            private set
            {
                if (_powerAlarm == value)
                    return;

                _powerAlarm = value;
                RaisePropertyChanged("PowerAlarm");
            }
        }

        public bool IsAcLinePlugIn
        {
            get { return _isAcLinePlugIn; }
            private set
            {
                if (_isAcLinePlugIn == value)
                    return;

                _isAcLinePlugIn = value;
                RaisePropertyChanged("IsAcLinePlugIn");
            }
        }

        public bool BatteryIsCharging
        {
            get { return _batteryIsCharging; }
            private set
            {
                if (_batteryIsCharging == value)
                    return;

                _batteryIsCharging = value;
                RaisePropertyChanged("BatteryIsCharging");
            }
        }

        public ushort BatteryCapacityPercent
        {
            get { return _batteryCapacityPercent; }
            set
            {
                if (_batteryCapacityPercent == value)
                    return;

                _batteryCapacityPercent = value;
                RaisePropertyChanged("BatteryCapacityPercent");

                var statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                // The low-battery hint is shown only when nothing else occupies the status text,
                // so it never overwrites another message. It compares against _batteryLevel2 (20
                // unless configured), so at 20% or below while discharging, with no other text
                // showing, the hint appears.
                if (value <= _batteryLevel2 && !BatteryIsCharging && statusInfoDisplay != null &&
                    string.IsNullOrEmpty(statusInfoDisplay.StatusText))
                {
                    statusInfoDisplay.StatusText = TranslateHelper.Translate("PowerLowAndNeedCharge");
                }
            }
        }

        private void OnBatteryDataUpdated(object sender, EventArgs args)
        {
            var batteryInfo = _powerManager.BatteryInfo;
            // A null BatteryInfo hides the icon, and the ShowBatteryIcon setter then also clears
            // charging and alarm; the remaining fields keep their last values.
            ShowBatteryIcon = batteryInfo != null;
            if (ShowBatteryIcon)
            {
                // The builder is a reused field, so it must be cleared before each update or the
                // text would accumulate.
                _batteryDescription.Clear();
                _batteryDescription.AppendFormat(TranslateHelper.Translate("PowerBatteryLifePercent"), batteryInfo.CapacityPercent);
                // Remaining minutes are appended only while discharging and at 300 minutes or
                // less, so a long estimate, say 420 minutes, shows the percentage alone.
                if (!batteryInfo.IsBatteryCharging && batteryInfo.RemainingMinutes <= 300)
                {
                    _batteryDescription.Append("\r\n");
                    _batteryDescription.AppendFormat(TranslateHelper.Translate("PowerBatteryRemainingMinutes"), batteryInfo.RemainingMinutes);
                }

                PowerStatus = _batteryDescription.ToString();
                BatteryIsCharging = batteryInfo.IsBatteryCharging;
                // BatteryIsCharging is set before BatteryCapacityPercent, because the capacity
                // setter reads it to decide on the low-battery hint; reversing the order would use
                // the previous charging state.
                BatteryCapacityPercent = batteryInfo.CapacityPercent;
                PowerAlarm = _powerManager.IsCapacityLow;
                IsAcLinePlugIn = _powerManager.IsAcLinePlugIn;
            }
            else
            {
                Logger.WriteLineVerbose("Battery is plugged out.");
            }
        }
        #endregion
        #region exportstatus

        public PatientExportStatusViewModel ExportStatus { get; private set; }

        #region AsyncReplayStatus
        public AsyncStorageStatusVm AsyncStorageVm { get; private set; }
        #endregion
        #endregion

        public override string CurrentDate
        {
            get
            {
                // While a replay visual with a file is active, the clip's time stamp replaces the
                // clock.
                if (IsCilpImagePlaying)
                {
                    return ClipImageDate;
                }
                return _currentDate;
            }
        }

        protected virtual bool IsCilpImagePlaying
        {
            get
            {
                // This assumes the probe manager and its ScanImage are present; a missing service
                // throws here on every date read.
                var visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual as IReplayVisual;
                return visual != null && !string.IsNullOrEmpty(visual.ImageFilePath);
            }
        }

        #region remote service

        public bool IsNeedRestartByBluetooth
        {
            get { return _isNeedRestartByBluetooth; }
             set
            {
                if (_isNeedRestartByBluetooth == value)
                    return;

                _isNeedRestartByBluetooth = value;
                RaisePropertyChanged(() => IsNeedRestartByBluetooth);
            }
        }

        public bool HasBluetoothDongle
        {
            get { return _hasBluetoothDongle; }
            set
            {
                if (_hasBluetoothDongle == value)
                    return;

                _hasBluetoothDongle = value;
                RaisePropertyChanged(() => HasBluetoothDongle);
            }
        }

        #endregion

        #region detection
        #region disk
        public bool IsDiskConnected
        {
            get { return _isDiskConnected; }
            set
            {
                if (_isDiskConnected == value)
                    return;

                _isDiskConnected = value;
                RaisePropertyChanged(() => IsDiskConnected);
            }
        }
        #endregion

        #region server
        public bool IsServerConnected
        {
            get { return _isServerConnected; }
            set
            {
                if (_isServerConnected == value)
                    return;

                _isServerConnected = value;
                RaisePropertyChanged(() => IsServerConnected);
            }
        }
        #endregion

        #region usb
        public bool IsUsbConnected
        {
            get { return _isUsbConnected; }
            set
            {
                if (_isUsbConnected == value)
                    return;

                _isUsbConnected = value;
                RaisePropertyChanged(() => IsUsbConnected);
            }
        }

        #region queue

        public bool IsUsbBusy
        {
            get { return _isUsbBusy; }
            set
            {
                if (_isUsbBusy == value)
                    return;

                _isUsbBusy = value;
                RaisePropertyChanged(() => IsUsbBusy);
            }
        }

        public string BluetoothToolTip
        {
            get { return _bluetoothToolTip; }
            set
            {
                // The tooltip comparison ignores case, so a change in letter case alone does not
                // update it.
                if (!string.Equals(_bluetoothToolTip, value, StringComparison.InvariantCultureIgnoreCase))
                {
                    _bluetoothToolTip = value;
                    RaisePropertyChanged(() => BluetoothToolTip);
                }
            }
        }
        #endregion
        #endregion

        #region wlan
        public bool IsNetworkConnected
        {
            get { return _isNetworkConnected; }
            set
            {
                if (_isNetworkConnected == value)
                    return;

                _isNetworkConnected = value;
                RaisePropertyChanged(() => IsNetworkConnected);
            }
        }

        #region server
        public int UsbQueue
        {
            get { return _usbQueue; }
            set
            {
                if (_usbQueue == value)
                    return;

                _usbQueue = value;
                RaisePropertyChanged(() => UsbQueue);
            }

        }

        public bool IsServerBusy
        {
            get { return _isServerBusy; }
            set
            {
                if (_isServerBusy == value)
                    return;

                _isServerBusy = value;
                RaisePropertyChanged(() => IsServerBusy);
            }
        }

        public int ServerQueue
        {
            get { return _serverQueue; }
            set
            {
                if (_serverQueue == value)
                    return;

                _serverQueue = value;
                RaisePropertyChanged(() => ServerQueue);
            }

        }
        #endregion
        #endregion
        #endregion


        #region mode

        public string ModeName
        {
            get { return _modeName; }
            set
            {
                if (_modeName != value)
                {
                    _modeName = value;
                    RaisePropertyChanged(() => ModeName);
                }
            }
        }

       

        #endregion
        #region upload
        public UploadStatusViewModel UploadStatus { get; private set; }
        #endregion

        #region Printjob

        public Alsaren.Modules.StatusInfoModule.View.ViewModels.Print.PrintjobStatusViewModel PrintjobStatus { get; private set; }
        public Alsaren.Presentation.ViewModels.StatusInfoModule.Print.PrintJobErrorStatusViewModel PrintJobErrorStatus { get; private set; }
        #endregion


        public string WaringMessage
        {
            get { return _waringMessage; }
            private set
            {
                if (!string.Equals(_waringMessage, value))
                {
                    _waringMessage = value;
                    if (!string.IsNullOrEmpty(_waringMessage))
                    {
                        // Non-empty warnings are force-logged so hardware faults are recorded
                        // whatever the log level is.
                        Logger.ForceWriteLine("StatusBar WarningMessage:{0}", _waringMessage);
                    }
                    RaisePropertyChanged(() => WaringMessage);
                }
            }
        }


        #endregion 

        #region Constructors
        private readonly DispatcherTimer _showTimer = new DispatcherTimer();
        private int _today = 1;

        private Color _healthyAlarm = Colors.Transparent;
        private string _healthyStatus = null;

        public StatusbarViewModel(ILayoutSchema schema, IAsyncReplayController controller)
            : base(schema)
        {
            UploadStatus = new UploadStatusViewModel();
            PrintjobStatus = new Alsaren.Modules.StatusInfoModule.View.ViewModels.Print.PrintjobStatusViewModel();
            PrintJobErrorStatus = new Alsaren.Presentation.ViewModels.StatusInfoModule.Print.PrintJobErrorStatusViewModel();
            _msgIdToString = new Dictionary<WarningMsgId, string>()
            {
                { WarningMsgId.Error_HwTimeout, TranslateHelper.Translate("HardWareError") },
                { WarningMsgId.Error_FirstImageTimeout, TranslateHelper.Translate("FirstImageTimeout") },
                { WarningMsgId.Error_InvalidPowerVersion, TranslateHelper.Translate("InvalidPowerVersion") },
            };

            // The list calls OnWarningMsgIdsCollectionChanged on every add, which keeps
            // WaringMessage in step with _warningMsgIds.
            _warningMsgIds = new NotificationList<WarningMsgId>(OnWarningMsgIdsCollectionChanged, 4);

            _showTimer.Interval = TimeSpan.FromSeconds(1);
            _showTimer.Tick += OnShowTimerOnTick;

            // This is called once before subscribing, so ModeName reflects the current parameter
            // value from the start.
            OnPresetModeValueChanged(null,null);
            var manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var param = manager.Parameters.TryGetItem("ParamsPresetMode") as Alsaren.Models.Base.Parameters.BoolParameter;
            if (param != null)
                param.ValueChanged += OnPresetModeValueChanged;

            #region begin timing
            _showTimer.Start();
            #endregion

            var clipBoardService = ServiceManager.Instance.GetService<IClipboardService>();
            clipBoardService.ClipImageDisplayed += OnClipImageDisplayed;
            clipBoardService.ImagesInUsbQueueChanged += OnImagesInUsbQueueChanged;
            clipBoardService.ImagesInServerQueueChanged += OnImagesInServerQueueChanged;

            if (controller != null)
            {
                AsyncStorageVm = new AsyncStorageStatusVm(controller, clipBoardService);
            }

            #region Detection
            BluetoothDongleChecker.Instance.BluetoothDongleStatusChanged += InstanceOnBluetoothDongleStatusChanged;
            // Called once directly so the Bluetooth state is correct before the first change
            // event.
            InstanceOnBluetoothDongleStatusChanged(null, null);

            var diskManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // Both volume types are evaluated up front, because the event only reports later
            // changes.
            OnStorageVolumeManagerVolumeStateChanged(diskManager, new StorageVolumeEventArgs(Enums.StorageVolumeType.USB));
            OnStorageVolumeManagerVolumeStateChanged(diskManager, new StorageVolumeEventArgs(Enums.StorageVolumeType.Network));
            diskManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            IsNetworkConnected = NetworkInterface.GetIsNetworkAvailable();

            #region healthy
            var licenseManager = ServiceManager.Instance.GetService<ILicenseManager>();
            // The health timer runs only in demo mode or when no dongle id is set; otherwise
            // HealthyAlarm stays transparent and HealthyStatus null.
            if (licenseManager!=null && (licenseManager.DemoMode || string.IsNullOrEmpty(licenseManager.DongleId)))
            {
                // The interval comes from resources, in seconds, with a default of 3.
                var s = ResourceManager.GetValue<int>("SystemHealthy", "CheckIntervalAsSeconds", 3);
                _healthyTimer = new DispatcherTimer();
                _healthyTimer.Interval = TimeSpan.FromSeconds(s);
                _healthyTimer.Tick += OnHealthyCheck;
                _healthyTimer.Start();
            }     
            
            #endregion

            #region Battery
            _powerManager = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IPowerManager>();
            if (_powerManager != null)
            {
                _powerManager.BatteryDataUpdated += OnBatteryDataUpdated;
                // The threshold is read only when a power manager exists; otherwise the field
                // initialiser value of 20 stays.
                _batteryLevel2 = ResourceManager.GetValue("PowerManager", "BatteryLowLevel2", 20);
            }
            #endregion
            #region HardwareErro
            var probeManager = ServiceManager.Instance.GetService<Alsaren.Models.Base.IProbeManager>();
            if (probeManager != null && probeManager.ScannController != null)
            {
              (probeManager.ScannController).HardwareError += OnHardwareError;  
            }

            var hostManager = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
            if (hostManager != null && !hostManager.IsValidPowerVersion)
            {
                // The power version is checked once at construction; this warning is never removed
                // while the view model lives.
                _warningMsgIds.Add(WarningMsgId.Error_InvalidPowerVersion);
            }
            #endregion
            #endregion


            var exportQueue =
                ServiceManager.Instance.GetService<IArchiveService>().AsyncUsbExportQueue;
            ExportStatus = new PatientExportStatusViewModel(exportQueue);

            var exam = ServiceManager.Instance.GetService<IRunningExam>();
            exam.CurrentPatientChanged += this.OnRunningExamCurrentPatientChanged;
            exam.CurrentExamChanged += this.OnRunningExamCurrentExamChanged;
        }

        void OnRunningExamCurrentExamChanged(object sender, EventArgs e)
        {
            var runningExam = (IRunningExam)sender;
            this.CurrentExam = runningExam.CurrentExam;
        }

        void OnRunningExamCurrentPatientChanged(object sender, EventArgs e)
        {
            var runningExam = (IRunningExam)sender;
            this.CurrentPatient = runningExam.CurrentPatient;
        }

        private void InstanceOnBluetoothDongleStatusChanged(object sender, EventArgs eventArgs)
        {
            if (BluetoothDongleChecker.Instance.NeedRestartForDongleWorks)
            {
                IsNeedRestartByBluetooth = true;
                HasBluetoothDongle = true;
                BluetoothToolTip = TranslateHelper.Translate("RestartForBluetooth");
            }
            else if (BluetoothDongleChecker.Instance.DongleChecked)
            {
                IsNeedRestartByBluetooth = false;
                HasBluetoothDongle = true;
                BluetoothToolTip = null;
            }
            else
            {
                // With no dongle the restart flag is still true; the view is expected to combine
                // it with HasBluetoothDongle.
                IsNeedRestartByBluetooth = true;
                HasBluetoothDongle = false;
                BluetoothToolTip =null;
            }
        }

        private void OnHardwareError(object sender, Alsaren.Models.Base.DataAcq.AcqErrorHandlerEventArgs e)
        {
            if (e != null)
            {
                try
                {
                    // The cast from the error id never throws for an integer id, so values with no
                    // enum member are added too; OnWarningMsgIdsCollectionChanged skips any id
                    // that has no text in _msgIdToString.
                    WarningMsgId id = (WarningMsgId)e.ErrorMsgId;
                    // Each id is kept once, so a repeated hardware error does not rebuild the
                    // warning text.
                    if (!_warningMsgIds.Contains(id))
                    {
                        _warningMsgIds.Add(id);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed parse  HwErrorMsgId:{0}.ex:{1}", e.ErrorMsgId,ex);
                }
            }
        }

        private void OnWarningMsgIdsCollectionChanged(object sender, CollectionChangedArgs<WarningMsgId> e)
        {
            // The message is rebuilt from the whole list on every change, so removing an id also
            // removes its line. Error_AcqCalc has no text in the map and never shows, even while
            // it is in the list.
            StringBuilder sBuilder = new StringBuilder();
            foreach (var id in _warningMsgIds)
            {
                string val;
                if (_msgIdToString.TryGetValue(id, out val))
                {
                    sBuilder.AppendFormat("{0}\t{1}",Environment.NewLine,val);
                }
            }

            // With no mapped ids the warning becomes an empty string rather than null, which still
            // raises a change and clears the view, and it is not logged.
            if (sBuilder.Length > 0)
            {
                WaringMessage = string.Format(TranslateHelper.Translate("ErrorDetected"), sBuilder);
            }
            else
            {
                WaringMessage = string.Empty;
            }
        }
        #region Healthy
        void OnHealthyCheck(object sender, EventArgs e)
        {
            var diagnosticService = ServiceManager.Instance.GetService<IDiagnosticService>();
            if (diagnosticService != null)
            {
                // Pump is called before the Cpu, Memory and AlarmInfo values are read on each
                // tick.
                diagnosticService.Pump();
                // The more severe of CPU and memory status wins; this relies on the enum order of
                // DiagnosticStatus, where a greater value means more severe.
                var alarm = diagnosticService.Cpu;
                if (alarm < diagnosticService.Memory)
                {
                    alarm = diagnosticService.Memory;
                }
                HealthyAlarm = this.ToColor(alarm);
                HealthyStatus = diagnosticService.AlarmInfo;
            }
        }

        Color ToColor(DiagnosticStatus alarm)
        {
            switch (alarm)
            {
                case DiagnosticStatus.Alarm:
                    return Colors.Orange;
                case DiagnosticStatus.Info:
                    return Colors.Yellow;
                default:
                    return Colors.Transparent;
            }
        }

        public string HealthyStatus
        {
            get { return this._healthyStatus; }
            private set
            {
                // Like PowerStatus, an empty alarm text leaves the previous status in place, so
                // the text can stay after the colour returns to transparent.
                if (string.IsNullOrEmpty(value))
                    return;

                if (!string.Equals(this._healthyStatus, value))
                {
                    this._healthyStatus = value;
                    this.RaisePropertyChanged("HealthyStatus");
                }
            }
        }

        public Color HealthyAlarm
        {
            get { return _healthyAlarm; }
           private set
            {
                if (_healthyAlarm != value)
                {
                    _healthyAlarm = value;
                    RaisePropertyChanged("HealthyAlarm");
                }
            }
        }

        #endregion

        private void OnShowTimerOnTick(object sender, EventArgs e)
        {
            // The clock text is built from UTC time, while the day check below uses local time;
            // ToDisplayDate receives UTC here and a clip time stamp in OnClipImageDisplayed, so
            // both paths share the same formatting.
            _currentDate = ToDisplayDate(DateTime.UtcNow);
            UpdateDisplay();

            // _today starts at 1, so the first tick on any day other than the 1st publishes the
            // day to the application resources; on the 1st nothing is written until the date
            // changes.
            if (_today != DateTime.Today.Day)
            {
                _today = DateTime.Today.Day;
                // The day of the month is stored as a string resource under "CurrentDate", so
                // anything bound to that resource is refreshed at most once a day, not once a
                // second.
                Application.Current.Resources["CurrentDate"] = _today.ToString();
            }
        }

        /// <summary>
        /// The protected constructor only calls the base constructor with a null schema: no timers,
        /// subscriptions or child view models are created, and CurrentDate stays null until set.
        /// </summary>
        protected StatusbarViewModel() : base(null)
        {
        }
        #endregion



        #region  Upload





        private void OnImagesInServerQueueChanged(object sender, EventArgs e)
        {
            var clipBoardService = sender as IClipboardService;
            if (clipBoardService != null)
            { 
                // Busy and count are both derived from the same queue, so a count of zero always
                // means not busy.
                IsServerBusy = clipBoardService.ImagesInServerQueue.Count > 0;
                ServerQueue = clipBoardService.ImagesInServerQueue.Count;

            }
        }

        private void OnImagesInUsbQueueChanged(object sender, EventArgs e)
        {
            var clipBoardService = sender as IClipboardService;
            if (clipBoardService != null)
            {
                IsUsbBusy = clipBoardService.ImagesInUsbQueue.Count > 0;
                UsbQueue = clipBoardService.ImagesInUsbQueue.Count;

            }
        }

        #region disk detect
        #region


        private void OnClipImageDisplayed(object sender, ClipImageDisplayedEventArgs e)
        {
            if (e.ClipImage != null)
            {
                ClipImageDate = ToDisplayDate(e.ClipImage.TimeStamp);
                UpdateDisplay();
            }
        }

        private void OnNetworkAvailabilityChanged(object sender, EventArgs e)
        {
            IsNetworkConnected = NetworkInterface.GetIsNetworkAvailable();
            // Going offline writes over any current status text, unlike the low-battery hint,
            // which only fills an empty one.
            if (!IsNetworkConnected)
            {
                var statusInfoDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                statusInfoDisplay.StatusText = TranslateHelper.Translate("NetworkIsNotAvailable");
            }

            // Server state depends on the network, so it is re-evaluated whenever availability
            // changes.
            IsServerConnected = IsServerReady();
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
        {
            if (e.StorageVolumeType == Enums.StorageVolumeType.USB)
            {
                var diskManager = ServiceManager.Instance.GetService<IDeviceManager>();
                var count = diskManager.RetrieveStorageVolumes(Enums.StorageVolumeType.USB).Count;
                IsUsbConnected = count > 0;
            }

            if (e.StorageVolumeType == Enums.StorageVolumeType.Network)
            {
                IsServerConnected = IsServerReady();
            }
        }
        #endregion

        #endregion

        #endregion



        #region Event hander
        private void OnPresetModeValueChanged(object sender, EventArgs eventArgs)
        {
            var manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var param = manager.Parameters.TryGetItem("ParamsPresetMode") as Alsaren.Models.Base.Parameters.BoolParameter;
            if (param != null)
                ModeName = param.Value ? "ParamsPreset Mode" : string.Empty;
        }
        #endregion
        bool IsServerReady()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            var devManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // The server counts as ready only when the network is up and a server path is
            // configured; the path is not contacted.
            return !string.IsNullOrEmpty(devManager.ServerPath);
        }
    }
}
