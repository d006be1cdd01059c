/*
 * Backs a page for editing report layouts. The constructor loads the saved templates into
 * Templates, builds a default working copy and creates the fixed section view models. Every
 * replacement of the working copy runs UpdateSections, which rebuilds the user-defined section
 * view models, gives each section the new copy and re-sorts the list by Index. Commands create,
 * save, commit, delete or mark templates as default, and two methods copy template files between
 * the account folder and an outside folder. Sections must exist before the ReportTemplateInfo
 * setter runs, because UpdateSections reads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    /// <summary>
    /// Page view model for editing report layouts. ReportTemplateInfo is the working copy being
    /// edited; the entries in Templates hold their own copies, taken at Commit or SaveAs.
    /// </summary>
    public class ReportTemplatePageViewModel : BasePageViewModel, IReportTemplatePageViewModel
    {
        /// <summary>
        /// Per-account folder holding the user-defined template files; both export and import use
        /// it.
        /// </summary>
        private readonly string _userDefinedFileFolder;
        private const string JsonExtension = ".json";
        /// <summary>
        /// Besides ".json", these are the only extensions that ImportTemplates copies.
        /// </summary>
        private readonly IEnumerable<string> _imageExtensions = new List<string>
        {
            ".bmp", ".jpg", ".png", ".jpeg"
        };
        private readonly IReportTemplateManager _reportTemplateManager;
        private readonly IUIManager _uiManager;
        private ReportTemplateViewModel _selectedTemplate;
        private bool _showSeparator;
        private ReportTemplateInfo _reportTemplateInfo;
        private ObservableCollection<SectionViewModelBase> _sections;
        public ObservableCollection<ReportTemplateViewModel> Templates { get; private set; }

        public ReportTemplateViewModel SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    // Edits go to a clone, so changing sections or flags does not alter the listed
                    // template until Commit stores a copy of the edits back on it.
                    ReportTemplateInfo = _selectedTemplate?.ReportTemplateInfo.Clone();
                    OnPropertyChanged(() => SelectedTemplate);
                }
            }
        }

        public ReportTemplateInfo ReportTemplateInfo
        {
            get { return _reportTemplateInfo; }
            set
            {
                if (value != _reportTemplateInfo)
                {
                    // The backing fields are set directly, so the flag setters do not write their
                    // values back onto the new copy.
                    _reportTemplateInfo = value;
                    UpdateSections();
                    _showSeparator = _reportTemplateInfo?.ShowSeparator ?? true;
                    _showGreyBackgroud = _reportTemplateInfo?.ShowSectionTitleBackground ?? true;
                    OnPropertyChanged(() => ReportTemplateInfo);
                    OnPropertyChanged(() => ShowSeparator);
                    OnPropertyChanged(() => ShowGreyBackgroud);
                }
            }
        }

        public bool ShowSeparator
        {
            get { return _showSeparator; }
            set
            {
                if (_showSeparator != value)
                {
                    _showSeparator = value;
                    // _reportTemplateInfo is never null after construction, because the
                    // constructor builds a default and UpdateSections replaces a null copy before
                    // this can run.
                    _reportTemplateInfo.ShowSeparator = value;
                    OnPropertyChanged(() => ShowSeparator);
                    // Bindings on ReportTemplateInfo are told to refresh, since the copy has
                    // changed in place.
                    OnPropertyChanged(() => ReportTemplateInfo);
                }
            }
        }

        private bool _showGreyBackgroud;

        public bool ShowGreyBackgroud
        {
            get { return _showGreyBackgroud; }
            set
            {
                if (value != _showGreyBackgroud)
                {
                    _showGreyBackgroud = value;
                    // Works like ShowSeparator, but for the section-title background flag.
                    _reportTemplateInfo.ShowSectionTitleBackground = value;
                    OnPropertyChanged(() => ShowGreyBackgroud);
                    OnPropertyChanged(() => ReportTemplateInfo);
                }
            }
        }

        public ButtonCommand SetDefaultTemplateCommand { get; }

        public ObservableCollection<SectionViewModelBase> Sections
        {
            get { return _sections; }
            private set
            {
                if (_sections != value)
                {
                    _sections = value;
                    OnPropertyChanged(() => Sections);
                }
            }
        }

        public ButtonCommand AddNewSectionCommand { get; }

        public ButtonCommand CreateNewTemplateCommand { get; }

        public ButtonCommand SaveAsCommand { get; }

        public ButtonCommand CommitCommand { get; }

        public ICommand DeleteTemplateCommand { get; }

        public ReportTemplatePageViewModel()
        {
            // The flags start true, matching the defaults that CreateNewTemplate writes.
            _showSeparator = true;
            _showGreyBackgroud = true;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _reportTemplateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // For example, an account folder "A" gives the path "A/ReportTemplate".
            _userDefinedFileFolder = Path.Combine(platformManager.AccountIdFolder, "ReportTemplate");
            Templates =
                new ObservableCollection<ReportTemplateViewModel>(
                    _reportTemplateManager.GetAllTemplates().Select(t => new ReportTemplateViewModel(t)));
            // Sets _reportTemplateInfo directly without going through UpdateSections, which could
            // not run yet because Sections is still null.
            CreateNewTemplate();
            // These indexes, 2 to 6, line up with the sections CreateNewTemplate adds. The
            // signature section gets index 7, after the last default section.
            Sections = new ObservableCollection<SectionViewModelBase>
            {
                new TitleSectionViewModel(_reportTemplateInfo),
                new PatientInfoSectionViewModel(_reportTemplateInfo),
                new ImageSectionViewModel(_reportTemplateInfo, "Images", 2, "SectionNotes.Image", ReportSectionType.Image),
                new ImageSectionViewModel(_reportTemplateInfo, "OBGraph", 3, "SectionNotes.OBGraph", ReportSectionType.OBGraph),
                new ImageSectionViewModel(_reportTemplateInfo, "Measurementworksheet", 4, "SectionNotes.Measurementworksheet", ReportSectionType.Worksheet),
                new TextSectionViewModel(_reportTemplateInfo,"Description", 5, "SectionNotes.Description", ReportSectionType.Description),
                new TextSectionViewModel(_reportTemplateInfo, "Summaries", 6, "SectionNotes.Summaries", ReportSectionType.Summary),
                new DigitalSignatureSectionViewModel(7, _reportTemplateInfo),
            };
            foreach (var section in Sections)
            {
                // Any change a section makes to the template is passed on as a ReportTemplateInfo
                // change notification.
                section.ReportTemplateInfoUpdated += OnReportTemplateInfoUpdated;
            }
            SetDefaultTemplateCommand = new ButtonCommand(SetDefaultTemplate, "SetDefault");
            AddNewSectionCommand = new ButtonCommand(AddNewSection, "AddEmptySection");
            CreateNewTemplateCommand = new ButtonCommand(CreateNewTemplate, "New");
            SaveAsCommand = new ButtonCommand(SaveAs, "SaveAs");
            CommitCommand = new ButtonCommand(Commit, "Commit");
            DeleteTemplateCommand = new RelayCommand(DeleteTemplate);
        }

        private void DeleteTemplate(object template)
        {
            if (template is ReportTemplateViewModel vm)
            {
                // The stored template is removed through the manager first, and then its entry is
                // taken out of the list.
                vm.Delete();
                Templates.Remove(vm);
            }
        }

        private void UpdateSections()
        {
            // This covers the null working copy left by clearing the selection.
            if (_reportTemplateInfo == null)
            {
                CreateNewTemplate();
            }
            // The query is lazy, so its later uses filter the current Sections again.
            var userDefinedSections = Sections.Where(s => s.SectionType == ReportSectionType.UserDefined);
            foreach (var section in userDefinedSections)
            {
                // Handlers are detached from the old user-defined sections before they are
                // dropped, so the dropped objects no longer raise updates.
                section.ReportTemplateInfoUpdated -= OnReportTemplateInfoUpdated;
            }
            // Only the fixed sections are kept. User-defined sections are rebuilt below from the
            // new copy's own UserDefined entries, keeping their names and indexes.
            var list = Sections.Except(userDefinedSections).ToList();
            var sections = _reportTemplateInfo.Sections.Where(s => s.SectionType == ReportSectionType.UserDefined)
                .Select(reportSection =>
                    new TextSectionViewModel(_reportTemplateInfo, reportSection.Name, reportSection.Index,
                        "SectionNotes.Empty", ReportSectionType.UserDefined)).ToList();
            foreach (var section in sections)
            {
                section.ReportTemplateInfoUpdated += OnReportTemplateInfoUpdated;
            }
            list.AddRange(sections);
            foreach (var section in list)
            {
                // Every kept or rebuilt section is pointed at the new working copy.
                section.Update(_reportTemplateInfo);
            }

            // First throws if no section in the list has the DigitalSignature type.
            var signatureSection = list.First(s => s.SectionType == ReportSectionType.DigitalSignature);
            var em = _reportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == ReportSectionType.DigitalSignature);
            if (em == null)
            {
                // The default template has no signature entry, so the signature goes last. For
                // example, 8 fixed plus 2 user sections gives a count of 10 and index 9.
                signatureSection.Index = list.Count - 1;
            }
            else
            {
                signatureSection.Index = em.Index;
            }
            // The list is replaced rather than edited, so the Sections setter raises its change.
            // OrderBy is stable, so sections with equal Index keep their list order.
            Sections = new ObservableCollection<SectionViewModelBase>(list.OrderBy(s => s.Index));
        }

        public void ExportTemplates(string folder)
        {
            // When the target folder does not exist, nothing is copied and no message is shown.
            if (Directory.Exists(folder))
            {
                try
                {
                    // The target subfolder name carries today's date. For example, an export on
                    // the 5th of a month gives a "..._yyyyMMdd" name with that day as "05".
                    var newFolder = Path.Combine(folder, $"CustomizedReportTemplates_{DateTime.Now:yyyyMMdd}");
                    DirectoryHelper.CopyDirectoryConent(_userDefinedFileFolder, newFolder);
                    _uiManager.ShowHintMessage("ExportSuccess");
                }
                catch (Exception ex)
                {
                    _uiManager.ShowHintMessage("ExportFailed");
                    Logger.WriteLineError(string.Format("ExportUserdefinedReportTemplates failed:{0}", ex));
                }
            }
        }

        public void ImportTemplates(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    if (!Directory.Exists(_userDefinedFileFolder))
                    {
                        Directory.CreateDirectory(_userDefinedFileFolder);
                    }
                    var directoryInfo = new DirectoryInfo(folder);
                    // Only the top level of the folder is checked. The match with ".json" is an
                    // exact string comparison, so the case of the extension matters.
                    if (!directoryInfo.GetFiles().Any(f => f.Extension == JsonExtension))
                    {
                        _uiManager.ShowMessageBox("Warning", "ReportTemplateFileNotFound", MessageBoxButtonEnum.Ok);
                        return;
                    }
                    var validTypes = new List<string>(_imageExtensions) {JsonExtension};
                    // Files with other extensions in the source folder are not copied.
                    DirectoryHelper.CopyDirectoryConent(folder, _userDefinedFileFolder, validTypes);
                    _uiManager.ShowHintMessage("ImportSuccess");
                }
            }
            catch (Exception ex)
            {
                // A failure at any step, including creating the account folder, ends here.
                _uiManager.ShowHintMessage("ImportFailed");
                Logger.WriteLineError(string.Format("ImportUserdefinedReportTemplates failed:{0}", ex));
            }
        }

        private void OnReportTemplateInfoUpdated(object sender, EventArgs e)
        {
            // Raises only the change notification, because the section has already changed the
            // shared working copy itself.
            OnPropertyChanged(() => ReportTemplateInfo);
        }

        private void CreateNewTemplate()
        {
            // Replaces the field without any notification or section update; callers raise these
            // themselves.
            _reportTemplateInfo = new ReportTemplateInfo
            {
                ShowSeparator = true,
                ShowSectionTitleBackground = true
            };
            // Seven sections are added, with indexes 0 to 6. No signature entry is added, so
            // UpdateSections places the signature section last.
            _reportTemplateInfo.Sections.Add(new ReportTitleSection { Index = 0, Name = "Title" });
            _reportTemplateInfo.Sections.Add(new PatientInfoSection { Index = 1, Name = "PatientInformation", DisplayColumns = 2 });
            _reportTemplateInfo.Sections.Add(new ReportSection
            {
                DisplayType = DisplayType.Image,
                Index = 2,
                SectionType = ReportSectionType.Image,
                Name = "Images"
            });
            _reportTemplateInfo.Sections.Add(new ReportSection
            {
                DisplayType = DisplayType.Image,
                Index = 3,
                SectionType = ReportSectionType.OBGraph,
                Name = "OBGraph"
            });
            _reportTemplateInfo.Sections.Add(new ReportSection
            {
                DisplayType = DisplayType.Image,
                Index = 4,
                SectionType = ReportSectionType.Worksheet,
                Name = "Measurementworksheet"
            });
            _reportTemplateInfo.Sections.Add(new ReportSection
            {
                DisplayType = DisplayType.Text,
                Index = 5,
                SectionType = ReportSectionType.Description,
                Name = "Description"
            });
            _reportTemplateInfo.Sections.Add(new ReportSection
            {
                DisplayType = DisplayType.Text,
                Index = 6,
                SectionType = ReportSectionType.Summary,
                Name = "Summaries"
            });
        }

        protected override void OnClosedRequest()
        {
            base.OnClosedRequest();
            foreach (var section in Sections)
            {
                // Handlers are detached before each section is disposed, so a disposed section
                // cannot trigger notifications.
                section.ReportTemplateInfoUpdated -= OnReportTemplateInfoUpdated;
                section.Dispose();
            }
        }

        private void Commit(object obj)
        {
            if (_selectedTemplate == null)
            {
                return;
            }
            // Non-custom templates cannot be overwritten; the user is only told so.
            if (SelectedTemplate.IsCustom)
            {
                // The list entry gets a copy of the working copy, so later edits do not change
                // that entry until the next Commit.
                SelectedTemplate.ReportTemplateInfo = _reportTemplateInfo.Clone();
                // The working copy itself is saved, not the clone held by the list entry.
                _reportTemplateManager.SaveReportTemplate(_reportTemplateInfo);
                _uiManager.ShowHintMessage("SaveSuccess");
            }
            else
            {
                _uiManager.ShowHintMessage("CannotUpdateDeafultReportTemplate");
            }
        }

        /// <summary>
        /// The save-as dialog renames and saves the working copy itself; on Submit a copy of
        /// it is added to the list.
        /// </summary>
        private async void SaveAs(object obj)
        {
            // The dialog receives the working copy itself. Its Name setter writes to this object
            // at once, so a name typed before cancelling stays on the working copy.
            var viewModel = new ReportTemplateSaveAsPageViewModel(_reportTemplateInfo);
            await _uiManager.ShowPageAsync<IReportTemplateSaveAsPageViewModel>(viewModel, false, true);
            if (viewModel.Result == ModalPageResult.Submit)
            {
                _uiManager.ShowHintMessage("SaveSuccess");
                // The Submit path of the dialog has already set IsCustom, so the new entry reads
                // as custom.
                Templates.Add(new ReportTemplateViewModel(_reportTemplateInfo.Clone()));
            }
        }

        private void CreateNewTemplate(object obj)
        {
            // The field is set directly so that the SelectedTemplate setter does not clone or
            // replace the working copy.
            _selectedTemplate = null;
            OnPropertyChanged(() => SelectedTemplate);
            CreateNewTemplate();
            _showSeparator = true;
            _showGreyBackgroud = true;
            // Runs with a non-null copy, so it only rebuilds and re-sorts the sections.
            UpdateSections();
            OnPropertyChanged(() => ReportTemplateInfo);
            OnPropertyChanged(() => ShowSeparator);
            OnPropertyChanged(() => ShowGreyBackgroud);
        }

        private void AddNewSection(object obj)
        {
            // This check comes before the add, because afterwards the new section would be last.
            var isLast = Sections.Last() is DigitalSignatureSectionViewModel;
            // The new index is the count before the add. For example, with 8 sections the new one
            // gets index 8.
            var section = new TextSectionViewModel(_reportTemplateInfo, "SectionNameTBD", Sections.Count, "SectionNotes.Empty", ReportSectionType.UserDefined);
            section.ReportTemplateInfoUpdated +=  OnReportTemplateInfoUpdated;
            Sections.Add(section);
            if (isLast)
            {
                // When the signature section was last, the new section's MoveUpCommand is run;
                // otherwise only the ReportTemplateInfo change is raised.
                section.MoveUpCommand.Execute(this);
            }
            else
            {
                OnPropertyChanged(() => ReportTemplateInfo);
            }
        }

        private void SetDefaultTemplate(object o)
        {
            if (_selectedTemplate != null)
            {
                // The manager receives only the template's name; nothing happens when no template
                // is selected.
                _reportTemplateManager.SetDefaultReportTemplate(_selectedTemplate.Name);
            }
        }
    }
}
