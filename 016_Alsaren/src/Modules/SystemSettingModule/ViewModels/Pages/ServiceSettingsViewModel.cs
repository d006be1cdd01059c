/*
 * Service settings page. CreateParameters builds the demo mode, service tool, display, S-Video
 * output, optional video capture and power info, logger, database, import/export, upgrade, reset
 * and explorer groups, then initializes them. Values are read back through keyed lookups into
 * GroupViewModels and their Parameters. Demo mode is written to SystemSettingManager as soon as
 * its checkbox changes. Save and CheckValueIfChanged compare the video output resolution, the
 * output adapter and, when video capture exists, the video input flag and source against
 * SystemSettingManager, and Save writes only the entries that differ. Activation is passed on to
 * every group.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Pages
{
    public class ServiceSettingsViewModel : ListPageViewModel
    {
        #region Field

        /// <summary>
        /// ParameterKeyServiceTool holds the same text, so ServiceToolGroup finds the group created
        /// under this key.
        /// </summary>
        public static string GroupKeyServiceToolSettings = "Service Tool";
        public static string GroupKeyLogger = "Logger";

        public static string GroupKeyDatabaseMaintenance = "DatabaseMaintenance";

        public static string GroupKeyPrestAndUserdefMaintenance = "PrestAndUserdefMaintenance";

        public static string ParameterKeyServiceToolKeyBoard = "Keyboard";
        public static string ParameterKeyServiceToolTouchPanel = "TouchPanel";
        public static string ParameterKeyServiceToolLcdMonitor = "LCDMonitor";
        public static string ParameterKeyServiceToolProbeBoard = "ProbBoard";
        public static string ParameterKeyServiceToolTransport = "Transport";
        public static string ParameterKeyServiceToolAcceptor = "Acceptor";
        public static string ParameterKeyServiceToolMainBoard = "Mainboard";
        public static string ParameterKeyServiceToolDcdcBoard = "DCDCBoard";
        public static string ParameterKeyDownloadLog = "DownLoad";
        public static string ParameterKeyReportCurrentIssue = "ReportIssue";

        public static string ParameterKeyServiceTool = "Service Tool";

        public static string ParameterKeyDemoMode = "DemoMode";

        public static string GroupKeyDisplayBacklightConfig = "sysSettingDisplayConfigGroupName";

        public static string GroupKeyScreenAutoConfigConfig = "sysSettingGroupKeyAutoConfigGroupName";

        public static string GroupKeyDisplayFirmware = "sysSettingDisplayFirmwareGroupName";

        /// <summary>
        /// Key of the group that holds the S-Video resolution and output adapter choices read by
        /// the video output properties.
        /// </summary>
        public static string GroupKeyVideoOutput = "S-VideoOutput";
        public static string ParameterKeySVideoResolution = "S-VideoResolution";

        public static string GroupKeyVideoInput = "VideoInput";
        public static string ParameterKeyVideoInputSource = "VideoInputSource";
        /// <summary>
        /// Same text as GroupKeyVideoInput; CheckValueIfChanged reads this entry through the
        /// literal "VideoInput".
        /// </summary>
        public static string ParameterKeyVideoInput = "VideoInput";
        public static string GroupKeyPowInfo = "PowerInfo";

        public static string GroupKeyLid = "Lid";
        public static string ParameterKeySVideoScale = "SVideoScale";
        public static string ParameterKeySVideoXTranslate = "SVideoXTranslate";
        public static string ParameterKeySVideoYTranslate = "SVideoYTranslate";

        #endregion Field

        #region Property

        public BoolViewModel DemoMode
        {
            // Both lookups use ParameterKeyDemoMode, because CreateParameters gives the group and
            // its only parameter that same name.
            get {return (BoolViewModel)((GroupViewModels[ParameterKeyDemoMode]).Parameters)[Pages.ServiceSettingsViewModel.ParameterKeyDemoMode];}
        }

        private ChoicesViewModel VideoOutputChoiceViewModel
        {
            // These two lookups need a group keyed GroupKeyVideoOutput that holds
            // "S-VideoResolution" and "VideoOutputAdapter" parameters; Save and
            // CheckValueIfChanged use both without a null check.
            get { return (ChoicesViewModel)((GroupViewModels[GroupKeyVideoOutput]).Parameters)[Pages.ServiceSettingsViewModel.ParameterKeySVideoResolution]; }
        }

        private ChoicesViewModel VideoAdapterChoiceViewModel
        {
            get { return (ChoicesViewModel)GroupViewModels[GroupKeyVideoOutput].Parameters["VideoOutputAdapter"]; }
        }

        /// <summary>
        /// Both stay null unless the VideoInput optional feature is enabled and the capture group's
        /// parameters have the expected types; Save and CheckValueIfChanged skip them while they
        /// are null.
        /// </summary>
        private BoolViewModel VideoInputEabledViewModel { get; set; }
        private ChoicesViewModel VideoInputSourceViewModel { get; set; }

        public ServiceToolDiagnosticGroupViewModel ServiceToolGroup
        {
            // The group stored under this key must be the ServiceToolDiagnosticGroupViewModel
            // added in CreateParameters, or the cast fails.
            get { return (ServiceToolDiagnosticGroupViewModel)GroupViewModels[ParameterKeyServiceTool]; }
        }

        #endregion Property

        #region Constructor

        public ServiceSettingsViewModel(string description, SystemSettingWindowViewModel parent)
            : base(description, parent)
        {
            CreateParameters();
        }

        #endregion Constructor

        #region Method

        #region Public Method

        public override bool Save()
        {
            // Save always resets the stored demo mode index to 0, so demo mode switched on by the
            // checkbox handler does not outlast a save of this page.
            if (SystemSettingManager.Parameters["DemoMode"].Index != 0)
            {
                SystemSettingManager.Parameters["DemoMode"].Index = 0;
            }

            // Each stored index is assigned only when it differs from the page's value. For
            // example, a resolution choice at index 2 over a stored 1 writes 2, while equal
            // indexes leave the entry untouched.
            if (SystemSettingManager.Parameters[VideoOutputChoiceViewModel.Name].Index != VideoOutputChoiceViewModel.Index)
            {
                SystemSettingManager.Parameters[VideoOutputChoiceViewModel.Name].Index = VideoOutputChoiceViewModel.Index;
            }
            if (SystemSettingManager.Parameters[VideoAdapterChoiceViewModel.Name].Index != VideoAdapterChoiceViewModel.Index)
            {
                SystemSettingManager.Parameters[VideoAdapterChoiceViewModel.Name].Index = VideoAdapterChoiceViewModel.Index;
            }

            // The checkbox maps to the stored index as 1 when checked and 0 when unchecked.
            if (VideoInputEabledViewModel != null && SystemSettingManager.Parameters[ParameterKeyVideoInput].Index != (VideoInputEabledViewModel.IsChecked ? 1 : 0))
            {
                SystemSettingManager.Parameters[ParameterKeyVideoInput].Index = VideoInputEabledViewModel.IsChecked ? 1 : 0;
            }
            if (VideoInputSourceViewModel != null && SystemSettingManager.Parameters[ParameterKeyVideoInputSource].Index != VideoInputSourceViewModel.Index)
            {
                SystemSettingManager.Parameters[ParameterKeyVideoInputSource].Index = VideoInputSourceViewModel.Index;
            }
            // Returns true in every case; the values go straight into
            // SystemSettingManager.Parameters.
            return true;
        }

        public override bool CheckValueIfChanged()
        {
            // Only display backlight and S-Video output groups are asked for their own changes,
            // and the first one that reports a change ends the check.
            foreach (var grp in GroupViewModels)
            {
                var displayBackligtPrimary = grp as DisplayBacklightConfigGroupViewModel;
                if (displayBackligtPrimary != null && displayBackligtPrimary.CheckValueIfChanged())
                {
                    return true;
                }
                var sVideoOutput = grp as SVideoOutputGroupViewModel;
                if (sVideoOutput != null && sVideoOutput.CheckValueIfChanged())
                {
                    return true;
                }
            }

            // Demo mode is left out of this comparison because its checkbox handler raises a
            // force-save instead; the video input terms count only when video capture exists.
            return (SystemSettingManager.Parameters[VideoOutputChoiceViewModel.Name].Index != VideoOutputChoiceViewModel.Index ||
                    SystemSettingManager.Parameters[VideoAdapterChoiceViewModel.Name].Index != VideoAdapterChoiceViewModel.Index ||
                     (VideoInputEabledViewModel != null && SystemSettingManager.Parameters["VideoInput"].Index != (VideoInputEabledViewModel.IsChecked ? 1 : 0)) ||
                     (VideoInputSourceViewModel != null && SystemSettingManager.Parameters[ParameterKeyVideoInputSource].Index != VideoInputSourceViewModel.Index));
        }

        #endregion Public Method

        #region Protected Method

        protected sealed override void CreateParameters()
        {
            ////Creates Demo mode  related UI parameters.
            var generalGroup = new FakeGroupViewModel(ParameterKeyDemoMode);
            // The handler writes demo mode through to SystemSettingManager on every toggle, so the
            // stored index changes without waiting for Save.
            var demoModeTemp = new BoolViewModel(ParameterKeyDemoMode);
            demoModeTemp.IsCheckedChanged += OnIsCheckedChanged;
            generalGroup.Parameters.Add(demoModeTemp);
            GroupViewModels.Add(generalGroup);

           

            ////Service Tool
            var serviceToolDiagnosticGroupVm = new ServiceToolDiagnosticGroupViewModel(GroupKeyServiceToolSettings);
            GroupViewModels.Add(serviceToolDiagnosticGroupVm);

            //Displaybacklight Conif
            var displayBacklightConigGroupVm = new DisplayBacklightConfigGroupViewModel(GroupKeyDisplayBacklightConfig);
            GroupViewModels.Add(displayBacklightConigGroupVm);

           

            // Display firmware
            var sysSettingDisplayConfigGroupKey = new DisplayFirmwareViewModel(GroupKeyDisplayFirmware);
            GroupViewModels.Add(sysSettingDisplayConfigGroupKey);

            //Display Auto adjust
            var groupKeyAutoConfig = new Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials.DisplayAutoAdjustViewModel(GroupKeyScreenAutoConfigConfig);
            GroupViewModels.Add(groupKeyAutoConfig);

            ////Create S-Video Output
            GroupViewModels.Add(new SVideoOutputGroupViewModel());

            // Create VideoCapture
            if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures", "VideoInput", "0"))
            {
                var vdeoCapture = new VideoCaptureGroupViewModel();
                VideoInputEabledViewModel = vdeoCapture.Parameters[ParameterKeyVideoInput] as BoolViewModel;
                VideoInputSourceViewModel = vdeoCapture.Parameters[ParameterKeyVideoInputSource] as ChoicesViewModel;
                GroupViewModels.Add(vdeoCapture);
            }


            // The power info group is added only when the PowerManager specification entry reads
            // true.
            var hasPowerManager = ResourceManager.GetValue<bool>("Product-GeneralSpecification", "PowerManager", false);
            if (hasPowerManager)
            {
                //Create Power info group
                var powerInfoGroupVm = new PowerInfoGroupViewModel(GroupKeyPowInfo);
                GroupViewModels.Add(powerInfoGroupVm);
            }


            ////Displays service tool function list
            var serviceToolLoggerGroupVm = new ServiceToolLoggerGroupViewModel(GroupKeyLogger);
            GroupViewModels.Add(serviceToolLoggerGroupVm);

            var serviceToolDatabaseMaintenanceGroupVm = new ServiceToolDatabaseMaintenanceGroupViewModel(GroupKeyDatabaseMaintenance);
            GroupViewModels.Add(serviceToolDatabaseMaintenanceGroupVm);


            // Configuration Import/Export
            var configurationImportExportGroupVm = new ConfigurationImportExportGroupViewModel();
            GroupViewModels.Add(configurationImportExportGroupVm);

            var upgradGroupVm = new UpgradeGroupViewModel("SystemUpgrade");
            GroupViewModels.Add(upgradGroupVm);

            //Fpga Upgrade
            var fpgaUpgradeGroup = new UpgradeFpgaGroupViewModel("SystemFpgaUpgrade");
            GroupViewModels.Add(fpgaUpgradeGroup);

            var resetGroupVm = new ResetGroupViewModel(GroupKeyPrestAndUserdefMaintenance);
            GroupViewModels.Add(resetGroupVm);


            // Open explore

            var explode = new OpenExploreGroupViewModel("Explorer");
            GroupViewModels.Add(explode);

            // Runs after every group is added, so initialization covers all of them, optional ones
            // included.
            InitializeParameters();
        }

        #endregion Protected Method

        #region Event Handler

        private void OnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            // Force-save is raised before the new index is stored; the index comes from the
            // DemoMode lookup, not from the event sender.
            SystemSettingManager.RaiseForceSaveModified();
            SystemSettingManager.Parameters[ParameterKeyDemoMode].Index = DemoMode.IsChecked ? 1 : 0;
        }

        protected override void OnIsActiveChanged()
        {
            foreach (var item in GroupViewModels)
            {
                // Every group takes on the page's activity before the base handler runs.
                item.IsActive = IsActive;
            }

            base.OnIsActiveChanged();
        }
        #endregion Event Handler
        #endregion Method
    }
}
