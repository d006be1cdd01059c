/*
 * Edits the report for one exam record: it loads a report editor from the report manager, builds
 * section view models over that editor's shared report data, and turns their current values back
 * into a ReportInfo for saving, caching or uploading. The constructor subscribes to the diagnosis
 * term manager, creates the commands and can start initialization without awaiting it. The section
 * view models stay null until InitializeAsync has finished, so saving, committing and closing all
 * depend on it having run. Diagnosis terms picked on the term page are appended to the description
 * and summary text. A template change refreshes the template info and the gestational age fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;
using SectionType = Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections.ReportSectionType;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using PatientInfoSectionViewModel = Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section.PatientInfoSectionViewModel;
using PatientInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.PatientInfo;
using GenderType = Alsaren.vCloud.Protocol.Infrastructures.GenderType;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    /// <summary>
    /// Fills the base class's ReportTemplateInfo and re-initializes its ReportViewModel from this
    /// editor whenever a report is prepared.
    /// </summary>
    public class ReportEditorPageViewModel : ReportPageViewModelBase,IReportEditorPageViewModel
    {
        #region Private member variables
        private readonly IUIManager _uiManager;
        private readonly IReportManager _reportManager;
        private readonly ISystemManager _systemManager;
        /// <summary>
        /// Existing report passed to the constructor, or null for a new report. Its Id and
        /// CreateTime are reused when building a ReportInfo, and it replaces the ReportInfo the
        /// editor loads.
        /// </summary>
        private readonly ReportInfo _reportInfo;
        private readonly ExamRecord _examRecord;
        /// <summary>
        /// Assigned only in InitializeAsync. It owns the ReportData that every section view model
        /// wraps, and it does the save and cache work.
        /// </summary>
        private ReportEditor _reportEditor;
        /// <summary>
        /// Held so that Dispose can remove the same handlers the constructor added.
        /// </summary>
        private readonly IDiagnosisTermManager _termManager;

        #endregion

        #region Public properties
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                // Skips the change notification when the value is the same.
                if (_title == value) return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public ExamRecord Record => _examRecord;

        /// <summary>
        /// These sections stay null until InitializeAsync runs, and are then all built over the
        /// same ReportData instance.
        /// </summary>
        public ReportTitleSectionViewModel ReportTitleSection { get; private set; }
        public PatientInfoSectionViewModel PatientInfoSection { get; private set; }
        public ReportPatientInfoViewModel PatientInfoViewModel { get; private set; }
        public ReportTemplateSectionViewModel ReportTemplateSection { get; private set; }
        public DescriptionSectionViewModel DescriptionSection { get; private set; }
        public SummarySectionViewModel SummarySection { get; private set; }
        /// <summary>
        /// The summary as the report summary view (with its dictation) takes it: its value is SummarySection's text.
        /// </summary>
        public Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.TermTextViewModel SummaryText { get; private set; }
        public ReportImageTabControlViewModel ImagesSection { get; private set; }
        #region Private members
        /// <summary>
        /// True for a report with no stored copy. Save and SaveAs clear it, and OnClosedRequest
        /// checks it to decide whether to cache the unsaved content.
        /// </summary>
        private bool _isNew;

        #endregion

        #region Public properties

        public ICommand PreviewCommand { get; private set; }

        public ICommand SelectImagesCommand { get; private set; }

        public ICommand SelectTermsCommand { get; private set; }

        public TermsViewModel TermDiagnose { get; private set; }
      
        public ICommand CommitCommand { get; private set; }
       
        public ICommand SaveCommand { get; private set; }

      

        public bool OpenInDisplayWindow { get; set; }

        

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// Work from ProcessSelectedRemoteImages is added to this executor rather than run on the
        /// caller.
        /// </summary>
        private readonly SequenceExecutor<object> _sequenceExecutor = new SequenceExecutor<object>("ProcessSelectedRemoteImagesQueue");

        /// <summary>
        /// A null reportInfo marks the report as new. With needInitialize false the sections remain
        /// unbuilt until the caller awaits InitializeAsync. With true, Initialize starts but is not
        /// awaited, so the constructor can return before the sections exist.
        /// </summary>
        public ReportEditorPageViewModel(ExamRecord examRecord, ReportInfo reportInfo = null, bool needInitialize=true)
        {
            _isNew = reportInfo == null;
            _reportInfo = reportInfo;
            Title = examRecord?.PatientName;
            _examRecord = examRecord;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _reportManager = AppManager.Instance.GetManager<IReportManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            // Handlers on the shared term manager; the manager keeps a reference to this instance
            // through them until Dispose removes them.
            _termManager.SelectedTemplateChanged += OnSelectedTemplateChanged;
            _termManager.SelectTermCompleted += OnSelectTermCompleted;

            PreviewCommand = new ButtonCommand(Preview, "Preview");
            SelectImagesCommand = new RelayCommand(OnShowSelectImage);
            // The term command passes its parameter on to OnShowSelectTerm, which compares its
            // text with "Description".
            SelectTermsCommand = new ButtonCommand(OnShowSelectTerm, "");
            CommitCommand = new ButtonCommand(Commit, "Commit");
            SaveCommand = new ButtonCommand(Save, "Save");
            if (needInitialize)
            {
                Initialize();
            }
            // Runs once Initialize has started, not once it has finished, since Initialize is
            // async void.
            DeleteTemplateFiles();
        }

        /// <summary>
        /// Deletes each file directly inside the account's Temp folder. Subfolders are left in
        /// place, and nothing happens when the folder does not exist.
        /// </summary>
        private void DeleteTemplateFiles()
        {
            var folderPath = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "Temp");              
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo folder = new DirectoryInfo(folderPath);
                foreach (FileInfo file in folder.GetFiles())
                {                 
                    FileHelper.DeleteFile(file.FullName);
                }
            }
        }

        #endregion
        /// <summary>
        /// Keeps IsBusy true for the whole of InitializeAsync and logs any exception rather than
        /// letting it escape this async void method.
        /// </summary>
        private async void Initialize()
        {
            try
            {
                IsBusy = true;
                await InitializeAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Initialize report editor ex:{ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the editor for the exam record's Id and then builds the sections.
        /// ReportTemplateSection is built before PatientInfoSection because the patient section
        /// takes its HasUserDefinedGestationalAge flag.
        /// </summary>
        public async Task InitializeAsync()
        {
            _reportEditor = await AppManager.Instance.GetManager<IReportManager>().InitializeReportEditor(_examRecord.Id);
            if (_reportInfo != null)
            {
                // Done before any section is built, so the sections read the passed report instead
                // of the one that was loaded.
                _reportEditor.ReportData.ReportInfo = _reportInfo;
            }
            ReportTemplateSection = new ReportTemplateSectionViewModel(_reportEditor.ReportData);
            ReportTitleSection = new ReportTitleSectionViewModel(_reportEditor.ReportData);
            PatientInfoSection = new PatientInfoSectionViewModel(_reportEditor.ReportData, ReportTemplateSection.HasUserDefinedGestationalAge);
            DescriptionSection = new DescriptionSectionViewModel(_reportEditor.ReportData);
            SummarySection = new SummarySectionViewModel(_reportEditor.ReportData);
            // Wraps SummarySection under a ReportSummary element so the summary view edits the
            // same text.
            SummaryText = new Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.TermTextViewModel(
                new Alsaren.vCloud.Report.Models.Element { Tag = Alsaren.vCloud.Report.Interfaces.ElementTag.ReportSummary }, SummarySection);
            ImagesSection = new ReportImageTabControlViewModel(_reportEditor.ReportData);
            TermDiagnose = new TermsViewViewModel();
            PatientInfoViewModel = new ReportPatientInfoViewModel(_reportInfo);
            // Called once the template section exists, so ReportTemplateInfo and the default title
            // are set before views read them.
            UpdateReportTemplateInfo();
            // Raised because the sections were created after the view may have bound to their
            // earlier null values.
            this.OnPropertyChanged(() => ReportTitleSection);
            this.OnPropertyChanged(() => ReportTemplateSection);
            this.OnPropertyChanged(() => PatientInfoSection);
            this.OnPropertyChanged(() => DescriptionSection);
            this.OnPropertyChanged(() => SummarySection);
            this.OnPropertyChanged(() => SummaryText);
            this.OnPropertyChanged(() => ImagesSection);
            this.OnPropertyChanged(() => TermDiagnose);
            // Attached only after the sections exist; the template handler is detached again in
            // OnClosedRequest.
            ImagesSection.RemoteImages.PropertyChanged += RemoteImages_PropertyChanged;
            ReportTemplateSection.PropertyChanged += ReportTemplateSection_PropertyChanged;
        }

    
        #region Private member methods

        /// <summary>
        /// Copies the remote image list's busy state onto this page, so the page's busy indicator
        /// also covers image loading.
        /// </summary>
        private void RemoteImages_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                IsBusy = ImagesSection.RemoteImages.IsBusy;
            }
        }

        /// <summary>
        /// Stops without a message if GetReportInfo returned null, since the error is already
        /// logged. Clearing _isNew before OnClosedRequest stops the close step from also caching
        /// the report.
        /// </summary>
        private void Save(object args)
        {
            var reportInfo = GetReportInfo();
            if (reportInfo == null)
            {
                return;
            }
            _reportEditor.Save(reportInfo);
            _uiManager.ShowHintMessage("SaveSuccess");
            _isNew = false;
            OnClosedRequest();
        }

        /// <summary>
        /// Writes nothing itself: it shows the hint, clears _isNew so that closing does not cache,
        /// and cleans the editor's report cache for the given record.
        /// </summary>
        public void SaveAs(string recordId)
        {
            _uiManager.ShowHintMessage("ReportSaved");
            _isNew = false;
            _reportEditor.CleanReportCache(recordId);
        } 

        /// <summary>
        /// The queued delegate ignores its state argument (passed as null) and returns true.
        /// </summary>
        public void ProcessSelectedRemoteImages()
        {
            _sequenceExecutor.Add((o) =>
            {
                ReportViewModel.ProcessSelectedRemoteImages();
                return true;
            }, null);
        }

        /// <summary>
        /// Each term is followed by a line break and the end is trimmed: Descriptions ["A","B"]
        /// give "A\r\nB". Existing text "X" becomes "X\r\nA\r\nB", while empty or whitespace-only
        /// text is replaced. Summaries are merged the same way. An empty selection on top of
        /// existing "X" leaves "X\r\n".
        /// </summary>
        private void OnSelectTermCompleted(object sender, Client.Shared.Managers.DiagnosisTerm.Args.TermSelectedArgs e)
        {
            var descriptions = new StringBuilder();
            var summarys = new StringBuilder();
            foreach (var term in e.Descriptions)
            {
                descriptions.Append(term).Append("\r\n");
            }
            foreach (var term in e.Summarys)
            {
                summarys.Append(term).Append("\r\n");
            }
            var newDescription = descriptions.ToString().TrimEnd();
            var oldString = DescriptionSection.Text;
            DescriptionSection.Text = string.IsNullOrWhiteSpace(oldString) ? newDescription : $"{oldString}\r\n{newDescription}";
           
            var newSummary = summarys.ToString().TrimEnd();
            var oldSummary = SummarySection.Text;
            SummarySection.Text = string.IsNullOrWhiteSpace(oldSummary) ? newSummary : $"{oldSummary}\r\n{newSummary}";
        }

        /// <summary>
        /// Calls PrepareReport first so that ReportViewModel's image, OB graph, worksheet and
        /// signature data match the current template. A missing age item gives 0. A non-numeric age
        /// or a missing exam date item throws, and any exception is logged and turned into a null
        /// return.
        /// </summary>
        private ReportInfo GetReportInfo()
        {
            try
            {
                PrepareReport();
                var ageItem = PatientInfoSection.PatientInfos.FirstOrDefault(i => i.PatientInfoType == PatientInfoType.Age);
                var age = ageItem == null ? 0 : Convert.ToInt32(ageItem.GetValue());
                var examDateItem = PatientInfoSection.PatientInfos.FirstOrDefault(i => i.PatientInfoType == PatientInfoType.ExamDate);

                // Keeps the existing Id and CreateTime for a stored report and generates new ones
                // otherwise. CreateUserId always comes from the editor's ReportData.
                var report = new ReportInfo
                {
                    Id = _reportInfo == null ? IdHelper.Generate<string>() : _reportInfo.Id,
                    Title = ReportTitleSection.SelectedTitle,
                    RecordId = _examRecord.Id,
                    TerminalName = _examRecord.TerminalDescription,
                    ExamId = _examRecord.ExamId,
                    AccessionNumber = _examRecord.AccessionNumber,
                    Age = age,
                    PatientInfo = GetPatientInfo(),
                    OperatorPhysician = GetPatientInfoValue(PatientInfoType.Operator),
                    PerformingPhysician = GetPatientInfoValue(PatientInfoType.PerfPhysician),
                    ReferringPhysician = GetPatientInfoValue(PatientInfoType.RefPhysician),
                    ExamDate = (DateTime)examDateItem.GetValue(),
                    UpdateTime = DateTime.Now,
                    CreateTime = _reportInfo?.CreateTime ?? DateTime.Now,
                    Descriptions = DescriptionSection.Text,
                    Summaries = SummarySection.Text,
                    Images = ReportViewModel.ImageSectionData.ToList(),
                    CreateUserId = _reportEditor.ReportData.ReportInfo.CreateUserId
                };

                // The template name is recorded only when the login source is PersonalComputer.
                if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource == Protocol.Infrastructures.LoginSource.PersonalComputer)
                {
                    report.Template = ReportTemplateSection.SelectedTemplate.Name;
                }

                // The list starts with the section images, followed by the OB graph data and then
                // the worksheet data.
                report.Images.AddRange(ReportViewModel.OBGraphSectionData);
                report.Images.AddRange(ReportViewModel.WorksheetSectionData);

                report.DigitalSignature = ReportViewModel.DigitalSignatueSource;

                return report;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get report info error: {e}");
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string both when no item of that type exists and when its value is
        /// null; otherwise it returns the value's ToString.
        /// </summary>
        private string GetPatientInfoValue(PatientInfoType patientInfoType)
        {
            var item = PatientInfoSection.PatientInfos.FirstOrDefault(i => i.PatientInfoType == patientInfoType);
            if (item == null) return string.Empty;
            return item.GetValue()==null ? string.Empty : item.GetValue().ToString();
        }

        /// <summary>
        /// Writes gender and gestational age from the patient info section into the editor
        /// ReportData's PatientInfo and returns that same object.
        /// </summary>
        public PatientInfo GetPatientInfo()
        {
            var patientInfo = _reportEditor.ReportData.ReportInfo.PatientInfo;
            if (PatientInfoSection.PatientInfos.FirstOrDefault(i => i.PatientInfoType == PatientInfoType.Gender) is GenderPatientInfoViewModel gender)
            {
                // Unassigned becomes null, Male becomes true and any other value becomes false.
                patientInfo.IsMale = gender.Value == GenderType.Unassigned
                    ? (bool?)null
                    : gender.Value == GenderType.Male;
            }

            // Gestational age is stored in days, as weeks times 7 plus days: 12 weeks 3 days gives
            // 87. A missing week counts as 0 and a missing day adds nothing. This applies only
            // when OB info exists and the template has user-defined gestational age.
            if (patientInfo.PatientObInfo != null && ReportTemplateSection.HasUserDefinedGestationalAge)
            {
                patientInfo.PatientObInfo.GestationalAge = PatientInfoSection.GestationalAgeWeek.Value == null
                    ? 0
                    : PatientInfoSection.GestationalAgeWeek.Value * 7;
                if (PatientInfoSection.GestationalAgeDay.Value != null)
                {
                    patientInfo.PatientObInfo.GestationalAge = patientInfo.PatientObInfo.GestationalAge + PatientInfoSection.GestationalAgeDay.Value;
                }
            }

            return patientInfo;
        }

        /// <summary>
        /// On a template switch it refreshes ReportTemplateInfo and tells the patient section
        /// whether the gestational age fields apply.
        /// </summary>
        private void ReportTemplateSection_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedTemplate")
            {
                UpdateReportTemplateInfo();
                PatientInfoSection.UpdateGestationalAge(ReportTemplateSection.HasUserDefinedGestationalAge);
            }
        }

        /// <summary>
        /// Prepares the report, asks for confirmation when there are no images, and on a PC shows
        /// the auto-finish settings page unless "NoLongerShownSettingPage" is set. It then uploads
        /// the report for the selected exam ids and closes. Exceptions are logged and the page
        /// stays open.
        /// </summary>
        private async void Commit(object o)
        {
            try
            {
                PrepareReport();
                // The message box is shown only when there are no section images; answering No
                // returns with the page still open.
                if (!ReportViewModel.ImageSectionData.Any() && !await ConfirmWithMessageBox(TranslateHelper.Translate("ContinueWithoutImageConfirmation")))
                    return;
                if (AppManager.Instance.GetManager<IPlatformManager>().OSType == OSType.PC && !_systemManager.GetValue<bool>("NoLongerShownSettingPage", false))
                {
                    await _uiManager.ShowPageAsync<IAutoFinishRecordSettingViewModel>(new AutoFinishRecordSettingViewModel(), false, true);
                }
                var exams = ReportViewModel.SelectedExamDatas.Select(d => d.Id).ToList();
                var report = GetReportInfo();
                _reportManager.ReportUploader.Upload(exams, report);
                OnClosedRequest();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"OnUploadExecute exception: {e}");
            }
        }

        /// <summary>
        /// Shows a YesNo box titled with the translated "Warning" and returns true only for Yes.
        /// </summary>
        private async Task<bool> ConfirmWithMessageBox(string message)
        {
            var warning = TranslateHelper.Translate("Warning");
            var result = await _uiManager.ShowMessageBoxAsync(warning, message, MessageBoxButtonEnum.YesNo);
            return result == MessageBoxResult.Yes;
        }

        /// <summary>
        /// The parameter is an optional bool: null means false, and a non-bool value throws on the
        /// cast. The preview gets this editor so it can read the report from it.
        /// </summary>
        public async void Preview(object o)
        {
            var previewWindow = new PreviewReportPageViewModel(this, (bool?)o ?? false);
            await _uiManager.ShowPageAsync<IPreviewReportPageViewModel>(previewWindow, false, true);
        }

        /// <summary>
        /// The selection page is given ImagesSection itself, so choices made there act on the
        /// editor's own image section.
        /// </summary>
        private async void OnShowSelectImage()
        {
            await _uiManager.ShowPageAsync<ISelectReportImagesPageViewModel>(ImagesSection, false, true);
        }
        /// <summary>
        /// Clears earlier selections and sets IsDescription from the parameter before showing the
        /// term page. Picked terms arrive through the manager's SelectTermCompleted event, which
        /// OnSelectTermCompleted handles.
        /// </summary>
        private async void OnShowSelectTerm(object o)
        {
            var termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            termManager.ClearSelectTermItems();
            termManager.IsDescription = o.ToString().Equals("Description");
            await _uiManager.ShowPageAsync<ITermCarouselPageViewModel>(TermDiagnose, false, true);
        }

        /// <summary>
        /// Re-initializes the base ReportViewModel with the current template info and this editor.
        /// Save, Commit and close use the default of not downloading remote images.
        /// </summary>
        public void PrepareReport(bool downloadRemoteImages = false)
        {
            ReportViewModel.Initialize(ReportTemplateInfo, this, downloadRemoteImages);
        }

        /// <summary>
        /// Copies the selected template into ReportTemplateInfo. If the template's title section
        /// has a Title entry with an empty value, that value becomes the exam record's organization
        /// description; a non-empty value is kept.
        /// </summary>
        private void UpdateReportTemplateInfo()
        {
            if (ReportTemplateSection?.SelectedTemplate != null)
            {
                ReportTemplateInfo = ReportTemplateSection.SelectedTemplate;
                this.OnPropertyChanged(() => ReportTemplateInfo);
                if (ReportTemplateInfo.Sections.FirstOrDefault(s => s.SectionType == SectionType.ReportTitle) is ReportTitleSection titleSection)
                {
                    var title = titleSection.ReportTitels.FirstOrDefault(t => t.ReportTitleType == ReportTitleType.Title);
                    if (title != null && string.IsNullOrEmpty(title.Value))
                    {
                        title.Value = _examRecord.OrgnizationDescription;
                    }
                }
            }
        }

        #endregion

        #region Private member event handler

        /// <summary>
        /// Rebuilds the term categories from the manager's selected template and selects the first
        /// one, or null when there are none. A null template leaves the current categories
        /// unchanged.
        /// </summary>
        private void OnSelectedTemplateChanged(object sender, EventArgs e)
        {
            var manager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            if (manager.SelectedTemplate != null)
            {
                TermDiagnose.TermTemplate.Categories.Clear();
                foreach (var category in manager.SelectedTemplate.Categories)
                {
                    TermDiagnose.TermTemplate.Categories.Add(new TermCategoryViewModel(category, TermDiagnose.TermTemplate));
                }
                TermDiagnose.TermTemplate.SelectedCategory = TermDiagnose.TermTemplate.Categories.FirstOrDefault();
            }
        }

        /// <summary>
        /// Detaches the template handler and disposes the patient section before the base close.
        /// For a report still marked new it writes the current content to the report cache, and
        /// last it disposes ReportViewModel.
        /// </summary>
        protected override void OnClosedRequest()
        {
            ReportTemplateSection.PropertyChanged -= ReportTemplateSection_PropertyChanged;
            PatientInfoSection.Dispose();
            base.OnClosedRequest();
            if (_isNew)
            {
                var reportInfo = GetReportInfo();
                if (reportInfo != null)
                {
                    _reportEditor.SaveReportCache(reportInfo);
                }
            }
          
            ReportViewModel?.Dispose();
        }


        /// <summary>
        /// Removes the two term manager handlers added in the constructor before the base Dispose
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            _termManager.SelectedTemplateChanged -= OnSelectedTemplateChanged;
            _termManager.SelectTermCompleted -= OnSelectTermCompleted;           
            base.Dispose();
        }
        #endregion
    }
}
