/*
 * Drives the RF data panel: it lists the folders found by an RfDataCollecter under a configured
 * root path, newest first, and tracks their total size and the free space on the root's drive. It
 * gates the collection, export, delete and selection commands on that state. A change to the
 * collector's folders schedules a rebuild of the row list through a delay action, and each rebuild
 * rewires the rows' Selected notifications that refresh the selection commands. Panel visibility
 * follows a system setting and the live image's active state, while the freeze state and free
 * space gate Start. USB volume changes are listened to only while the mode is active.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Devices;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Services.SystemServices;
using System.Collections.Generic;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Infrastructure.FileFolder;


namespace Alsaren.Modules.RFExport.ViewModels
{
    public class RfExportViewModel : ModeViewModelBase
    {
        /// <summary>
        /// Created once in the constructor over RfDataRootPath; its Folders collection is the
        /// source of every row, and its EnableRfCollect flag, frame count and prefix are set by the
        /// Enable and Start commands.
        /// </summary>
        private readonly RfDataCollecter _rfDataCollector;
        /// <summary>
        /// Frame count choices offered to the user, filled once from the meta values of the
        /// RFMaxFrameNumbers parameter.
        /// </summary>
        private readonly CustomObservableCollection<int> _allowMaxFrameNumbers;
        /// <summary>
        /// Runs UpdateRfDataItems through the delay action instead of inside the collection change
        /// handler itself.
        /// </summary>
        private readonly DelayAction _delayUpdateDataItemsAction;
        public const string Title = "RF Data";

        /// <summary>
        /// Read once from resources in the constructor; both the collector and the free space
        /// lookup use it.
        /// </summary>
        public string RfDataRootPath;
        private long _availableFreeSpace;
        private long _rfDataSize;
        private int _allowMaxFrameNumber;

        /// <summary>
        /// Multiplies the configured threshold, so the default threshold of 100 requires more than
        /// 100 × 1,024,000,000 = 102,400,000,000 bytes free.
        /// </summary>
        private const double BytesPerGB = 1024*1000*1000;
        /// <summary>
        /// Taken from the DiskFreeSpaceThreshold resource, default 100, and compared against
        /// AvailableFreeSpace by the Enable and Start checks.
        /// </summary>
        private float _freeSpaceThreshold;

        private readonly CustomObservableCollection<RfDataViewModel> _rfDataItems;

        /// <summary>
        /// Free bytes on the drive holding RfDataRootPath; a change re-evaluates Enable and Start
        /// because both compare it with the threshold.
        /// </summary>
        public long AvailableFreeSpace
        {
            get { return _availableFreeSpace; }
            private set
            {
                if (_availableFreeSpace != value)
                {
                    _availableFreeSpace = value;
                    RaisePropertyChanged(()=>AvailableFreeSpace);
                    Enable.RaiseCanExecuteChanged();
                    Start.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Sum of SizeInBytes over all listed folders, recomputed on each rebuild; a change also
        /// re-evaluates Enable and Start.
        /// </summary>
        public long RfDataSize
        {
            get { return _rfDataSize; }
            private set
            {
                if (_rfDataSize != value)
                {
                    _rfDataSize = value;
                    RaisePropertyChanged(()=>RfDataSize);
                    Enable.RaiseCanExecuteChanged();
                    Start.RaiseCanExecuteChanged();
                }
            }
        }

        public ToggleCommand Enable { get; private set; }
        public ButtonCommand Start { get; private set; }
        public ButtonCommand SelectAll { get; private set; }
        public ButtonCommand UnSelect { get; private set; }
        public ButtonCommand Delete { get; private set; }
        public ButtonCommand Export { get; private set; }

        public ReadOnlyObservableCollection<RfDataViewModel> RfDataItems
        {
            get { return Utility.AsReadOnly(_rfDataItems); }
        }

        public ReadOnlyObservableCollection<int> AllowMaxFrameNumbers
        {
            get { return Utility.AsReadOnly(_allowMaxFrameNumbers); }
        }

        /// <summary>
        /// Only stored here; StartImpl copies it into the collector's RfFrameNumToStore when a
        /// collection starts.
        /// </summary>
        public int AllowMaxFrameNumber
        {
            get { return _allowMaxFrameNumber; }
            set
            {
                if (value != _allowMaxFrameNumber)
                {
                    _allowMaxFrameNumber = value;
                    RaisePropertyChanged(()=>AllowMaxFrameNumber);
                }
            }
        }

        /// <summary>
        /// Builds a new filtered list on each read, so a method that reads it twice filters the
        /// rows twice.
        /// </summary>
        private List<RfDataViewModel> SelectedRfDataItems
        {
            get
            {
                return _rfDataItems.Where(rfDataViewModel => rfDataViewModel.Selected).ToList();
            }
        }

        public RfExportViewModel(ModesContainer rootViewModel)
            : base(rootViewModel, Title)
        {
            // Falls back to a built-in default path when the resource has no value.
            RfDataRootPath = ResourceManager.GetValue<string>("RFFrameBuffer", "RfDataRootPath", "D:\\RFFrameBuffer2");

            _freeSpaceThreshold = ResourceManager.GetValue<float>("RFDataExport", "DiskFreeSpaceThreshold", 100);

            Description = Title;
            IsVisible = true;

            Enable = new ToggleCommand("Enable", OnExecuteEnable, OnCanExecuteEnable) { Icon = Alsaren.Infrastructure.Enums.IconEnum.Freeze };

            Start = new ButtonCommand("Start", OnExecuteStart, OnCanExecuteStart) { Icon = IconEnum.SingleHarmonic};

            Export = new ButtonCommand("Export", OnExecuteExport, OnCanExecuteExport) { Icon = IconEnum.cardExport };
            Delete = new ButtonCommand("Delete", OnExecuteDelete, OnCanExecuteDelete) { Icon = IconEnum.delete };
            SelectAll = new ButtonCommand("SelectAll", OnExecuteSelectAll, OnCanExecuteSelectAll) { Icon = IconEnum.SelectTextAll };
            UnSelect = new ButtonCommand("UnSelect", OnExecuteUnSelectAll, OnCanExecuteUnSelectAll) { Icon = Alsaren.Infrastructure.Enums.IconEnum.Unselectall };

            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            // Both casts are direct, so the parameter must exist and be a FloatParameter whose
            // meta is an IRangeMeta, or construction throws.
            var allowMaxFrameNumbers = (FloatParameter)systemSettingManager.Parameters["RFMaxFrameNumbers"];
            var rfMaxFrameNumbersMeta = (IRangeMeta)allowMaxFrameNumbers.Meta;
            // Each allowed value is truncated to int; for example, 2.9 would be offered as 2.
            var frames = new int[rfMaxFrameNumbersMeta.Values.Length]; 
            for (int i = 0; i < frames.Length; i++) {
                frames[i] = (int)rfMaxFrameNumbersMeta.Values[i];
            }

            _allowMaxFrameNumbers = new CustomObservableCollection<int>(frames);
            // Sets the field directly, so no change notification is raised during construction.
            _allowMaxFrameNumber = (int)allowMaxFrameNumbers.Value;

            _rfDataItems = new CustomObservableCollection<RfDataViewModel>();
            using (new AuditTrial("Create RfDataCollecter"))
            {
                _rfDataCollector = new RfDataCollecter(RfDataRootPath);
            }
           
            // Any change to the collector's folder list schedules a rebuild rather than rebuilding
            // inline.
            _rfDataCollector.Folders.CollectionChanged += FoldersCollectionChanged;
            // Builds the initial row list synchronously, so the panel is filled before any folder
            // change arrives.
            UpdateRfDataItems();
            _delayUpdateDataItemsAction = new DelayAction(200, DispatcherPriority.Background, UpdateRfDataItems);

            AvailableFreeSpace = GetAvailableFreeSpace();

            //control the datasheet's visilble and enable operator
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Both live-image events and the panel setting feed OnUpdateState, which decides
            // visibility and re-evaluates Start.
            scanImage.LiveVisual.ActiveChanged += OnUpdateState;
            scanImage.LiveVisual.FreezedChanged += OnUpdateState;

            var showRfDataPanelParam = systemSettingManager.Parameters["ShowRFdataControlPanel"] as BoolParameter;
            // If the setting is missing or is not a BoolParameter, no listener is attached and
            // OnUpdateState keeps the panel hidden.
            if (showRfDataPanelParam != null)
            {
                showRfDataPanelParam.ValueChanged += OnUpdateState;
            }

            // Applies the initial visibility without waiting for an event.
            OnUpdateState(null, EventArgs.Empty);
        }

        void OnUpdateState(object sender, EventArgs e)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var liveVisual = scanImage.LiveVisual;
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var showRfDataPanelParam = systemSettingManager.Parameters["ShowRFdataControlPanel"] as BoolParameter;

            // Visible and enabled together, and only when the ShowRFdataControlPanel setting
            // exists and is true and the live visual is active; a frozen but active image still
            // shows the panel.
            IsVisible = IsEnabled = showRfDataPanelParam != null && showRfDataPanelParam.Value && liveVisual.Active;

            // Freezing or unfreezing changes whether Start may run, so Start is re-evaluated on
            // every state event.
            Start.RaiseCanExecuteChanged();
          
        }

        private bool OnCanExecuteEnable(object arg)
        {
            // Free space must strictly exceed threshold × BytesPerGB; when GetAvailableFreeSpace
            // finds no matching drive it returns 0, which fails this check for any positive
            // threshold.
            bool isAvailableFreeSpace = AvailableFreeSpace > _freeSpaceThreshold * BytesPerGB;
            return isAvailableFreeSpace;        
        }

        private bool OnCanExecuteExport(object obj)
        {
            var storageVolumeManager = ServiceManager.Instance.GetService<IDeviceManager>();
            // Needs at least one USB storage volume and at least one selected row; volume changes
            // re-evaluate this only while the mode is active.
            return storageVolumeManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0 && SelectedRfDataItems.Count != 0;
        }

        private bool OnCanExecuteStart(object obj)
        {
            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var liveVisual = scanImage.LiveVisual;
            bool isAvailableFreeSpace = AvailableFreeSpace > _freeSpaceThreshold * BytesPerGB;
            // Requires enough free space, collection switched on through Enable, and a live image
            // that is not frozen.
            return isAvailableFreeSpace && _rfDataCollector.EnableRfCollect && !liveVisual.Freezed;
        }


        private bool OnCanExecuteUnSelectAll(object obj)
        {
            return SelectedRfDataItems.Count != 0;
        }


        private bool OnCanExecuteDelete(object obj)
        {
            return SelectedRfDataItems.Count != 0;
        }


        private bool OnCanExecuteSelectAll(object obj)
        {
            // Select all stays available until every row is selected; with no rows both counts are
            // 0, so it is disabled.
            if (_rfDataItems != null && SelectedRfDataItems != null)
                return _rfDataItems.Count != SelectedRfDataItems.Count;
            return true;
        }

        private void UpdateButtonStatus()
        {
            Enable.RaiseCanExecuteChanged();
            Start.RaiseCanExecuteChanged();
            SelectAll.RaiseCanExecuteChanged();
            UnSelect.RaiseCanExecuteChanged();
            Export.RaiseCanExecuteChanged();
            Delete.RaiseCanExecuteChanged();

        }

        private void FoldersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The rebuild is handed to the delay action, created with 200 and background
            // dispatcher priority, instead of running inside the collection change notification.
            _delayUpdateDataItemsAction.BeginInvoke();
        }

        private void UpdateRfDataItems()
        {
           
            // Old rows are unhooked before the clear, so discarded rows no longer refresh the
            // commands.
            foreach(var dataViewModel in _rfDataItems)
            {
                dataViewModel.PropertyChanged  -= RfDataViewModelOnPropertyChanged;
            }
           // Selection is not carried over: every rebuild creates fresh rows with Selected false.
           _rfDataItems.Clear();

            // Sorted ascending by date, then each folder is inserted at index 0, which reverses
            // the order: folders dated day 1, 2 and 3 are listed 3, 2, 1, newest first.
            var sortedFolders = _rfDataCollector.Folders.OrderBy(x => x.Date); 

            long rfDataSize = 0;
            foreach (var rfFolder in sortedFolders)
            {
                _rfDataItems.Insert(0, new RfDataViewModel(rfFolder));
                rfDataSize += rfFolder.SizeInBytes;
            }

            // Hooked only after all inserts, so each new row gets exactly one handler.
            foreach (var dataViewModel in _rfDataItems)
            {
                dataViewModel.PropertyChanged += RfDataViewModelOnPropertyChanged;
            }

            
            // These setters refresh Enable and Start when the values change; UpdateButtonStatus
            // then refreshes all six commands because the row set changed.
            RfDataSize = rfDataSize;
            AvailableFreeSpace = GetAvailableFreeSpace();
            UpdateButtonStatus();
        }

        private void RfDataViewModelOnPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only Selected matters here, and the string must match the RfDataViewModel property
            // name.
            if (propertyChangedEventArgs.PropertyName == "Selected")
            {
                SelectAll.RaiseCanExecuteChanged();
                UnSelect.RaiseCanExecuteChanged();
                Delete.RaiseCanExecuteChanged();
                Export.RaiseCanExecuteChanged();
            }
        }
        private void OnExecuteSelectAll(object obj)
        {
            SelectAllItems();
        }

        private void OnExecuteUnSelectAll(object obj)
        {
           UnSelectAllItems();
        }

        private void OnExecuteDelete(object obj)
        {
            // Returns early when nothing is selected, matching the command's own check.
            if (SelectedRfDataItems.Count <= 0)
            {
                 return;
            }
            var prompt = ServiceManager.Instance.GetService<IMessageBoxService>()
                            .ShowMessageBox("Warning", "DeleteRfData", MessageBoxButtonEnum.YesCancel);
            // Any answer other than Yes cancels the delete.
            if (prompt != MessageBoxResultExtend.Yes)
            {
                return;
            }
            var folderOperator = new RfDataOperator();

            // The selected folders are captured into a list before the modal action runs; rows are
            // not removed here, and the list changes only through the collector's folder
            // notifications.
            var folder = SelectedRfDataItems.Select(item => item.RfFolder)
                .ToList();

            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            messageBoxService.DoModalAction(()=>folderOperator.Delete(folder));
        }

        private void OnExecuteStart(object obj)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // StartImpl runs inside the message box service's modal action.
            messageBoxService.DoModalAction(StartImpl);
        }

        private void StartImpl()
        {
            string rfDataPrefix = string.Empty;
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // The prefix stays empty without a running exam; with an exam but no current patient
            // it is "[]-[]"; otherwise it is the patient id and full name, each in brackets,
            // joined by a hyphen.
            if (runningExam != null)
            {
                var patientInfo = runningExam.CurrentPatient;
                rfDataPrefix = patientInfo != null
                    ? string.Format("[{0}]-[{1}]", patientInfo.PatientId, patientInfo.FullName)
                    : "[]-[]";
            }
            var folderOperator = new RfDataOperator();
            // Frame count and prefix are assigned before StartCollect, so they are already set on
            // the collector when it is handed over.
            _rfDataCollector.RfFrameNumToStore = AllowMaxFrameNumber;
            _rfDataCollector.RfDataPrefix = rfDataPrefix;
            folderOperator.StartCollect(_rfDataCollector);
        }

        private void OnExecuteExport(object obj)
        {
            var folderOperator = new RfDataOperator();

            // Unlike delete, export asks for no confirmation and calls the operator directly,
            // without a modal action.
            var folders = SelectedRfDataItems.Select(item => item.RfFolder)
                .ToList();

            folderOperator.Export(folders);
        }

        private void OnExecuteEnable(object obj)
        {
            // Toggles the collector's flag and mirrors it in the toggle's checked state; Start is
            // refreshed because it requires the flag.
            _rfDataCollector.EnableRfCollect = !_rfDataCollector.EnableRfCollect;
            Enable.IsChecked = _rfDataCollector.EnableRfCollect;
            Start.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Finds the drive whose root directory name matches the root of RfDataRootPath and returns
        /// that drive's free bytes.
        /// </summary>
        private long GetAvailableFreeSpace()
        {
            var allDrives = DriveInfo.GetDrives();
            var driveInfo = new DirectoryInfo(RfDataRootPath);

            foreach (var drive in allDrives)
            {
                // The comparison ignores case under the current culture, so a root written in
                // lower case still matches.
                if (string.Equals(driveInfo.Root.Name, drive.RootDirectory.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return drive.AvailableFreeSpace;
                }
            }
            // If no drive matches, the result is 0.
            return 0;
        }

        public void SelectAllItems()
        {
            // Each Selected change fires the row handler, so the selection commands are refreshed
            // once for every row that actually changes.
            foreach (var rfDataViewModel in RfDataItems)
            {
                rfDataViewModel.Selected = true;
            }
        }

        public void UnSelectAllItems()
        {
            foreach (var rfDataViewModel in RfDataItems)
            {
                rfDataViewModel.Selected = false;
            }
        }

        /// <summary>
        /// Returns an empty list, so this mode preloads no parameters.
        /// </summary>
        protected override IList<NamedViewModelBase> PreLoadParameters()
        {
            var parameters = new List<NamedViewModelBase>();
            return parameters;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();
            if (IsActive)
            {
                var storageVolumeManager = ServiceManager.Instance.GetService<IDeviceManager>();
                // Listens only while the mode is active; the direct call with null arguments
                // refreshes Export at once, which works because the handler ignores its arguments.
                storageVolumeManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;

                OnStorageVolumeManagerVolumeStateChanged(null, null);
            }
            else
            {
                var storageVolumeManager = ServiceManager.Instance.GetService<IDeviceManager>();
                // Unsubscribing on deactivation stops volume events from reaching an inactive
                // mode.
                storageVolumeManager.StorageVolumeChanged -= OnStorageVolumeManagerVolumeStateChanged;
            }
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender, StorageVolumeEventArgs e)
        {
            Export.RaiseCanExecuteChanged();
        }
    }
   
}
