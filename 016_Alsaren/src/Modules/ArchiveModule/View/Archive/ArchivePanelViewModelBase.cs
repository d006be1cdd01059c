/*
 * Holds the state and behaviour shared by archive panels: the host container, the provider, the
 * search, patients and exams panels, and a scan image cache built from the probe's scan image and
 * the clipboard service. IsActive changes route to OnActive or OnDeActive, which attach and detach
 * the same scan image handlers that keep the host's easy-compare state current. Setting
 * CreatingPatient turns PatientSelectionMode on or off, and turning it off re-runs the search.
 * Exam snapshots load off the UI thread: UpdateSnapshotImagesSource clears the snapshot collection
 * and starts a task that fills it and loads exam detail, and completion posts a refresh to the
 * main dispatcher and raises ExamLoadFinished.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Services.MessageService;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.IO;
using Alsaren.Modules.ArchiveModule.View.ViewExames;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using UtilityService;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// Represents the view model of the archive.
    /// </summary>
    public abstract class ArchivePanelViewModelBase : ActivableViewModel
    {
        /// <summary>
        /// Passed as the task tag; the snapshot collection is captured when the task is started, so
        /// the worker fills the collection read at that moment.
        /// </summary>
        private class TaskContext
        {
            public ExamInfo SelectedExam { get; set; }
            public FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo> Snapshots { get; set; }
        }
        private bool _isApplied;

        private bool _patientSelectionMode;
        private PatientInfo _creatingPatient;
        private IPatientsViewModel _patientsPanel;

        /// <summary>
        /// Occurs when the search panel view model patient filter changed.
        /// </summary>
        protected abstract void OnSearchPanelViewModelPatientFilterChanged(object sender, EventArgs e);

        /// <summary>
        /// Registers the events of the patients wrapper.
        /// </summary>
        public abstract void RegisterPatientsWrapperEvents();

        /// <summary>
        /// Unregisters the events of the patients wrapper.
        /// </summary>
        public abstract void UnregistterPatientsWrapperEvents();

        /// <summary>
        /// Gets the container.
        /// </summary>
        public ArchiveWindowHost Container { get; protected set; }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        public ArchiveProviderBase Provider { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ArchivePanelViewModelBase"/> is applied.
        /// </summary>
        public bool IsApplied
        {
            get
            {
                return _isApplied;
            }
            set
            {
                // Returns early on an unchanged value, so the container is told only on a real
                // change; because the field starts false, the first assignment of true registers
                // the panel, and a later false disables it by provider name.
                if (_isApplied == value) return;
                _isApplied = value;
                if (IsApplied)
                {
                    Container.RegisterArchivePanel(this, false);
                }
                else
                {
                    Container.DisableArchivePanel(Provider.Name);
                }
            }
        }

        /// <summary>
        /// Gets the search panel view model.
        /// </summary>
        /// <value>The search panel view model.</value>
        public SearchPanelViewModel SearchPanelViewModel { get; protected set; }

        /// <summary>
        /// Gets the patients panel.
        /// </summary>
        /// <value>The patients panel.</value>
        public IPatientsViewModel PatientsPanel
        {
            get { return _patientsPanel; }
            protected set
            {
                // Property change is raised only when a different instance is set, whether by the
                // protected setter or through SetPatientsPanel.
                if (_patientsPanel != value)
                {
                    _patientsPanel = value;
                    RaisePropertyChanged(() => PatientsPanel);
                }
            }
        }

        /// <summary>
        /// Gets the exams panel.
        /// </summary>
        /// <value>The exams panel.</value>
        public IExamsViewModel ExamsPanel { get; protected set; }

        /// <summary>
        /// Gets or sets a value indicating whether in patient selection mode.
        /// </summary>
        /// <value><c>true</c> if in patient selection mode; otherwise, <c>false</c>.</value>
        public bool PatientSelectionMode
        {
            get { return _patientSelectionMode; }
            private set
            {
                // Leaving selection mode clears the search condition and runs the search before
                // OnPatientSelectionModeChanged and the property notification run.
                if (_patientSelectionMode == value) return;
                _patientSelectionMode = value;
                if (!_patientSelectionMode)
                {
                    SearchPanelViewModel.Condition = string.Empty;
                    SearchPanelViewModel.SearchCommand.Execute(null);
                }
                OnPatientSelectionModeChanged();
                RaisePropertyChanged(() => PatientSelectionMode);
            }
        }

        /// <summary>
        /// Called when PatientSelectionMode changed.
        /// </summary>
        protected virtual void OnPatientSelectionModeChanged() { }

        /// <summary>
        /// Gets or sets the creating patient.
        /// </summary>
        /// <value>
        /// The creating patient.
        /// </value>
        public PatientInfo CreatingPatient
        {
            get { return _creatingPatient; }
            set
            {
                // Selection mode is derived from this value: a non-null creating patient turns it
                // on, null turns it off, and an unchanged value does neither.
                if (_creatingPatient == value) return;
                _creatingPatient = value;
                PatientSelectionMode = _creatingPatient != null;
            }
        }

        /// <summary>
        /// Gets or sets the scan image cache.
        /// </summary>
        /// <value>
        /// The scan image cache.
        /// </value>
        public ScanImageCache ScanImageCache { get; private set; }


        /// <summary>
        /// Updates the state of container.
        /// </summary>
        public virtual void UpdateContainerState()
        {
            // Default, restrictive button state: Import, Delete Exam, Select All and every export
            // command are off, and only Delete Patient follows the patient selection.
            Container.IsGroup1Expanded = true;
            Container.Import.IsEnabled = false;

            var patient = PatientsPanel.SelectedPatientInfo;

            Container.DeletePatient.IsEnabled = patient != null;
            Container.DeleteExam.IsEnabled = false;
            Container.DeletePatient.Description = "DeleteLocalPatient";

            Container.SelectAll.IsEnabled = false;

            if (Container.ExportDataPanelViewModel != null)
            {
                var exportCommands = Container.ExportDataPanelViewModel.QuickCommands;
                foreach (var command in exportCommands)
                {
                    command.IsEnabled = false;
                }
                Container.ExportDataPanelViewModel.MoreCommand.IsEnabled = false;
            }
        }

        /// <summary>
        /// Called when the value of <see cref="IActivable.IsActive"/> changed.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                OnActive();
            }
            else
            {
                OnDeActive();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchivePanelViewModelBase"/> class.
        /// </summary>
        protected ArchivePanelViewModelBase(ArchiveWindowHost host)
        {
            // Needs ServiceManager.Instance with its probe manager and clipboard service at
            // construction; Container is assigned last, after the cache is built.
            var probe = ServiceManager.Instance.GetService<IProbeManager>();
            var clip = ServiceManager.Instance.GetService<IClipboardService>();
            ScanImageCache = new ScanImageCache(probe.ScanImage, clip);
            Container = host;
        }

        protected virtual void OnActive()
        {
            // Attaches UpdateEasyCompareState to two scan image events and calls
            // CanEasyCompareExecute once so the state is right before any event fires; OnDeActive
            // detaches the same handlers, so activations must alternate with deactivations to
            // avoid a double subscription.
            var image = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            image.ActiveVisualChanged += UpdateEasyCompareState;
            image.ImageAreaContentChanged += UpdateEasyCompareState;
            Container.CanEasyCompareExecute();

            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            // When an exam is running, its changes are submitted to the patient manager on each
            // activation.
            if (runningExam.CurrentExam != null)
            {
                patientManager.SubmitChange(runningExam.CurrentExam, false);
            }
         }

        private void UpdateEasyCompareState(object sender, EventArgs e)
        {
            Container.CanEasyCompareExecute();
        }

        protected virtual void OnDeActive()
        {
            var image = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            image.ActiveVisualChanged -= UpdateEasyCompareState;
            image.ImageAreaContentChanged -= UpdateEasyCompareState;
        }

        #region Patients
        /// <summary>
        /// Sets the patients panel.
        /// </summary>
        public void SetPatientsPanel(IPatientsViewModel patientsPanel)
        {
            PatientsPanel = patientsPanel;
        }

        /// <summary>
        /// Occurs when the collection of the patients changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> 
        /// instance containing the event data.</param>
        public void SelectedPatientsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Acts only for a ReadOnlyObservableCollection of PatientInfoProxy; other senders are
            // ignored.
            var collection = sender as ReadOnlyObservableCollection<PatientInfoProxy>;
            if (collection != null)
            {
                var selectEnabled = collection.Count > 0;
                // Delete Patient is tied to the selection only while the local panel is the active
                // one.
                if (Container.ActiveArchivePanel == Container.LocalArchivePanel)
                {
                    Container.DeletePatient.IsEnabled = selectEnabled;
                }

                if (!selectEnabled)
                {
                    Container.SelectAll.Description = "SelectAll";
                    Container.IsSelectAll = false;
                }

                // Select All flips to UnSelect only when every listed patient is selected, e.g. 3
                // of 3; with 2 of 3 the label and flag are left as they were, and with 0 of 3 they
                // were already reset just above.
                var allSelected = collection.Count == PatientsPanel.Patients.Count && collection.Count > 0;

                if (allSelected)
                {
                    Container.SelectAll.Description = "UnSelect";
                    Container.IsSelectAll = true;
                }
            }
        }

        #endregion

        #region ScanCache
        /// <summary>
        /// Updates the scan image cache.
        /// </summary>
        public void UpdateScanImageCache()
        {
            ScanImageCache.Update();
        }
        #endregion

        public void SetSelectBtnHighlight(bool forceSet)
        {
            // forceSet resets the Select All button to its unselected, enabled state; otherwise
            // the host decides from the current patient list.
            if (forceSet)
            {
                Container.IsSelectAll = false;
                Container.SelectAll.Description = "SelectAll";
                Container.SelectAll.IsEnabled = true;
            }
            else
            {
                Container.CheckPatientsQuantity(PatientsPanel.Patients);
            }
        }

        public void SelectCurrentPatient()
        {
            // The subclass hook selects the patient and exam before the live image is unfrozen,
            // change-patient warnings are suppressed and all windows are cancelled.
            SelectCurrentPatientAndExam();

            var scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var replayVisual = scanImage.ActiveVisual as IReplayVisual;
            bool isSelectedInSharpness = false;
            // The live visual stays frozen only when the active visual is a replay whose
            // ClipImageId is among the selected clip images.
            if (replayVisual != null && !string.IsNullOrEmpty(replayVisual.ClipImageId))
            {
                isSelectedInSharpness = ExamsPanel.SelectedClipImages.Any(image => image.ImageId == replayVisual.ClipImageId);
            }
            if (isSelectedInSharpness == false)
            {//选择者剪辑图时，如果是剪细图清晰度调节界面选择，其界面不应该退出
                scanImage.LiveVisual.Freezed = false;
            }
            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            archiveService.SuppressWarningMsgOnChangePatient();
            ServiceManager.Instance.GetService<IUiService>().CancelAllWindow(null, true, false, null);
        }

        /// <summary>
        /// 选择当前病人和检查
        /// </summary>
        protected virtual void SelectCurrentPatientAndExam()
        {
        }

        /// <summary>
        /// 检查选择改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ExamInfosWrapSelectedExamChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 选择病人和检查结束之后，开始设置全局状态
        /// </summary>
        protected virtual void CurrentPatientSelectedAndExamsLoaded()
        {
        }

        /// <summary>
        /// 当进行复查检查时，需要把正在进行的检查更新到剪贴板。
        /// 但当剪贴板有数据是，不需要更新。
        /// </summary>
        protected void UpdateClipboardImages()
        {
            var clip = ServiceManager.Instance.GetService<IClipboardService>();
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (clip != null && runningExam != null)
            {
                if (runningExam.CurrentExam != null)
                {
                    // Flattens each scan's ClipboardImages in scan order and compares them in
                    // order with the clipboard; the clipboard is rebuilt only on a difference,
                    // e.g. exam images a1, b1, b2 against clipboard a1, b1 reset it and add all
                    // three.
                    var currentClipImages = runningExam.CurrentExam.ScanInfos.SelectMany(scanInfo => scanInfo.ClipboardImages).ToList();
                    if (!currentClipImages.Cast<ClipImageSource>().SequenceEqual(clip.ClipImages))
                    {
                        clip.ResetClipImageCollection();
                        clip.AddClipImages(currentClipImages);
                    }
                }
                else
                {
                    // With no running exam the clipboard is emptied.
                    clip.ResetClipImageCollection();
                }
            }
        }

        /// <summary>
        /// 更新状态参数图片区.
        /// </summary>
        protected void UpdateSnapshotImagesSource(object state)
        {
            // Takes an object state so it can be posted through the dispatcher; the cast throws
            // for anything other than an ExamInfo or null.
            var exam = (ExamInfo)state;
            // The old snapshot collection is disconnected before it is cleared, and it stays empty
            // when exam is null because no task is started.
            if (ExamsPanel.SelectedClipImages != null)
            {
                ExamsPanel.SelectedClipImages.Disconnect();
                ExamsPanel.SelectedClipImages.Clear();
            }

            if (exam != null)
            {
                var taskManager = ServiceManager.Instance.GetService<ITaskManager>();

                // The work runs as a named task through the task manager: LoadExamDetail does the
                // loading and OnLoadExamFinished runs when it ends.
                taskManager.StartNewTaskProxy("LoadExamDetail", LoadExamDetail, OnLoadExamFinished,
                    new TaskContext { SelectedExam = exam, Snapshots = ExamsPanel.SelectedClipImages });
            }
        }

        /// <summary>
        /// Raised on the main dispatcher after each exam detail task ends, whether or not it
        /// failed.
        /// </summary>
        internal event EventHandler ExamLoadFinished;

        private void OnExamLoadFinished()
        {
            // The delegate is copied first, so an unsubscription between the null check and the
            // call cannot cause a null invoke.
            var examLoadFinished = ExamLoadFinished;
            if (examLoadFinished != null) examLoadFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// On load exam detail finished.
        /// </summary>
        /// <param name="proxy">The task proxy of the finished loading task.</param>
        private void OnLoadExamFinished(TaskProxy proxy)
        {
            // ClipImagesReloaded and the event are posted to the main dispatcher at Background
            // priority even when the task failed; the exception is only logged.
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                ExamsPanel.ClipImagesReloaded();
                OnExamLoadFinished();
            }));
            if (proxy.Task.Exception != null)
            {
                Logger.WriteLineError("{0}", proxy.Task.Exception);
            }
        }

        private void LoadExamDetail(TaskProxy proxy)
        {
            var context = (TaskContext)proxy.Tag;
            var tokenSource = new CancellationTokenSource();
            // The snapshot collection is bound to the exam's ScanInfos before the details load,
            // and it shares the token source with the patient manager's LoadExamDetail.
            context.Snapshots.SetSource(context.SelectedExam.ScanInfos, tokenSource);
            // Uses the same image repository setting and default as the local panel's Initialize;
            // the folder is created if missing before it is passed as the load folder.
            string imageRoot = ResourceManager.AppSettings("PathManager", "ImageRepository", @"d:\UltrasoundImages");
            if (!Directory.Exists(imageRoot))
            {
                Directory.CreateDirectory(imageRoot);
            }
            var folder = imageRoot;
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            patientManager.LoadExamDetail(context.SelectedExam, false, folder, tokenSource);
        }
    }
}
