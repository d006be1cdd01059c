/*
 * Drives the work-order tab of the archive window. It builds the patients, exams, packages and
 * search panels over a work-order provider and keeps the container's command buttons in step with
 * the current selection. A search filter change asks the remote diagnosis service for work orders.
 * Selecting a patient requests that work order's diagnosis packages and loads the patient's exams,
 * and selecting an exam refreshes snapshot images and enables or disables commands. Handlers that
 * may fire off the UI thread re-post themselves to the main dispatcher, and deactivation unhooks
 * events, clears selections and closes the work-order request.
 */
namespace Alsaren.Modules.Remote.View.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows.Documents;
    using System.Windows.Threading;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.ArchiveModule;
    using Alsaren.Modules.ArchiveModule.View.Archive;
    using Alsaren.Modules.ClipboardModule;
    using Alsaren.Modules.ExamInfoModule;
    using Alsaren.Modules.RemoteDiagnosis;
    using Alsaren.Presentation.ViewModels.Archive.Archive;
    using Alsaren.Services.MessageService;
    using DataTypes = Alsaren.Infrastructure.DataTypes;

    /// <summary>
    /// Archive panel for work orders; its IsApplied value follows whether the remote service has
    /// work orders enabled and the panel is not picking a patient.
    /// </summary>
    public class WorkOrderArchivePanelViewModel : ArchivePanelViewModelBase
    {
        public WorkOrderPackagesViewModel WorkOrderPackagesPanel { get; protected set; }

        /// <summary>
        /// Remote diagnosis service fetched once in the constructor; its WorkOrderEnableChanged
        /// event stays subscribed, and it serves the work-order, package and execute requests.
        /// </summary>
        private readonly IRemoteDiagnosisService _rdService;

        /// <summary>
        /// True while SelectedPatientChanged on the patients wrapper is hooked; it guards register
        /// and unregister so the handler is never added twice or removed when absent.
        /// </summary>
        private bool _patientsWrapperEventsRegistered;

        public WorkOrderArchivePanelViewModel(ArchiveWindowHost host) : base(host)
        {
            // Provider must exist before Initialize, which hands it to the exams and patients
            // panels.
            Provider = new WorkOrderArchiveProvider();
            _rdService = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            _rdService.WorkOrderEnableChanged += OnWorkOrderEnableChanged;
            // Calling the handler directly sets IsApplied from the current service state instead
            // of waiting for the first change event.
            OnWorkOrderEnableChanged(null, null);
            Initialize();
        }

        private void OnWorkOrderEnableChanged(object sender, EventArgs e)
        {
            // Example: work orders enabled but PatientSelectionMode on gives false, so the panel
            // is not applied while a patient is being picked.
            IsApplied = _rdService.WorkOrderEnable && !PatientSelectionMode;
        }

        protected override void OnPatientSelectionModeChanged()
        {
            // IsApplied is recomputed before the base handler runs, so the base code sees the
            // value for the new mode.
            OnWorkOrderEnableChanged(null, null);
            base.OnPatientSelectionModeChanged();
        }

        protected void Initialize()
        {
            ExamsPanel = new WorkOrderExamsPanelViewModel(Provider, null);
            WorkOrderPackagesPanel = new WorkOrderPackagesViewModel();

            // The search panel is created before the patients panel because the patients panel
            // takes it as a constructor argument.
            SearchPanelViewModel = new WorkOrderSearchPanelViewModel(this);

            PatientsPanel = new WorkOrderPatientsPanelViewModel(Provider, SearchPanelViewModel);

            // The image repository folder is read from app settings and created when missing, so
            // the exams panel is never given a source folder that does not exist.
            var baseDir = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
            if (!Directory.Exists(baseDir))
            {
                Directory.CreateDirectory(baseDir);
            }
            ExamsPanel.SourceFolder = baseDir;

            // Subscriptions are made only after every panel exists; the final call runs the exam
            // handler once with no sender to set the initial command states.
            RegisterPatientsWrapperEvents();
            ((System.Collections.Specialized.INotifyCollectionChanged)PatientsPanel.SelectedPatients).CollectionChanged += SelectedPatientsCollectionChanged;
            SearchPanelViewModel.PatientFilterChanged += OnSearchPanelViewModelPatientFilterChanged;
            ExamsPanel.ExamsWrapper.SelectedExamChanged += ExamInfosWrapSelectedExamChanged;
            ExamInfosWrapSelectedExamChanged(null, null);
        }

        public override void RegisterPatientsWrapperEvents()
        {
            // With no panel or wrapper nothing happens and the flag stays false, so a later call
            // can still subscribe.
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                if (!_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged +=
                        WorkOrderPatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = true;
                }
            }
        }

        public override void UnregistterPatientsWrapperEvents()
        {
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                // Removes only a handler this class added, keeping the flag and the subscription
                // in step.
                if (_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged -=
                        WorkOrderPatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = false;
                }
            }
        }

        protected override void ExamInfosWrapSelectedExamChanged(object sender, EventArgs e)
        {
            // Off the UI thread the method re-posts itself with the same arguments and returns;
            // only the UI-thread pass touches commands.
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                if (ExamsPanel is WorkOrderExamsPanelViewModel)
                {
                    var selectedExam = ExamsPanel.ExamsWrapper.SelectedExam;

                    // The snapshot update is queued rather than run inline, so it executes after
                    // this handler finishes.
                    ServiceManager.MainDispatcher.BeginInvoke(new Action<ExamInfo>(UpdateSnapshotImagesSource), selectedExam);

                    //update patients DeletePatient button status
                    var patientExistsInDatebase = false;
                    // DeletePatient needs both an exam and a selected patient whose Pkey matches a
                    // PatientPrimaryKey in the patient manager; SelectPatient needs only the exam.
                    var selectedPatient = PatientsPanel.SelectedPatientInfo;
                    if (selectedPatient != null)
                    {
                        var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                        var found = patientManager.Patients.FirstOrDefault(
                            x => x.PatientPrimaryKey == selectedPatient.Patient.Pkey);
                        patientExistsInDatebase = found != null;
                    }

                    var examExitInDatabase = selectedExam != null;

                    Container.DeletePatient.IsEnabled = examExitInDatabase && patientExistsInDatebase;
                    Container.SelectPatient.IsEnabled = examExitInDatabase;

                    // The remaining commands belong to the shared container, so they are changed
                    // only while this panel is the active one.
                    if (Container.ActiveArchivePanel == this)
                    {
                        Container.SelectAll.IsEnabled = false;
                        Container.Import.IsEnabled = false;
                        // Exam commands and every export command are enabled only for an exam
                        // whose Source is null or empty; an exam with any Source text keeps them
                        // all disabled, and SelectAll and Import stay off either way.
                        var flag = selectedExam != null && string.IsNullOrEmpty(selectedExam.Source);
                        Container.ViewExam.IsEnabled = flag;
                        Container.ShowReport.IsEnabled = flag;
                        Container.BlueTooth.IsEnabled = flag;
                        Container.Email.IsEnabled = flag;
                        Container.DeleteExam.IsEnabled = flag;

                        var expPanel = Container.ExportDataPanelViewModel;
                        if (expPanel != null)
                        {
                            var cmds = expPanel.QuickCommands;
                            foreach (var cmd in cmds)
                            {
                                cmd.IsEnabled = flag;
                            }
                            expPanel.MoreCommand.IsEnabled = flag;
                        }
                    }

                }

            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, EventArgs>(ExamInfosWrapSelectedExamChanged), sender, e);
            }
        }

        /// <summary>
        /// Requires a selected exam; its Patient is read before any database check.
        /// </summary>
        protected override void SelectCurrentPatientAndExam()
        {
            var re = ServiceManager.Instance.GetService<IRunningExam>();
            var selectedExam = ExamsPanel.ExamsWrapper.SelectedExam;
            var selectedPatient = selectedExam.Patient;
            var patientMgr = ServiceManager.Instance.GetService<IPatientManager>();
            using (var db = new PatientDbContext())
            {
                // An exam missing from the local database is imported: Source is cleared so the
                // exam counts as local, and the patient is taken from the patients panel instead
                // of from the exam.
                if (!db.Exams.Any(x => x.ExamId == selectedExam.ExamId))
                {
                    selectedExam.Source = string.Empty;
                    selectedPatient = PatientsPanel.SelectedPatientInfo.Patient;
                    if (!db.Patients.Any(x => x.Pkey == selectedPatient.Pkey))
                    {
                        // When the patient is also absent, the exam's scan gets a fresh uid from
                        // the running exam and a UTC scan date before submission with true; a
                        // patient already stored is submitted with false.
                        var scan = selectedExam.GetScan(null);
                        scan.ScanId = re.GenerateUid();
                        scan.ScanDate = DateTime.UtcNow;
                        patientMgr.SubmitChange(selectedExam, true);
                    }
                    else
                    {
                        patientMgr.SubmitChange(selectedExam, false);
                    }
                    var selectedPatientVm = (WorkOrderPatientsPanelViewModel)PatientsPanel;
                    // Records the patient's PatientId in the local-patients map with Guid.Empty.
                    selectedPatientVm.UpdateWorkOrderLocalPatientsMap(selectedPatient.PatientId, Guid.Empty);
                }
                else
                {
                    // For an exam already stored, the manager's proxy for that patient takes the
                    // selected patient object and becomes the running patient, and the matching
                    // exam then becomes current.
                    var tmpPatientProxy = patientMgr.Patients.FirstOrDefault(x => x.PatientPrimaryKey == selectedPatient.Pkey);
                    if (tmpPatientProxy != null)
                    {
                        tmpPatientProxy.Patient = selectedPatient;
                        re.CurrentPatient = tmpPatientProxy.Patient;

                        var exam = tmpPatientProxy.Patient.ExamInfos.FirstOrDefault(x => x.ExamId == selectedExam.ExamId);
                        if (exam != null)
                        {
                            if (re.CurrentExam == exam)
                            {
                                //不触发当前检查的ExamIdChanged方法，所以界面的更新属性slices需手动更新
                                UpdateClipboardImages();
                            }
                            else
                            {
                                re.CurrentExam = exam;
                            }
                        }
                    }
                }
            }

            // Runs after either branch, so the work order executes whether the exam was imported
            // or already local.
            _rdService.ExecuteWorkOrder();
        }

        /// <summary>
        /// Builds one choice per patient, keyed by its Pkey text and described by a translated
        /// template filled with name, translated gender and age, then appends Cancel last; three
        /// patients give four rows in one column. Returns the item picked in the message box.
        /// </summary>
        private DataTypes.SelectionItem ChooseMatchedPatient(IEnumerable<PatientInfo> patients)
        {
            var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var items = new List<DataTypes.SelectionItem>();

            foreach (var patient in patients)
            {
                var pi = patient;
                var item = new DataTypes.SelectionItem(pi.Pkey.ToString());

                var info = TranslateHelper.Translate("PatientGeneralInfo");
                item.Description = string.Format(info, pi.FullName, TranslateHelper.Translate(pi.Gender.ToString()), pi.Age);
                items.Add(item);
            }

            items.Add(new SelectionItem("Cancel") { Description = "Cancel" });

            var selector = new ChoicesViewModel<DataTypes.SelectionItem>("MultiChoice") {
                Columns = 1,
                Rows = items.Count
            };
            selector.UpdateItems(items.ToArray());

            var result = msgBoxService.ShowMultiChoiceMessageBox("Question", "PatientsMaybeSameAsCurrent", selector, false);
            return result;
        }

        private List<PatientInfo> GetSimilarPatientsFromDb(PatientInfo workOrderPatient)
        {
            List<PatientInfo> result;
            using (var db = new PatientDbContext())
            {
                // A row matches when PatientId is equal and each of family, middle and first name
                // is either equal or null on both sides; the explicit null pairs let two missing
                // names count as a match.
                result = db.Patients.Where(x =>
                    x.PatientId == workOrderPatient.PatientId
                    && ((x.FamilyName == null && workOrderPatient.FamilyName == null)
                    || x.FamilyName == workOrderPatient.FamilyName)
                    && ((x.MiddleName == null && workOrderPatient.MiddleName == null)
                    || x.MiddleName == workOrderPatient.MiddleName)
                    && ((x.FirstName == null && workOrderPatient.FirstName == null)
                    || x.FirstName == workOrderPatient.FirstName)).ToList();
            }
            // The query was materialised with ToList inside the using block, so the caller gets
            // loaded rows after the context is disposed.
            return result;
        }

        private void WorkOrderPatientsWraperSelectedPatientChanged(object sender, EventArgs e)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                // Events from a wrapper of another provider, or from a sender that is not a
                // wrapper, are ignored.
                var patientWrapper = sender as PatientsWrapper;
                if (patientWrapper == null || patientWrapper.Provider != Provider)
                    return;

                // NewExam and EditPatientExam are disabled whether a work-order patient is
                // selected or cleared.
                Container.NewExam.IsEnabled = false;
                Container.EditPatientExam.IsEnabled = false;
                ReadOnlyObservableCollection<ExamInfo> willAssignedExams = null;
                if (PatientsPanel.SelectedPatientInfo != null)
                {
                    var patient = PatientsPanel.SelectedPatientInfo.Patient;

                    var rdService = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
                    if (rdService != null)
                    {
                        // Asks the remote service for the diagnosis packages of the selected row's
                        // WorkOrderId; the request is skipped if the service is not registered.
                        rdService.RequestWorkOrderDiagnosisPackages(PatientsPanel.SelectedPatientInfo.WorkOrderId);
                    }

                    willAssignedExams = patient.ExamInfos;

                    // Writes the patient back onto the selected info and sets PatientPrimaryKey
                    // from its Pkey, so later lookups by primary key find this patient.
                    PatientsPanel.SelectedPatientInfo.Patient = patient;
                    PatientsPanel.SelectedPatientInfo.PatientPrimaryKey = patient.Pkey;
                }

                // With no selection the exams source is set to null; the property-changed notice
                // makes bindings reread ExamsPanel.
                ExamsPanel.SetSourceExams(willAssignedExams);
                RaisePropertyChanged(() => ExamsPanel);
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, EventArgs>(WorkOrderPatientsWraperSelectedPatientChanged), sender, e);
            }
        }

        protected override void OnSearchPanelViewModelPatientFilterChanged(object sender, EventArgs e)
        {
            var searchVM = sender as WorkOrderSearchPanelViewModel;
            if (searchVM == null)
                return;
            // RetrievePatients is queued at ApplicationIdle priority, so it runs only after
            // higher-priority dispatcher work; senders of other types are ignored.
            ServiceManager.MainDispatcher.BeginInvoke(new Action<WorkOrderSearchPanelViewModel>(RetrievePatients), DispatcherPriority.ApplicationIdle, searchVM);
        }

        private void RetrievePatients(WorkOrderSearchPanelViewModel search)
        {
            // Start is cut to midnight and stop is widened to 23:59:59 of its day, so a start of
            // 18:00 and a stop of 09:00 on the same day still form a valid full-day range.
            var startDate = new DateTime(search.StartDate.Year, search.StartDate.Month, search.StartDate.Day);
            var stopDate = new DateTime(search.StopDate.Year, search.StopDate.Month, search.StopDate.Day, 23, 59, 59);
            if (stopDate < startDate)
            {
                var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                msgBoxService.ShowMessageBox("Warning", "InvalidDateRange", MessageBoxButtonEnum.OK);
            }
            else
            {
                // Unlike the search command, this request sends no patient id or name filter.
                _rdService.RequestWorkOrders(startDate, stopDate, null, null);
            }
        }

        protected override void OnActive()
        {
            base.OnActive();
            var pvm = PatientsPanel as WorkOrderPatientsPanelViewModel;
            if (pvm != null) {
                // The handler added here is removed in OnDeActive; the pair keeps one subscription
                // per activation.
                pvm.PatientsLoadedFinish += WorkOrderArchivePanelPatientsLoadedFinish;
                pvm.OnActive();
            }

            if (ExamsPanel != null)
            {
                ExamsPanel.IsActive = true;
            }
        }

        private void WorkOrderArchivePanelPatientsLoadedFinish(object sender, EventArgs e)
        {
            CurrentPatientSelectedAndExamsLoaded();
        }

        protected override void OnDeActive()
        {
            var pvm = PatientsPanel as WorkOrderPatientsPanelViewModel;
            if (pvm != null)
            {
                pvm.PatientsLoadedFinish -= WorkOrderArchivePanelPatientsLoadedFinish;
                pvm.OnDeActive();
            }
            if (ExamsPanel != null && PatientsPanel != null)
            {
                ExamsPanel.IsActive = false;
                // Clip images are disconnected before they are cleared, then the patient and exam
                // selections are emptied, so the next activation starts with nothing selected.
                ExamsPanel.SelectedClipImages.Disconnect();
                ExamsPanel.SelectedClipImages.Clear();
                PatientsPanel.ClearSelection();
                ExamsPanel.SelectedExamInfo = null;
                ExamsPanel.SelectedExamInfos.Clear();
            }

            if (_rdService != null)
            {
                // Closes any pending work-order request before the base deactivation runs.
                _rdService.CloseWorkOrderRequest();
            }

            base.OnDeActive();
        }

        protected override void CurrentPatientSelectedAndExamsLoaded()
        {
            // Runs the container's SelectCurrent command before an exam is chosen.
            Container.SelectCurrent.Execute(null);

            ExamInfo examumnation = null;
            var exams = ExamsPanel.ExamsWrapper.Exams;

            // An empty or missing exam list is refilled from the selected patient's exams.
            if (exams == null || exams.Count == 0)
            {
                var selectedPatientInfo = PatientsPanel.SelectedPatientInfo;
                if (selectedPatientInfo != null && selectedPatientInfo.Patient != null)
                {
                    ExamsPanel.SetSourceExams(selectedPatientInfo.Patient.ExamInfos);
                    RaisePropertyChanged(() => ExamsPanel);
                    exams = ExamsPanel.ExamsWrapper.Exams;
                }
            }

            if (exams != null)
            {
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                if (runningExam.CurrentExam != null)
                {
                    examumnation = exams.FirstOrDefault(x => x.ExamId == runningExam.CurrentExam.ExamId);
                }
                // Prefers the exam matching the running exam's ExamId; otherwise it takes the
                // first exam with the latest ExamDate, so exams on days 1 and 3 give the day-3
                // exam. With no exam list the selection becomes null.
                if (examumnation == null)
                {
                    examumnation = exams.MaxItems(exam => exam.ExamDate).FirstOrDefault();
                }
            }
            ExamsPanel.SelectedExamInfo = examumnation;
        }
    }
}
