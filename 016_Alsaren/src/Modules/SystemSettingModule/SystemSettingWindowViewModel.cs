/*
 * The view model behind a modal system-settings window: it builds a named list of setting pages,
 * keeps exactly the selected page active, and decides on exit whether and how to save. On
 * activation it updates every page, selects the first, and snapshots the preset-mode flag and
 * three DR enhance flags; ResetProbe later compares these snapshots to re-sync the active probe
 * when any of them changed. Save checks disk space, validates and saves the network page first,
 * saves the remaining pages, then persists modified parameters, user data and the monitor
 * backlight. Leaving without saving restores the backlight from the stored helper values, and
 * closing, toggling the manual or changing page clears the LCD test selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Pages;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
using Alsaren.Modules.SystemSettingModule.ViewModels.UserManage;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.SpecificSettings;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Modules.SystemSettingModule
{
    public class SystemSettingWindowViewModel : ModalUiViewModel
    {
        #region Fields

        /// <summary>
        /// Each key is both the page's name and its lookup key in SystemSettingPages; the typed
        /// accessors below cast whatever page is stored under their key.
        /// </summary>
        public const string PageNameKeyGeneral = "General";
        public const string PageNameKeyLcdTest = "LCDTest";
        public const string PageNameKeyMeasure = "Measure";
        public const string PageNameKeyExtendKey = "ExtendedKey";
        public const string PageNameKeyNetwork = "Network";
        public const string PageNameKeyDICOM = "DICOM";
        public const string PageNameKeyFTP = "FTP";
        public const string PageNameKeyBarCodeReader = "BarCodeReader";
        public const string PageNameKeyServiceTool = "Service Tool";
        public const string PageNameKeyUser = "UserManagement";
        public const string PageNameKeyAbout = "About";
        public const string PageNameKeyFeatures = "sysSettingFeatures";
        public const string PageNameKeyEmailSettings = "EmailSettings";
        public const string PageNameKeyPower = "Power";

        private ISystemSettingManager _systemSettingManager;
        private NamedList<ListPageViewModel> _systemSettingPages;
        private ListPageViewModel _selectPage;
        private readonly LcdTestUtility _lcdTestUtility;
        /// <summary>
        /// Snapshot of preset mode taken in OnActive; ResetProbe compares it with the live value to
        /// decide whether the probe needs re-syncing.
        /// </summary>
        private bool _inParamsPresetMode;
        /// <summary>
        /// DR enhance snapshots, also taken in OnActive and compared in ResetProbe.
        /// </summary>
        private bool _drEnhance;
        private bool _drEnhanceLinear;
        private bool _drEnhanceSector;
        #endregion

        #region Property

        /// <summary>
        /// Reads "ParamsPresetMode" live from the manager each time; yields false when the item is
        /// missing or is not a BoolParameter.
        /// </summary>
        private bool InParamsPresetMode
        {
            get
            {
                var param = _systemSettingManager.Parameters.TryGetItem("ParamsPresetMode") as BoolParameter;
                return param != null && param.Value;
            }
        }
        public LcdTestUtility LcdTestUtility
        {
            get { return _lcdTestUtility; }
        }

        public ButtonCommand CloseLcdTest
        {
            get { return LcdTestPage.CloseLcdTest; }
        }

        /// <summary>
        /// 返回GeneralSettingsViewModel的实例
        /// </summary>
        public GeneralSettingsViewModel GeneralPage
        {
            // The cast throws InvalidCastException if the page under this key is of another type,
            // so the key and the constructed type in GeneratorViewModels must stay in step.
            get
            {
                return
                    (GeneralSettingsViewModel)SystemSettingPages[PageNameKeyGeneral];
            }
        }

        public LcdTestSettingsViewModel LcdTestPage
        {
            get
            {
                return
                    (LcdTestSettingsViewModel)SystemSettingPages[PageNameKeyLcdTest];
            }
        }

        public NetworkSettingsViewModel NetworkPage
        {
            get
            {
                return
                    (NetworkSettingsViewModel)SystemSettingPages[PageNameKeyNetwork];
            }
        }
        public DicomSettingsViewModel DicomPage
        {
            get
            {
                return
                    (DicomSettingsViewModel)SystemSettingPages[PageNameKeyDICOM];
            }
        }
        public ServiceSettingsViewModel ServiceToolPage
        {
            get
            {
                return
                    (ServiceSettingsViewModel)SystemSettingPages[PageNameKeyServiceTool];
            }
        }

        /// <summary>
        /// 返回页面列表
        /// </summary>
        public NamedList<ListPageViewModel> SystemSettingPages
        {
            get { return _systemSettingPages; }
        }

        /// <summary>
        /// 选中的页
        /// </summary>
        public ListPageViewModel SelectedPage
        {
            get { return _selectPage; }
            // Deactivates the old page before activating the new one, so at most one page is
            // active; the equality check skips both the toggling and the notification when the
            // same page is set again.
            set
            {
                if (_selectPage == value) return;
                if (_selectPage != null)
                {
                    _selectPage.IsActive = false;
                }
                _selectPage = value;
                if (_selectPage != null)
                {
                    _selectPage.IsActive = true;
                }

                RaisePropertyChanged(() => SelectedPage);

            }
        }

        public ToggleCommand ShowManual { get; private set; }

        public ButtonCommand SaveAndExit { get; private set; }

        public ButtonCommand Exit { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Pages are built after InitializeControls, and ForceSaveModified is wired so that a save
        /// request raised by the manager runs the same Save path as the Save button.
        /// </summary>
        public SystemSettingWindowViewModel()
        {
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _systemSettingManager.ForceSaveModified += ForceSaveModifiedExecute;
            _lcdTestUtility = new LcdTestUtility();
            InitializeControls();
            GeneratorViewModels();
            SelectionChangedCommand = new Command("SystemList", OnSelectionChangedExecute);
        }

        #endregion

        /// <summary>
        /// Selects the first page, which is General given the add order in GeneratorViewModels,
        /// then reloads parameters on every page.
        /// </summary>
        public void Refresh()
        {
            SelectedPage = _systemSettingPages.FirstOrDefault();
            foreach (var page in _systemSettingPages)
            {
                page.InitializeParameters();
            }
        }

        /// <summary>
        /// The add order sets both the display order and which page is selected first. The users
        /// page is added only when the last login user has a non-empty user name, so
        /// PageNameKeyUser may be absent and Save checks ContainsKey before using it.
        /// </summary>
        private void GeneratorViewModels()
        {
            _systemSettingPages = new NamedList<ListPageViewModel>();
            {

                //SystemSettings
                _systemSettingPages.Add(new GeneralSettingsViewModel(PageNameKeyGeneral, this));
                _systemSettingPages.Add(new LcdTestSettingsViewModel(PageNameKeyLcdTest, _lcdTestUtility, this));
                _systemSettingPages.Add(new MeasurementSettingsViewModel(PageNameKeyMeasure, this));
                _systemSettingPages.Add(new ExtendedKeySettingsViewModel(PageNameKeyExtendKey, this));
                _systemSettingPages.Add(new NetworkSettingsViewModel(PageNameKeyNetwork, this));
                _systemSettingPages.Add(new DicomSettingsViewModel(PageNameKeyDICOM, this));
                _systemSettingPages.Add(new ServiceSettingsViewModel(PageNameKeyServiceTool, this));
                _systemSettingPages.Add(new FeatureSettingsViewModel(PageNameKeyFeatures, this));
                var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                if (!String.IsNullOrEmpty(systemSettingManager.UserRepository.LastLoginUser.UserName))
                {
                    _systemSettingPages.Add(new UsersSettingViewModel(PageNameKeyUser, this));
                }
                _systemSettingPages.Add(new AboutSettingsViewModel(PageNameKeyAbout, this));

            }
        }
        private void InitializeControls()
        {
            // Submit comes from the base class; only its label is changed here, and OnSubmit
            // routes it to Save.
            Submit.Description = "Save";
            SaveAndExit = new ButtonCommand("SaveExit", OnExecuteSaveAndExit)
            {
                Description = "SaveExit",
                IsEnabled = true,
                Icon = IconEnum.cursor_double_right
            };
            ShowManual = new ToggleCommand("ShowManual", OnShowManual) { Description = "ShowManual", Icon = IconEnum.manual };
        }

        public override void OnActive()
        {
            base.OnActive();
            // Subscribed on every activation and removed in OnDeActive, so the handler is attached
            // once per active period.
            CloseViewRequested += OnCloseViewRequested;
            _inParamsPresetMode = InParamsPresetMode;

            foreach (var page in SystemSettingPages)
            {
                page.UpdatePage();
            }
            SelectedPage = SystemSettingPages.FirstOrDefault();

            var tempSystemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // GetItem is used here rather than TryGetItem, so these three parameters are expected
            // to exist whenever the window is opened.
            _drEnhance = tempSystemSettingManager.Parameters.GetItem<BoolParameter>("DREnhance").Value;
            _drEnhanceLinear = tempSystemSettingManager.Parameters.GetItem<BoolParameter>("DREnhanceLinear").Value;
            _drEnhanceSector = tempSystemSettingManager.Parameters.GetItem<BoolParameter>("DREnhanceSector").Value;
        }

        void OnCloseViewRequested(object sender, EventArgs e)
        {
            _lcdTestUtility.SelectedItem = null;
            CloseUserManualWindow();

        }

        public override void OnDeActive()
        {
            // Stops the system clock timer before the base deactivation runs.
            SystemDateTime.StopTimer(); //Disable the timer

            base.OnDeActive();
            CloseViewRequested -= OnCloseViewRequested;
            // Deactivates every page, not only the selected one, so no page stays active after the
            // window is left.
            foreach (var page in SystemSettingPages)
            {
                page.IsActive = false;
            }

        }

        protected override void OnSubmit(object obj)
        {
            Save();
        }

        /// <summary>
        /// Returns false to keep the window open. A full disk aborts before anything is written.
        /// The network page goes first because a failed validation stops every other page from
        /// saving, and a failed save also switches to the network page so the user sees it. The
        /// user page is left out of the first check because it is saved separately below.
        /// </summary>
        private bool Save()
        {
            //Save useradefined parameter value
            if (IsAnyParameterChanged(false))
            {
                if (IsDiskFull()) return false;

                if (NetworkPage.CheckValueIfChanged())
                {
                    if (!NetworkPage.CheckValueValid())
                    {
                        return false;
                    }

                    if (!NetworkPage.Save())
                    {
                        SelectedPage = NetworkPage;
                        return false;
                    }
                }
                foreach (var page in _systemSettingPages)
                {
                    // The empty branch skips the network page, already saved above, and the users
                    // page, saved in its own step.
                    if (page is NetworkSettingsViewModel || page is UsersSettingViewModel) //NetworkSettingsViewModel is handled above
                    { }
                    else page.Save();
                }
                _systemSettingManager.SaveModifiedParameters();
            }

            // The user page is saved only when present and changed, and it repeats the disk check
            // because it can run even when no other page changed.
            if (_systemSettingPages.ContainsKey(PageNameKeyUser) && _systemSettingPages[PageNameKeyUser].CheckValueIfChanged())
            {
                if (IsDiskFull()) return false;

                _systemSettingPages[PageNameKeyUser].Save();
                _systemSettingManager.UserRepository.SaveUsersInformation(null);
            }

            // Reached whenever no earlier step failed, so the backlight is stored even when no
            // parameter changed.
            SaveMonitorCurrentBacklight();
            return true;
        }

        /// <summary>
        /// Copies each monitor's live backlight value into the helper under "PrimaryMonitor" or
        /// "SecondaryMonitor", then persists the helper; monitors that are null, lack backlight
        /// support or have no backlight value are skipped.
        /// </summary>
        private static void SaveMonitorCurrentBacklight()
        {
            var dictionary = new Dictionary<string, MonitorInfo>
                {
                    {"PrimaryMonitor", MonitorConfiguration.PrimaryMonitor},
                    {"SecondaryMonitor", MonitorConfiguration.SecondaryMonitor}
                };
            foreach (var monitorInfoItem in dictionary)
            {
                var monitorInfo = monitorInfoItem.Value;
                if (monitorInfo != null && monitorInfo.IsSupportBacklight && monitorInfo.BackLightValue != null)
                {
                    MonitorBacklightHelper.Instance[monitorInfoItem.Key].CurrentValue = monitorInfo.BackLightValue.CurrentValue;
                }
            }
            MonitorBacklightHelper.Instance.Save();
        }
        /// <summary>
        /// The inverse of SaveMonitorCurrentBacklight: puts the helper's stored value back onto
        /// each monitor without saving anything.
        /// </summary>
        private static void RevertMonitorBacklight()
        {
            var dictionary = new Dictionary<string, MonitorInfo>
                {
                    {"PrimaryMonitor", MonitorConfiguration.PrimaryMonitor},
                    {"SecondaryMonitor", MonitorConfiguration.SecondaryMonitor}
                };
            foreach (var monitorInfoItem in dictionary)
            {
                var monitorInfo = monitorInfoItem.Value;
                if (monitorInfo != null && monitorInfo.IsSupportBacklight && monitorInfo.BackLightValue != null)
                {
                    monitorInfo.BackLightValue.CurrentValue = MonitorBacklightHelper.Instance[monitorInfoItem.Key].CurrentValue;
                }
            }
        }

        /// <summary>
        /// Stays in the window when Save fails; otherwise it calls the base exit directly,
        /// bypassing this class's override so no save prompt appears.
        /// </summary>
        private void OnExecuteSaveAndExit(object e)
        {
            if (!Save()) return;

            ResetProbe();
            base.OnExitToScan(null);
            CloseUserManualWindow();
        }

        /// <summary>
        /// Asks only when some page, the users page included, has changes. Back stays; SaveAndExit
        /// saves and, if that fails, restores the backlight and stays; any other choice restores
        /// the backlight and leaves. A null result, or no changes at all, leaves without saving or
        /// restoring the backlight.
        /// </summary>
        protected override void OnExitToScan(object e)
        {
            if (IsAnyParameterChanged(true))
            {
                var saveSettings = ShowExitMessageBox();
                if (saveSettings != null)
                {
                    if (saveSettings.Value == "Back")
                    {
                        return;
                    }
                    if (saveSettings.Value == "SaveAndExit")
                    {
                        if (!Save())
                        {
                            RevertMonitorBacklight();
                            return;
                        }
                    }
                    else
                    {
                        RevertMonitorBacklight();
                    }
                }
            }

            ResetProbe();
            base.OnExitToScan(e);
        }

        /// <summary>
        /// Each missing service, slot or probe ends the method quietly.
        /// </summary>
        private void ResetProbe()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            if (probeManager == null)
                return;

            var slot = probeManager.ActiveSlot;
            if (slot == null)
                return;

            var probe = slot.ConnectedProbe;
            if (probe == null)
                return;

            // Shows a warning when a reserved application is in use while preset mode is on; it
            // does not stop the re-sync check below.
            if (probe.Application.IsReserved && InParamsPresetMode)
            {
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                const string resourceKey = "UserdefAppInPresetModeTip";
                var content = TranslateHelper.Translate(resourceKey, true, false);
                messageBoxService.ShowMessageBox("Warning", content, MessageBoxButtonEnum.YES, true, null);
            }
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // For example, DREnhance true when the window opened and false now makes this true, so
            // the slot is re-synced to hardware and the live image gets the probe again; with no
            // flag changed, nothing is resent.
            if (_inParamsPresetMode != InParamsPresetMode ||
                _drEnhance != systemSettingManager.Parameters.GetItem<BoolParameter>("DREnhance").Value ||
                _drEnhanceLinear != systemSettingManager.Parameters.GetItem<BoolParameter>("DREnhanceLinear").Value ||
                _drEnhanceSector != systemSettingManager.Parameters.GetItem<BoolParameter>("DREnhanceSector").Value)
            {
                slot.SynchToHardWare();
                probeManager.ScanImage.LiveVisual.SetProbe(probe, true);
            }
        }

        /// <summary>
        /// 判断参数是否有改变
        /// </summary>
        private bool IsAnyParameterChanged(bool includeSpecials = true)
        {
            var isAnyParameterChanged = false;
            foreach (var page in _systemSettingPages)
            {
                if (page is UsersSettingViewModel && !includeSpecials)
                {
                    continue;
                }
                if (page.CheckValueIfChanged() && !isAnyParameterChanged)
                {
                    isAnyParameterChanged = true;
                    break;
                }
            }
            return isAnyParameterChanged;
        }

        /// <summary>
        /// The returned item's Value is matched in OnExitToScan against "Back" and "SaveAndExit";
        /// "ExitWithoutSave" falls to the else branch there.
        /// </summary>
        private SelectionItem ShowExitMessageBox()
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();

            var infoList = new List<SelectionItem>
                               {
                                   new SelectionItem("SaveAndExit"){Description = "SaveExit"},
                                   new SelectionItem("ExitWithoutSave"){Description = "ExitWithoutSave"},
                                   new SelectionItem("Back"){Description = "Back"}
                               };
            var choice = new ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = 3 };
            choice.UpdateItems(infoList.ToArray());
            const string resourcekey = "SettingChanged";
            var result = messageBoxService.ShowMultiChoiceMessageBox("Question", resourcekey, choice, false);
            return result;

        }
        /// <summary>
        /// Clears the LCD test selection first, then toggles: an unchecked command becomes checked
        /// with the "CloseManual" label, a checked one is closed through CloseUserManualWindow.
        /// </summary>
        private void OnShowManual(object arg2)
        {
            _lcdTestUtility.SelectedItem = null;

            if (!ShowManual.IsChecked)
            {
                ShowManual.IsChecked = true;
                ShowManual.Description = "CloseManual";
            }
            else
            {
                CloseUserManualWindow();
            }
        }

        /// <summary>
        /// Acts only while checked, so the calls from closing and save-and-exit have no effect when
        /// the manual is already closed.
        /// </summary>
        private void CloseUserManualWindow()
        {
            if (ShowManual.IsChecked)
            {
                ShowManual.Description = "ShowManual";
                ShowManual.IsChecked = false;
            }
        }

        public ICommand SelectionChangedCommand { get; private set; }

        /// <summary>
        /// Arguments that are not a ListPageViewModel are ignored, leaving both the selection and
        /// the LCD test item as they were.
        /// </summary>
        private void OnSelectionChangedExecute(object page)
        {
            var listPage = page as ListPageViewModel;
            if (listPage != null)
            {
                _lcdTestUtility.SelectedItem = null;
                SelectedPage = listPage;
            }
        }

        private void ForceSaveModifiedExecute(object sender, EventArgs e)
        {
            // The Save result is discarded, so a failed forced save leaves the window state
            // unchanged.
            Save();
        }

        /// <summary>
        /// Reports not full when no device manager is registered; otherwise it checks the
        /// user-defined data path.
        /// </summary>
        private bool IsDiskFull()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            return deviceManager != null && deviceManager.IsDiskFull(ServiceManager.UserDefinedPath, true);
        }
    }
}
