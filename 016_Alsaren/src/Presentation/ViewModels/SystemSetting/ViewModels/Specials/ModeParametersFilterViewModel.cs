/*
 * Runs the dialog for choosing which mode-parameter preset files to import from a source. It reads
 * preset file names of the form probe~category~application and builds a probe, category and
 * application tree from them. It shows selected and total counts in the title, and on Start passes
 * the chosen files and a probe-to-application map to the configuration transfer. The constructor
 * order matters: the transfer service is needed to load files, and SelectAllCommand must exist
 * before the initial select-all. The dialog opens with every application selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Services.SystemServices;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class ModeParametersFilterViewModel : ModalUiViewModel
    {
        #region public variables
        /// <summary>
        /// Filled once by InitProbePresets during construction; it stays empty if the source has no
        /// usable files.
        /// </summary>
        public ObservableCollection<ProbePresetViewModel> ProbePresets { get; private set; }

        /// <summary>
        /// Checked by default; checked means ImportMannerEnum.Cover and unchecked means Replace
        /// when the transfer starts.
        /// </summary>
        public BoolViewModel IsNeedClearLocalPresets { get; private set; }
        public ButtonCommand SelectAllCommand { get; private set; }
        public ButtonCommand StartCommand { get; private set; }
        public Command SelectProbeCommand { get; private set; }
        public Command SelectApplicationCommand { get; private set; }

        #region public properties

        /// <summary>
        /// Changed only through OnSelectProbe, which ignores disabled probes. It compares by
        /// reference, so only a different instance raises a change.
        /// </summary>
        public ProbePresetViewModel SelectedProbe
        {
            get { return _selectedProbe; }
            protected set
            {
                if (!ReferenceEquals(_selectedProbe, value))
                {
                    _selectedProbe = value;
                    RaisePropertyChanged(() => SelectedProbe);
                }
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }

            private set
            {
                if (!String.Equals(value, _title))
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }
        #endregion
        #endregion

        #region private variables
        /// <summary>
        /// Taken from the system setting manager in the constructor; it is used both to list preset
        /// files and to run the transfer.
        /// </summary>
        private readonly IConfigurationFileTransfer _fileTransfer;
        private readonly string _importSource;
        private readonly ConfigurationCategory _selectedCategory;
        private ProbePresetViewModel _selectedProbe;
        /// <summary>
        /// Number of application entries currently selected, recounted from the whole tree on each
        /// selection change.
        /// </summary>
        private int _selectedModeParaFileCount;
        /// <summary>
        /// Number of distinct file-name stems that passed the filters in InitProbePresets; it is
        /// fixed after construction.
        /// </summary>
        private int _totalModeParaFileCount;
        private string _title;
        #endregion

        #region constructors
        /// <summary>
        /// A null importSource and ConfigurationCategory.None are passed through unchanged to the
        /// transfer service.
        /// </summary>
        public ModeParametersFilterViewModel(string importSource = null, ConfigurationCategory selectedCategory = ConfigurationCategory.None)
        {
            _importSource = importSource;
            _selectedCategory = selectedCategory;
            StartCommand = new ButtonCommand("Start", OnStartTransfer)
            {
                Description = "Start",
                Icon = IconEnum.ADMIN_SELECTED
            };
            IsNeedClearLocalPresets = new BoolViewModel("IsNeedClearLocalPresets")
            {
                Description = "ClearLocalPresets",
                Icon = IconEnum.FILE_ITEM,
                IsChecked = true
            };
            // A null manager would throw here, before any preset is loaded.
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _fileTransfer = systemSettingManager.ConfigTransfer;
            SelectProbeCommand = new Command("SelectProbeCommand", OnSelectProbe);
            ProbePresets = new ObservableCollection<ProbePresetViewModel>();
            InitProbePresets();
            // Created after the tree is filled; it must exist before OnSelectAll below reads its
            // Description.
            SelectAllCommand = new ButtonCommand("SelectAll", OnSelectAll, OnSelectAllCanExcute, "SelectAll");
            SelectApplicationCommand = new Command("SelectApplication", OnSelectApplication);

            RaisePropertyChanged(() => ProbePresets);
            RaisePropertyChanged(() => SelectApplicationCommand);
            // The first probe becomes SelectedProbe only if it is enabled.
            if (ProbePresets.Count > 0)
            {
                OnSelectProbe(ProbePresets[0]);
            }
            // With the initial "SelectAll" label this selects every application, flips the label
            // to "UnSelect" and sets the title.
            OnSelectAll(null);
        }

        #endregion

        #region private methods

        /// <summary>
        /// The argument is ignored. The count walks every probe, category and application, so
        /// checking one box and then unchecking it returns to the previous number.
        /// </summary>
        private void OnSelectApplication(object obj)
        {
            var count = (from probe in ProbePresets
                         from category in probe.CategoryPresets
                         from application in category.ApplicationPresets
                         select application).Count(application => application.IsSelected);
            if (count != _selectedModeParaFileCount)
            {
                _selectedModeParaFileCount = count;
            }
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // With 3 of 5 selected this gives the translated "SelectInputPreset", a tab, then
            // "Selected : 3 , Total : 5".
            Title = String.Format(
                CultureInfo.InvariantCulture,
                "{0} \t{1} : {2} , {3} : {4}",
                TranslateHelper.Translate("SelectInputPreset"),
                TranslateHelper.Translate("Selected"),
                _selectedModeParaFileCount,
                TranslateHelper.Translate("Total"),
                _totalModeParaFileCount);
        }

        private void OnSelectProbe(object parameter)
        {
            // Anything that is not an enabled ProbePresetViewModel leaves the selection unchanged.
            var probePreset = parameter as ProbePresetViewModel;
            if (probePreset != null && probePreset.IsEnabled)
            {
                SelectedProbe = probePreset;
            }
        }

        private void OnSelectAll(object obj)
        {
            // The button's Description doubles as toggle state. "SelectAll" selects every
            // application and relabels to "UnSelect"; the next call clears them all and restores
            // "SelectAll". With no probes the label still flips.
            var selected = SelectAllCommand.Description == "SelectAll";
            if (ProbePresets != null && ProbePresets.Count > 0)
            {
                foreach (var probe in ProbePresets)
                {
                    foreach (var category in probe.CategoryPresets)
                    {
                        foreach (var app in category.ApplicationPresets)
                        {
                            app.IsSelected = selected;
                        }
                    }
                }
            }
            SelectAllCommand.Description = selected ? "UnSelect" : "SelectAll";
            SelectAllCommand.Icon = selected ? IconEnum.ADMIN_LOGIN_HOLDING : IconEnum.SELECTALL;
            OnSelectApplication(null);
        }
        private bool OnSelectAllCanExcute(object arg)
        {
            // Select-all is offered only when at least one probe was loaded.
            return ProbePresets.Count > 0;
        }
        /// <summary>
        /// Walks the tree for selected applications. Their files are appended to one flat list, and
        /// their ids are grouped under the probe's Description, with one key per probe however many
        /// applications it has.
        /// </summary>
        private void OnStartTransfer(object obj)
        {
            var presetConfigFiles = new List<string>();
            var probeAppMapping = new Dictionary<string, IList<string>>();

            foreach (var probe in ProbePresets)
            {
                foreach (var categoryPreset in probe.CategoryPresets)
                {
                    foreach (var app in categoryPreset.ApplicationPresets)
                    {
                        if (app.IsSelected)
                        {
                            presetConfigFiles.AddRange(app.ConfigFiles);
                            if (!probeAppMapping.ContainsKey(probe.Description))
                            {
                                probeAppMapping.Add(probe.Description, new List<string>());
                            }
                            probeAppMapping[probe.Description].Add(app.ApplicationId);
                        }
                    }
                }
            }
            var manner = IsNeedClearLocalPresets.IsChecked ? ImportMannerEnum.Cover : ImportMannerEnum.Replace;
            var isContainsSystemSettingOnly = false;
            var categories = Enum.GetValues(typeof(ConfigurationCategory));


            // Any selected category other than AppParam (the preset probe applications) allows the transfer even when no
            // preset is selected.
            foreach (ConfigurationCategory category in categories)
            {
                // A flags test. With AppParam alone the loop never sets the flag; with AppParam
                // plus any other member it does. The None member can never match, because anything
                // AND None is None.
                if ((_selectedCategory & category) != ConfigurationCategory.None)
                {
                    if (category != ConfigurationCategory.AppParam)
                    {
                        isContainsSystemSettingOnly = true;
                        break;
                    }
                }
            }
            // With nothing selected and only AppParam chosen, no transfer happens, but the
            // dialog still closes.
            if (probeAppMapping.Count > 0 || isContainsSystemSettingOnly)
            {
                _fileTransfer.TranformFilterConfiguration(_importSource, _selectedCategory, manner, presetConfigFiles, probeAppMapping);
            }
            OnSubmit(null);
        }

        /// <summary>
        /// Only files named as probe~category~application with a non-empty category that
        /// ProbeApplicationConfigurationManager reports as available are kept. Files sharing a stem
        /// are grouped under one application.
        /// </summary>
        private void InitProbePresets()
        {
            ProbePresets.Clear();
            FileInfo[] fileInfos;
            // A null or empty result leaves the tree empty and the total at 0.
            _fileTransfer.GetModeParameterPresetFiles(_importSource, out fileInfos);
            if (fileInfos == null || fileInfos.Length == 0)
            {
                return;
            }
            var filteredPresetFiles = new Dictionary<string, IList<FileInfo>>();
            foreach (var fileInfo in fileInfos)
            {
                // Only text before the first dot is kept, so "P1~Cat~App1.xml" and
                // "P1~Cat~App1.bin" share the stem "P1~Cat~App1" and become one entry with two
                // files.
                var strFileName = fileInfo.Name.Split('.')[0];
                var presetParams = strFileName.Split('~');
                if (presetParams.Length != 3 || string.IsNullOrEmpty(presetParams[1]))
                {
                    continue;
                }
                if (!ProbeApplicationConfigurationManager.Instance.CheckCategoryAvailable(presetParams[1]))
                {
                    continue;
                }
                if (!filteredPresetFiles.ContainsKey(strFileName))
                {
                    filteredPresetFiles.Add(strFileName, new List<FileInfo>());
                }
                filteredPresetFiles[strFileName].Add(fileInfo);
            }
            // Counted before the tree is built, from the filtered stems.
            _totalModeParaFileCount = filteredPresetFiles.Count;
            foreach (var preset in filteredPresetFiles)
            {
                var presetParams = preset.Key.Split('~');
                if (presetParams.Length == 3)
                {
                    UpdateProbePresets(presetParams, preset.Value);
                }
            }
        }

        /// <summary>
        /// Probes are matched by exact Description; the first file group for a new probe name
        /// creates it, and later ones merge into it.
        /// </summary>
        private void UpdateProbePresets(IList<string> presetParams, IList<FileInfo> configFiles)
        {
            var probePreset = ProbePresets.FirstOrDefault(x => x.Description == presetParams[0]);
            if (probePreset == null)
            {
                probePreset = new ProbePresetViewModel(presetParams[0]);
                ProbePresets.Add(probePreset);
            }
            probePreset.UpdateCategoryPresets(presetParams[1], presetParams[2], configFiles);
        }
        #endregion
    }
}
