/*
 * Drives the worklist tab of the archive window: it asks the DICOM service for worklist entries in
 * a date range, pairs each selected worklist patient with a stored local patient, and sets the
 * window's command buttons from the selected exam. The constructor wires the provider and DICOM
 * service events, and Initialize then builds the exams, search and patients panels and hooks their
 * selection events. Selecting a patient runs GetClonedExamFromDb and GetMatchedLocalPatient, which
 * may ask the user through ChooseMatchedPatient, then merges the local exams, scans and clipboard
 * images into the worklist patient before filling the exams panel. SelectCurrentPatientAndExam
 * either stores a worklist exam that is not yet in the database or points the running exam at the
 * stored copy. Event handlers that arrive off the UI thread re-post themselves to the main
 * dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;
using System.Linq;
using Application = System.Windows.Application;

namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomArchivePanelViewModel : ArchivePanelViewModelBase
    {
        /// <summary>
        /// Used by GetMatchedLocalPatient to read the key of the stored patient that owns an exam;
        /// the exam id is passed as the query argument for the {0} placeholder.
        /// </summary>
        private const string SelectPatientKeyByExamId = "SELECT Patient_Pkey FROM ExamInfoes where ExamId={0}";
        readonly IDicomService _dicomService;

        /// <summary>
        /// Provider is assigned before Initialize because the exams and patients panels are built
        /// from it. The direct call to the enable handler sets IsApplied from the service's current
        /// state, since the event only reports later changes.
        /// </summary>
        public DicomArchivePanelViewModel(ArchiveWindowHost host)
            : base(host)
        {
            Provider = new WorklistArchiveProvider();
            _dicomService = ServiceManager.Instance.GetService<IDicomService>();
            _dicomService.WorklistEnableChanged += OnDicomServiceWorklistEnableChanged;
            _dicomService.RequestingWorklist += DicomServiceOnRequestingWorklist;
            OnDicomServiceWorklistEnableChanged(null, null);

            Initialize();
        }

        /// <summary>
        /// Empties the exam list and clears the selection as soon as a new worklist request starts,
        /// so exams from the previous result are not shown during the query. An empty read-only
        /// collection is assigned rather than null.
        /// </summary>
        void DicomServiceOnRequestingWorklist(object sender, EventArgs eventArgs)
        {
            ExamsPanel.ExamsWrapper.Exams = new ObservableCollection<ExamInfo>().AsReadOnly();
            ExamsPanel.ExamsWrapper.SelectedExam = null;
        }

        /// <summary>
        /// The panel applies only when the worklist is enabled and patient selection mode is off;
        /// for example, with the worklist enabled but selection mode on, IsApplied becomes false.
        /// </summary>
        void OnDicomServiceWorklistEnableChanged(object sender, EventArgs e)
        {
            IsApplied = _dicomService.WorklistEnable && !PatientSelectionMode;
        }

        protected override void OnPatientSelectionModeChanged()
        {
            // IsApplied is recomputed before the base handler runs so the base logic sees the
            // updated value.
            OnDicomServiceWorklistEnableChanged(null, null);
            base.OnPatientSelectionModeChanged();
        }

        /// <summary>
        /// The search panel is created before the patients panel because the patients panel takes
        /// it as an argument. The event subscriptions come last, once every panel they touch
        /// exists.
        /// </summary>
        protected void Initialize()
        {
            ExamsPanel = new DicomExamsPanelViewModel(Provider, null);
            SearchPanelViewModel = new DicomSearchPanelViewModel(this);
            PatientsPanel = new DicomPatientsPanelViewModel(Provider, SearchPanelViewModel);

            var sourceFolder = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
            // If the image repository folder is missing it is created, so the exams panel is
            // always given an existing directory.
            if (!Directory.Exists(sourceFolder))
            {
                Directory.CreateDirectory(sourceFolder);
            }
            ExamsPanel.SourceFolder = sourceFolder;
            RegisterPatientsWrapperEvents();

            ((INotifyCollectionChanged)PatientsPanel.SelectedPatients).CollectionChanged += SelectedPatientsCollectionChanged;
            SearchPanelViewModel.PatientFilterChanged += OnSearchPanelViewModelPatientFilterChanged;
            ExamsPanel.ExamsWrapper.SelectedExamChanged += ExamInfosWrapSelectedExamChanged;
            // Runs the handler once with null arguments so the command buttons match the initial
            // selection before any change event fires.
            ExamInfosWrapSelectedExamChanged(null, null);
        }


        /// <summary>
        /// Keeps the patient selection handler attached at most once, even if registration is
        /// requested repeatedly, and lets it be detached only when it was attached.
        /// </summary>
        bool _patientsWrapperEventsRegistered;

        /// <summary>
        /// Does nothing while the patients panel or its wrapper is missing; the flag then stays
        /// false, so a later call can still subscribe.
        /// </summary>
        public override void RegisterPatientsWrapperEvents()
        {
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                if (!_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged += WorklistPatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = true;
                }
            }
        }

        /// <summary>
        /// Mirror of RegisterPatientsWrapperEvents: it detaches only when the flag shows the
        /// handler is attached, then resets the flag so registration can happen again.
        /// </summary>
        public override void UnregistterPatientsWrapperEvents()
        {
            if (PatientsPanel != null && PatientsPanel.PatientsWrapper != null)
            {
                if (_patientsWrapperEventsRegistered)
                {
                    PatientsPanel.PatientsWrapper.SelectedPatientChanged -= WorklistPatientsWraperSelectedPatientChanged;
                    _patientsWrapperEventsRegistered = false;
                }
            }
        }

        /// <summary>
        /// Off the UI thread the handler re-posts itself with the same arguments. On the UI thread
        /// it queues the snapshot refresh at Background priority and enables commands:
        /// DeletePatient needs a selected exam and a selected patient present in the patient
        /// manager's list, while SelectPatient needs only a selected exam.
        /// </summary>
        protected override void ExamInfosWrapSelectedExamChanged(object sender, EventArgs e)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                if (ExamsPanel is DicomExamsPanelViewModel)
                {
                    var currentExam = ((DicomExamsPanelViewModel)ExamsPanel).ExamsWrapper.SelectedExam;
                    ServiceManager.MainDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                              new Action<ExamInfo>(UpdateSnapshotImagesSource), currentExam);

                    bool patientExistFromDb = false;
                    var selectedPatient = PatientsPanel.SelectedPatientInfo;
                    if (selectedPatient != null)
                    {
                        var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                        var pat = patientManager.Patients.FirstOrDefault(x => x.PatientPrimaryKey == selectedPatient.Patient.Pkey);
                        patientExistFromDb = (pat != null);
                    }
                    bool test0 = (currentExam != null);
                    Container.DeletePatient.IsEnabled = test0 && patientExistFromDb;
                    Container.SelectPatient.IsEnabled = test0;

                    // The remaining buttons are set only while this panel is the active one, so an
                    // inactive panel cannot overwrite another panel's button states.
                    if (ReferenceEquals(Container.ActiveArchivePanel, this))
                    {
                        Container.SelectAll.IsEnabled = false;
                        Container.Import.IsEnabled = false;

                        // Only a selected exam with an empty Source enables viewing, reporting,
                        // sending and deleting. Source is cleared when an exam is saved or merged
                        // from local data, so worklist exams without a stored copy stay disabled.
                        // The && short-circuit keeps a null exam from being dereferenced.
                        bool test1 = test0 && string.IsNullOrEmpty(currentExam.Source);

                        Container.ViewExam.IsEnabled = test1;
                        Container.ShowReport.IsEnabled = test1;
                        Container.BlueTooth.IsEnabled = test1;
                        Container.Email.IsEnabled = test1;
                        Container.DeleteExam.IsEnabled = test1;

                        // The export quick commands and the More command follow the same rule as
                        // the view and delete buttons.
                        var exportDataPanelViewModel = Container.ExportDataPanelViewModel;
                        if (exportDataPanelViewModel != null)
                        {
                            var exportButtonCommands = exportDataPanelViewModel.QuickCommands;
                            foreach (var exportButtonCommand in exportButtonCommands)
                            {
                                exportButtonCommand.IsEnabled = test1;
                            }
                            exportDataPanelViewModel.MoreCommand.IsEnabled = test1;
                        }
                    }
                }
            }
            else {
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, EventArgs>(ExamInfosWrapSelectedExamChanged), sender, e);
            }
        }

        /// <summary>
        /// Assumes an exam is selected, since SelectedExam is dereferenced without a check. If no
        /// stored exam has its ExamId, the exam is saved; otherwise the loaded patient in the
        /// patient manager takes the worklist patient and becomes the running patient, and the
        /// running exam is set to its exam with the same id.
        /// </summary>
        protected override void SelectCurrentPatientAndExam()
        {
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            var exam = ExamsPanel.ExamsWrapper.SelectedExam;
            var worklistLocalPatient = exam.Patient;

            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            using (var db = new PatientDbContext(true))
            {
                if (!db.Exams.Any(x => x.ExamId == exam.ExamId))
                {
                    //save into db
                    exam.Source = "";
                    // The patient being saved is taken from the patients panel selection, which
                    // holds the merged worklist patient, rather than from the exam's own Patient.
                    worklistLocalPatient = PatientsPanel.SelectedPatientInfo.Patient;
                    if (!db.Patients.Any(x => x.Pkey == worklistLocalPatient.Pkey))
                    {
                        // For a patient not yet in the database the exam's scan gets a new UID and
                        // a UTC scan date before the first save, and SubmitChange is called with
                        // true; a known patient is saved with false.
                        var worklistLocalScan = exam.GetScan();
                        worklistLocalScan.ScanId = runningExam.GenerateUid();
                        worklistLocalScan.ScanDate = DateTime.UtcNow;
                        patientManager.SubmitChange(exam, true);
                    }
                    else
                        patientManager.SubmitChange(exam, false);

                    var panelViewModel = (DicomPatientsPanelViewModel)PatientsPanel;
                    // Updates the worklist-to-local patient map for this patient id once the exam
                    // has been stored.
                    panelViewModel.UpdateWorklistLocalPatientsMap(worklistLocalPatient.PatientId, Guid.Empty, true);
                }
                else
                {
                    var patientWithSameExamId = patientManager.Patients.FirstOrDefault(x => x.PatientPrimaryKey == worklistLocalPatient.Pkey);

                    if (patientWithSameExamId != null)
                    {
                        patientWithSameExamId.Patient = worklistLocalPatient;

                        runningExam.CurrentPatient = patientWithSameExamId.Patient;
                        var pacsExam = patientWithSameExamId.Patient.ExamInfos.FirstOrDefault(x => x.ExamId == exam.ExamId);
                        if (pacsExam != null)
                        {
                            // An exam that is already the running one is not assigned again; only
                            // its clipboard images are refreshed.
                            if (ReferenceEquals(runningExam.CurrentExam, pacsExam))
                            {
                                UpdateClipboardImages();
                            }
                            else
                            {
                                runningExam.CurrentExam = pacsExam;
                            }
                        }
                    }
                }
            }
            // An MPPS request is sent for the running exam's current exam only when the DICOM
            // service has MPPS enabled.
            if (_dicomService != null && _dicomService.MppsEnable)
                _dicomService.RequestMpps(runningExam.CurrentExam);
        }
        /// <summary>
        /// Builds one choice per candidate, keyed by its Pkey as a string and described with a
        /// translated template filled with name, translated gender and age, then appends a Cancel
        /// item. The grid has one column and one row per item, so two candidates give three rows.
        /// The caller compares the returned Value with "Cancel" or matches it against Pkey strings.
        /// </summary>
        SelectionItem ChooseMatchedPatient(IEnumerable<PatientInfo> patients)
        {
            var messageBox = ServiceManager.Instance.GetService<IMessageBoxService>();

            var items = new List<SelectionItem>();
            foreach (var x in patients)
            {
                var pat = x;
                var patientInfoItem = new SelectionItem(pat.Pkey.ToString());
                var format = TranslateHelper.Translate("PatientGeneralInfo", true, false);
                patientInfoItem.Description = string.Format(format, pat.FullName,
                                                                   TranslateHelper.Translate(pat.Gender.ToString(), true, false), pat.Age);
                items.Add(patientInfoItem);
            }

            items.Add(new SelectionItem("Cancel") { Description = "Cancel" });
            var viewModel = new ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = items.Count };
            viewModel.UpdateItems(items.ToArray());
            var selected = messageBox.ShowMultiChoiceMessageBox("Question", "PatientsMaybeSameAsCurrent", viewModel, false);
            return selected;
        }

        /// <summary>
        /// Candidates must have the same PatientId and the same family, middle and first names,
        /// where a name that is null on both sides counts as a match. ToList runs inside the using
        /// block so the list is loaded before the context is disposed.
        /// </summary>
        List<PatientInfo> GetSimilarPatientsFromDb(PatientInfo worklistPatient)
        {
            List<PatientInfo> patients;
            using (var db = new PatientDbContext(true))
            {
                patients = db.Patients.Where(x => x.PatientId == worklistPatient.PatientId &&
                    ((x.FamilyName == null && worklistPatient.FamilyName == null) || x.FamilyName == worklistPatient.FamilyName) &&
                    ((x.MiddleName == null && worklistPatient.MiddleName == null) || x.MiddleName == worklistPatient.MiddleName) &&
                    ((x.FirstName == null && worklistPatient.FirstName == null) || x.FirstName == worklistPatient.FirstName))
                    .ToList();
            }
            return patients;
        }
        /// <summary>
        /// Takes the worklist patient's exams with the latest ExamDate, uses the first of them, and
        /// looks for a stored exam with the same ExamId. If one is found, it is cloned onto the
        /// worklist patient. The result is null when the patient has no exams or the latest one is
        /// not stored, so a non-null result means the worklist's newest exam already exists
        /// locally.
        /// </summary>
        ExamInfo GetClonedExamFromDb(PatientInfo worklistPatient)
        {
            ExamInfo worklistLocalExam = null;
            using (var db = new PatientDbContext(true))
            {
                var selectedPatientStudy = worklistPatient.ExamInfos.MaxItems(x => x.ExamDate).FirstOrDefault();
                if (selectedPatientStudy != null)
                {
                    var poolExam = db.Exams.FirstOrDefault(x => x.ExamId == selectedPatientStudy.ExamId);
                    if (poolExam != null)
                    {
                        worklistLocalExam = poolExam.Clone(worklistPatient);
                    }
                }
            }

            return worklistLocalExam;
        }
        /// <summary>
        /// Returns null when no similar patient is stored. Without a stored exam, the remembered
        /// mapping is tried first and otherwise the user picks a candidate. With a stored exam, the
        /// owner's key is read by SQL and matched among the candidates, giving null if the owner is
        /// not one of them.
        /// </summary>
        PatientInfo GetMatchedLocalPatient(PatientInfo worklistPatient, ExamInfo worklistExam)
        {
            PatientInfo worklistLocalPatient = null;
            var patients = GetSimilarPatientsFromDb(worklistPatient);

            if (patients.Count > 0)
            {
                if (worklistExam == null)
                {
                    //protect from searching worklist repeatly
                    var panelViewModel = (DicomPatientsPanelViewModel)PatientsPanel;

                    Guid localMapPKey;
                    if (panelViewModel.WorklistLocalPatientsMap.TryGetValue(worklistPatient.PatientId, out localMapPKey))
                    {
                        // If the remembered key is not among the current candidates, the result is
                        // null.
                        worklistLocalPatient =
                            patients.FirstOrDefault(x => x.Pkey == localMapPKey);
                    }
                    else
                    {
                        var selected = ChooseMatchedPatient(patients);
                        if (selected.Value == "Cancel")
                        {
                            var exams = worklistPatient.ExamInfos;

                            ExamsPanel.SetSourceExams(exams);
                            
                            RaisePropertyChanged(() => ExamsPanel);

                            return new PatientInfo(Guid.Empty);
                        }
                        worklistLocalPatient =
                            patients.FirstOrDefault(x => x.Pkey.ToString() == selected.Value);
                    }
                }
                else
                {
                    using (var patientContext = new PatientDbContext(true))
                    {
                        var patientKey = patientContext.Database.SqlQuery<Guid>(SelectPatientKeyByExamId, worklistExam.ExamId).FirstOrDefault();
                        worklistLocalPatient = patients.FirstOrDefault(x => x.Pkey == patientKey);
                    }
                }
            }

            return worklistLocalPatient;
        }
        /// <summary>
        /// Ignores senders that are not a PatientsWrapper or that belong to another provider.
        /// NewExam and EditPatientExam are disabled for every worklist selection. With no selected
        /// patient, infos stays null and the exams panel is cleared.
        /// </summary>
        void WorklistPatientsWraperSelectedPatientChanged(object sender, EventArgs e)
        {
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                var panelViewModel = sender as PatientsWrapper;
                if (panelViewModel == null || panelViewModel.Provider != Provider)
                    return;

                Container.NewExam.IsEnabled = false;
                Container.EditPatientExam.IsEnabled = false;

                ReadOnlyObservableCollection<ExamInfo> infos = null;
                if (PatientsPanel.SelectedPatientInfo != null)
                {
                    var patient = PatientsPanel.SelectedPatientInfo.Patient;
                    var worklistExam = GetClonedExamFromDb(patient);
                    var worklistLocalPatient = GetMatchedLocalPatient(patient, worklistExam);

                    if (worklistLocalPatient != null)
                    {
                        // An empty key means the user cancelled the choice; the exams panel has
                        // already been filled, so the handler stops here.
                        if (worklistLocalPatient.Pkey == Guid.Empty) return;

                        //protect from searching worklist repeatly
                        var panelViewModel1 = (DicomPatientsPanelViewModel)PatientsPanel;
                        // Remembering the chosen local key lets the next selection of the same
                        // worklist patient skip the choice dialog.
                        panelViewModel1.UpdateWorklistLocalPatientsMap(patient.PatientId, worklistLocalPatient.Pkey, false);

                        //Override worklist patient with locasl patient
                        var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                        var pPatient = patientManager.BeginLoadPatientWithExamProfile(worklistLocalPatient.Pkey,
                                                                                      false);

                        //merge localPatient into selectedPatient                        
                        patient.Pkey = pPatient.Pkey;
                        var localInfos = pPatient.ExamInfos;
                        foreach (var examInfo in localInfos)
                        {
                            // update the exam source state
                            var remoteExamInfo = patient.ExamInfos.FirstOrDefault(x => x.ExamId == examInfo.ExamId);
                            ExamInfo localClonedInfo;
                            if (remoteExamInfo != null)
                            {
                                remoteExamInfo.UpdatePropertyValues(examInfo);

                                // the remote study could come with file.
                                remoteExamInfo.Source = "";
                                localClonedInfo = remoteExamInfo;
                            }
                            else
                                localClonedInfo = examInfo.Clone(patient);

                            foreach (var scanFromDb in examInfo.ScanInfos)
                            {
                                var scan = scanFromDb.Clone(localClonedInfo);
                                foreach (var clipImage in scanFromDb.ClipboardImages)
                                {
                                    clipImage.Clone(scan);
                                }
                            }
                        }
                    }

                    if (worklistExam != null)
                    {
                        var messageBox = ServiceManager.Instance.GetService<IMessageBoxService>();
                        //show warn messagebox
                        if (worklistLocalPatient == null || worklistExam.Patient != null &&
                            (worklistExam.Patient.PatientId != patient.PatientId ||
                             worklistExam.Patient.FullName != patient.FullName))
                        {
                            var result = messageBox.ShowMessageBox("Warning", "PatientNotConsistOnWorklistAndLocal",
                                                                   MessageBoxButtonEnum.Ok, true);
                            if (result == MessageBoxResultExtend.Cancel)
                            {
                                ExamsPanel.SetSourceExams(null);
                                RaisePropertyChanged(() => ExamsPanel);
                                return;
                            }
                        }
                    }
                    // The selection is replaced by the merged patient, and its primary key is
                    // updated to the local key, or left unchanged if no local patient matched.
                    infos = patient.ExamInfos;
                    PatientsPanel.SelectedPatientInfo.Patient = patient;
                    PatientsPanel.SelectedPatientInfo.PatientPrimaryKey = patient.Pkey;
                }
                ExamsPanel.SetSourceExams(infos);
                RaisePropertyChanged(() => ExamsPanel);
            }
            else
                ServiceManager.MainDispatcher.BeginInvoke(new Action<object, EventArgs>(WorklistPatientsWraperSelectedPatientChanged), sender, e);
        }

        /// <summary>
        /// Events from any sender other than a DicomSearchPanelViewModel are ignored. Retrieval is
        /// queued at ApplicationIdle priority so it runs after pending UI work.
        /// </summary>
        protected override void OnSearchPanelViewModelPatientFilterChanged(object sender, EventArgs e)
        {
            var panel = sender as DicomSearchPanelViewModel;
            if (panel == null) return;
            ServiceManager.MainDispatcher.BeginInvoke(new Action<DicomSearchPanelViewModel>(RetrievePatients), System.Windows.Threading.DispatcherPriority.ApplicationIdle, panel);

        }
        /// <summary>
        /// The range runs from midnight of the start date to 23:59:59 of the stop date; for
        /// example, the 3rd to the 5th becomes 3rd 00:00:00 through 5th 23:59:59. Validation
        /// compares the dates without their times, so start and stop on the same day are accepted.
        /// An invalid range shows a warning and sends no request.
        /// </summary>
        void RetrievePatients(DicomSearchPanelViewModel search)
        {
            var start = new DateTime(search.StartDate.Year, search.StartDate.Month, search.StartDate.Day);
            var stop = new DateTime(search.StopDate.Year, search.StopDate.Month, search.StopDate.Day, 23, 59, 59);

            //proof the selected daterange is valid          
            var dt = new DateTime(search.StopDate.Year, search.StopDate.Month, search.StopDate.Day);
            if (dt < start)
            {
                var messageBox = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageBox.ShowMessageBox("Warning", "InvalidDateRange",
                                          MessageBoxButtonEnum.Ok, true);
                return;
            }


            _dicomService.RequestWorklist(start, stop, null, null, "US");
        }

        /// <summary>
        /// PatientsLoadedFinish is subscribed on each activation and unsubscribed in OnDeActive, so
        /// paired calls keep a single subscription.
        /// </summary>
        protected override void OnActive()
        {
            base.OnActive();
            var worklistPatientsPanel = PatientsPanel as DicomPatientsPanelViewModel;
            if (worklistPatientsPanel != null)
            {
                worklistPatientsPanel.PatientsLoadedFinish += DicomArchivePanelPatientsLoadedFinish;
                worklistPatientsPanel.OnActive();
            }
            if (ExamsPanel != null)
                ExamsPanel.IsActive = true;
        }

        void DicomArchivePanelPatientsLoadedFinish(object sender, EventArgs e)
        {
            CurrentPatientSelectedAndExamsLoaded();
        }

        /// <summary>
        /// Undoes OnActive: it unsubscribes, deactivates the patients panel, disconnects and clears
        /// the selected clip images, and clears the patient and exam selections. The base
        /// deactivation runs last.
        /// </summary>
        protected override void OnDeActive()
        {
            var worklistPatientsPanel = PatientsPanel as DicomPatientsPanelViewModel;
            if (worklistPatientsPanel != null)
            {
                worklistPatientsPanel.PatientsLoadedFinish -= DicomArchivePanelPatientsLoadedFinish;
                worklistPatientsPanel.OnDeActive();
            }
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
        /// SelectCurrent runs first. If the exam list is then empty, it is filled from the selected
        /// patient's exams and read again. The running exam's match by ExamId is chosen, or
        /// otherwise the exam with the latest ExamDate; with no exams the selection becomes null.
        /// </summary>
        protected override void CurrentPatientSelectedAndExamsLoaded()
        {
            Container.SelectCurrent.Execute(null);
            ExamInfo currentExam = null;
            var exams = ExamsPanel.ExamsWrapper.Exams;
            if (exams == null || exams.Count == 0)
            {
                //exams has been send in the patient selected event

                var patient = PatientsPanel.SelectedPatientInfo;
                if (patient != null && patient.Patient != null)
                {
                    ExamsPanel.SetSourceExams(patient.Patient.ExamInfos);
                    RaisePropertyChanged(() => ExamsPanel);
                    exams = ExamsPanel.ExamsWrapper.Exams;
                }
            }

            // The variable holds the list read after any reload, so it is the running exam and
            // newest exam from that list that get chosen.
            if (exams != null)
            {
                var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
                if (runningExam.CurrentExam != null)
                    currentExam = exams.FirstOrDefault(x => x.ExamId == runningExam.CurrentExam.ExamId);
                if (currentExam == null)
                    currentExam = exams.MaxItems(x => x.ExamDate).FirstOrDefault();
            }
            ExamsPanel.SelectedExamInfo = currentExam;
        }

    }
}
