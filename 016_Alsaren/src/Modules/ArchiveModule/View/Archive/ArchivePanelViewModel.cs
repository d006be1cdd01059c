/*
 * Drives the local archive screen: it wires a search panel, a patients panel and an exams panel
 * over a LocalArchiveProvider and keeps the host's command buttons in step with the selection. A
 * filter change reloads patient proxies through the patient manager, and the load callback ends in
 * CurrentPatientSelectedAndExamsLoaded, which picks an exam. Picking a patient loads that
 * patient's exams into the exams panel. Picking an exam enables the exam commands and posts a
 * snapshot reload. Activation either re-runs the search or reselects the current patient and exam,
 * and deactivation clears the panels' selections and snapshot images.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Services.MessageService;
using Alsaren.Modules.ClipboardModule;
using UtilityService;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// Represents the view model of the archive for the local client.
    /// </summary>
    public class ArchivePanelViewModel : ArchivePanelViewModelBase
    {
        /// <summary>
        /// Scene mode read once from the product resource, defaulting to 0; a selected patient
        /// whose SceneMode differs gets New Exam disabled in PatientsWraperSelectedPatientChanged.
        /// </summary>
        private readonly int _sceneMode;
        /// <summary>
        /// Tracks whether PatientsWraperSelectedPatientChanged is attached, so register and
        /// unregister can be called repeatedly without adding a second handler or removing one that
        /// is absent.
        /// </summary>
        private bool _patientsWrapperEventsRegistered;

        /// <summary>
        /// Initializes a new instance of the <see>ArchivePanelViewModel</see> class.
        /// </summary>
        public ArchivePanelViewModel(ArchiveWindowHost host)
            : base(host)
        {
            // The base constructor has already set Container and ScanImageCache. Provider must be
            // set before IsApplied, because the IsApplied setter hands this panel to
            // Container.RegisterArchivePanel (or uses Provider.Name when cleared); the
            // registration therefore happens before Initialize creates the panels.
            _sceneMode = ResourceManager.GetValue<int>("Product-GeneralSpecification", "ApplicableSceneMode", 0);
            Provider = new LocalArchiveProvider();
            IsApplied = true;
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected void Initialize()
        {
            // Initializes the exam information panel.
            ExamsPanel = new ExamsPanelViewModel(Provider, null);

            // Initializes the search panel of the patients.
            SearchPanelViewModel = new SearchPanelViewModel();

            // Without a service manager the patients panel gets no patient collection, and the
            // image folder, the patients wrapper handler and the selected-patients handler are all
            // skipped; the filter and exam handlers below are wired in both branches.
            if (ServiceManager.Instance == null)
            {
                PatientsPanel = new PatientsPanelViewModel(Provider, null, SearchPanelViewModel);
            }
            else
            {
                var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                PatientsPanel = new PatientsPanelViewModel(Provider, patientManager.Patients, SearchPanelViewModel);

                // Initializes snapshot images source.
                string imageRoot = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
                // The image repository path comes from app settings with a fixed default and is
                // created when missing, so SourceFolder names an existing directory when it is
                // assigned.
                if (!Directory.Exists(imageRoot))
                {
                    Directory.CreateDirectory(imageRoot);
                }
                ExamsPanel.SourceFolder = imageRoot;

                RegisterPatientsWrapperEvents();
                (PatientsPanel.SelectedPatients as INotifyCollectionChanged).CollectionChanged += SelectedPatientsCollectionChanged;
            }

            SearchPanelViewModel.PatientFilterChanged += OnSearchPanelViewModelPatientFilterChanged;
            ExamsPanel.ExamsWrapper.SelectedExamChanged += ExamInfosWrapSelectedExamChanged;

            // Called once by hand with null arguments so the exam-dependent buttons reflect the
            // exam selected at startup rather than waiting for the first SelectedExamChanged.
            ExamInfosWrapSelectedExamChanged(null, null);
        }

        /// <summary>
        /// Registers the events of the patients wrapper.
        /// </summary>
        public override void RegisterPatientsWrapperEvents()
        {
            // Does nothing when the panel or its wrapper is missing, leaving the flag false so a
            // later call can still attach.
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                if (!_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged += PatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = true;
                }
            }
        }

        /// <summary>
        /// Unregisters the events of the patients wrapper.
        /// </summary>
        public override void UnregistterPatientsWrapperEvents()
        {
            // Detaches only when the flag shows a handler is attached, and resets the flag so a
            // later register attaches again.
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                if (_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged -= PatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = false;
                }
            }
        }

        /// <summary>
        /// Loads the patients with their corresponding exams.
        /// </summary>
        ///<param name="reselect">if true, indicate load all patients to set the selected patient information;
        ///if false,indicate load patients from the filter condition.
        ///</param>
        internal void LoadPatientsAndSelectCurrent(bool reselect)
        {
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            // With reselect false no callback is passed, so nothing runs after the load; exam
            // tables are not requested here, unlike the filter-change handler, which uses the
            // search panel's IncludeExamTables.
            Action onLoaded = reselect ? new Action(CurrentPatientSelectedAndExamsLoaded) : null;

            if (SearchPanelViewModel != null)
            {
                var expression = SearchPanelViewModel.PatientFilter;
                patientManager.LoadPatientProxies(expression, false, onLoaded);
            }
        }

        /// <summary>
        /// Updates the state of container.
        /// </summary>
        public override void UpdateContainerState()
        {
            // Unlike the base version, which disables Import, Select All and every export command
            // and labels the button DeleteLocalPatient, this version enables them all; Delete Exam
            // follows the exam selection.
            Container.IsGroup1Expanded = true;
            Container.Import.IsEnabled = true;

            var patient = PatientsPanel.SelectedPatientInfo;
            var exam = ExamsPanel.ExamsWrapper.SelectedExam;

            Container.DeletePatient.IsEnabled = patient != null;
            Container.DeleteExam.IsEnabled = exam != null;
            Container.DeletePatient.Description = "DeletePatient";

            Container.SelectAll.IsEnabled = true;

            if (Container.ExportDataPanelViewModel != null)
            {
                var exportCommands = Container.ExportDataPanelViewModel.QuickCommands;
                foreach (var command in exportCommands)
                {
                    command.IsEnabled = true;
                }
                Container.ExportDataPanelViewModel.MoreCommand.IsEnabled = true;
            }
        }

        /// <summary>
        /// ExamInfosWrapSelectedExamChanged event handler.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected override void ExamInfosWrapSelectedExamChanged(object sender, EventArgs e)
        {
            if (ExamsPanel is ExamsPanelViewModel)
            {
                ExamInfo exam = ExamsPanel.ExamsWrapper.SelectedExam;

                // The snapshot reload is posted at Background priority on the main dispatcher, so
                // it runs after the current selection work; the button states below are set at
                // once.
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, new Action<ExamInfo>(UpdateSnapshotImagesSource), exam);

                bool examSelected = exam != null;
                // The && short-circuits, so IsClosed is read only when an exam exists; End Exam
                // stays off for a closed exam.
                Container.EndExam.IsEnabled = examSelected && !exam.IsClosed;
                Container.DeleteExam.IsEnabled = examSelected;
                Container.ViewExam.IsEnabled = examSelected;
                Container.ShowReport.IsEnabled = examSelected;
                Container.SelectPatient.IsEnabled = examSelected;
                Container.BlueTooth.IsEnabled = examSelected;
                Container.Email.IsEnabled = examSelected;
            }
        }

        /// <summary>
        /// Select current Patient and Exam
        /// </summary>
        protected override void SelectCurrentPatientAndExam()
        {
            var examsWrapper = ExamsPanel.ExamsWrapper;
            ExamInfo exam = examsWrapper.SelectedExam;
            var creatingPatientInfo = CreatingPatient;

            if (creatingPatientInfo != null)
            {
                // A patient being created in selection mode takes the first of its exams returned
                // by MaxItems on ExamDate (First throws if it has none) and is attached to the
                // patient of the selected exam.
                exam = creatingPatientInfo.ExamInfos.MaxItems(x => x.ExamDate).First();
                var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                patientManager.AttatchToTarget(creatingPatientInfo, examsWrapper.SelectedExam.Patient);
            }

            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // The running exam's patient is set to the selected exam's patient, even when the exam
            // itself came from the creating patient.
            runningExam.CurrentPatient = examsWrapper.SelectedExam.Patient;
            // When the running exam is already this exam it is not reassigned; the clipboard is
            // resynced instead.
            if (runningExam.CurrentExam == exam)
            {
                //在ExaminationMode下，复选一次后再取消复选，会造成：
                //ICollectionChangedNotifier<ClipPresentation> 订阅列表内断开连接的ClipPresentation 仍然存在，
                //而剪辑图序列已被全部清空，导致新设置的剪辑图序列中的图像永远不能被uiservice中断开连接的操作联系起来，
                //最终会导致再检查时显示卡顿。
                //主要解决方法是到获取的剪辑图片管理是否有恰当对应。
                UpdateClipboardImages();
            }
            else
            {
                runningExam.CurrentExam = exam;
            }
        }

        /// <summary>
        /// On this instance is active changed.
        /// </summary>
        protected override void OnActive()
        {
            // Base activation runs first: it hooks the scan image events and submits the running
            // exam's changes before the list is refreshed here.
            base.OnActive();

            Container.ExportDataPanelViewModel.OnActive();

            if (ExamsPanel != null)
            {
                ExamsPanel.IsActive = true;
            }

            // While PatientSelectionMode is on, activation neither reloads the list nor reselects.
            if (!PatientSelectionMode)
            {
                var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
                // A non-empty search condition or a changed primary database triggers a full
                // reload by clearing Condition and running SearchCommand; otherwise the loaded
                // list is kept and only the current patient and exam are reselected.
                if (!string.IsNullOrEmpty(SearchPanelViewModel.Condition) || archiveService.CheckPrimaryDatabaseChange())
                {
                    SearchPanelViewModel.Condition = string.Empty;
                    SearchPanelViewModel.SearchCommand.Execute(null);
                }
                else
                {
                    CurrentPatientSelectedAndExamsLoaded();
                }
            }
        }

        /// <summary>
        /// Executes when this instance is deactivate.
        /// </summary>
        protected override void OnDeActive()
        {
            // Teardown mirrors OnActive in reverse: the export and exams panels are deactivated,
            // the snapshot collection is disconnected before being cleared, the selections are
            // dropped, and base.OnDeActive unhooks the scan image events last.
            Container.ExportDataPanelViewModel.OnDeActive();

            if (ExamsPanel != null && PatientsPanel != null)
            {
                ExamsPanel.IsActive = false;
                ExamsPanel.SelectedClipImages.Disconnect();
                ExamsPanel.SelectedClipImages.Clear();
                PatientsPanel.ClearSelection();
                ExamsPanel.SelectedExamInfo = null;
                ExamsPanel.SelectedExamInfos.Clear();
            }
            base.OnDeActive();
        }

        /// <summary>
        /// Occurs when the search panel view model patient filter changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnSearchPanelViewModelPatientFilterChanged(object sender, EventArgs e)
        {
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();

            if (SearchPanelViewModel != null)
            {
                var expression = SearchPanelViewModel.PatientFilter;
                var includeExamTables = SearchPanelViewModel.IncludeExamTables;
                // The callback runs after the proxies load: it empties the snapshot images, lets
                // the host update the Select All state from the new patient list, and then
                // reselects the current patient and exam.
                patientManager.LoadPatientProxies(expression, includeExamTables, () =>
                {
                    if (ExamsPanel.SelectedClipImages != null)
                    {
                        ExamsPanel.SelectedClipImages.Disconnect();
                        ExamsPanel.SelectedClipImages.Clear();
                    }
                    Container.CheckPatientsQuantity(PatientsPanel.Patients);

                    CurrentPatientSelectedAndExamsLoaded();
                });
            }
        }

        /// <summary>
        /// Occurs when the patients wraper selectedPatient changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PatientsWraperSelectedPatientChanged(object sender, EventArgs e)
        {
            var dialogService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // The whole update runs inside DoModalAction of the message box service.
            dialogService.DoModalAction(() =>
            {
                var selectedPatientsWrapper = sender as PatientsWrapper;
                // Events from another provider's wrapper, or from a sender that is not a
                // PatientsWrapper, are ignored.
                if (selectedPatientsWrapper == null || selectedPatientsWrapper.Provider != Provider) return;

                // New Exam and Edit follow whether a patient is selected; New Exam is then turned
                // off again when the patient's SceneMode differs from _sceneMode, e.g. patient
                // mode 1 with configured mode 0.
                Container.NewExam.IsEnabled = Container.EditPatientExam.IsEnabled = PatientsPanel.SelectedPatientInfo != null;
                if (PatientsPanel.SelectedPatientInfo != null && PatientsPanel.SelectedPatientInfo.Patient != null &&
                    PatientsPanel.SelectedPatientInfo.Patient.SceneMode != _sceneMode)
                {
                    Container.NewExam.IsEnabled = false;
                }

                ReadOnlyObservableCollection<ExamInfo> exams = null;
                if (PatientsPanel.SelectedPatientInfo != null)
                {
                    //某一病人的检查信息，在该病人是当前病人的状态下，保持内存实例的一致性。
                    var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                    var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                    var currentPatient = runningExam.CurrentPatient;
                    var currentExam = runningExam.CurrentExam;
                    // The running exam's patient object is reused only when it has the same
                    // primary key and an exam is running; otherwise the patient is loaded with its
                    // exam profile by key.
                    if (currentPatient == null || currentPatient.Pkey != PatientsPanel.SelectedPatientInfo.PatientPrimaryKey || currentExam == null)
                    {
                        currentPatient = patientManager.BeginLoadPatientWithExamProfile(PatientsPanel.SelectedPatientInfo.PatientPrimaryKey, false);
                    }
                    PatientsPanel.SelectedPatientInfo.Patient = currentPatient;

                    exams = currentPatient.ExamInfos;
                }

                // With no patient selected, null is passed as the exam source.
                ExamsPanel.SetSourceExams(exams);
                RaisePropertyChanged(() => ExamsPanel);
            });
        }

        /// <summary>
        /// Executes after patient and exam initialized.
        /// </summary>
        protected override void CurrentPatientSelectedAndExamsLoaded()
        {
            // The host's SelectCurrent command runs before any exam is chosen.
            Container.SelectCurrent.Execute(null);
            ExamInfo exam = null;
            var exams = ExamsPanel.ExamsWrapper.Exams;
            // An empty or missing exam list triggers one load of the selected patient by key; if
            // no patient is selected, exams stays as read and may be null.
            if (exams == null || exams.Count == 0)
            {
                var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                var patientProxy = PatientsPanel.SelectedPatientInfo;
                if (patientProxy != null)
                {
                    var patientInfo = patientManager.BeginLoadPatientWithExamProfile(patientProxy.PatientPrimaryKey, false);
                    ExamsPanel.SetSourceExams(patientInfo.ExamInfos);
                    RaisePropertyChanged(() => ExamsPanel);
                    exams = ExamsPanel.ExamsWrapper.Exams;
                }
            }

            // This holds the collection read after any reload, so exams loaded just above are the
            // ones searched here.
            if (exams != null)
            {
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                if (runningExam.CurrentExam != null)
                {
                    // The exam matching the running exam's ExamId is preferred; when none matches,
                    // or nothing is running, the pick falls back to MaxItems on ExamDate, where
                    // FirstOrDefault gives null for an empty list.
                    exam = exams.FirstOrDefault(x => x.ExamId == runningExam.CurrentExam.ExamId);
                }

                if (exam == null)
                {
                    exam = exams.MaxItems(x => x.ExamDate).FirstOrDefault();
                }
            }

            // The selection is assigned even when null, which clears the exams panel's selected
            // exam.
            ExamsPanel.SelectedExamInfo = exam;
        }
    }
}
