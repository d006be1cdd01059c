/*
 * Tracks the current patient and exam and keeps them in step with the scanner's active visual, the
 * live visual and the clipboard. PostInitialize wires the handlers. A change of active visual or
 * of its exam, or the display of a clip image, sets CurrentPatient and then CurrentExam, and each
 * setter raises its changed event. The CurrentExam setter detaches measure items from the old exam
 * and hands the new exam to an unfrozen live visual still showing the old one. It then reloads the
 * clipboard unless the scoped _allowsMultiExamsInClipboard flag keeps both exams listed.
 * EnsureCurrentExamAvailable reuses or creates an exam when none is usable, for instance when the
 * clipboard asks for a new image container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ProbeAndApplications;

namespace Alsaren.Modules.ExamInfoModule
{
    public class RunningExamImpl : NotificationObject, IRunningExam, IPostInitialize
    {
        #region Fields

        /// <summary>
        /// Set true only inside try/finally scopes around exam changes and reset to false
        /// afterwards. While it is true, the CurrentExam setter keeps _clipboardExams if the new
        /// exam is already listed there.
        /// </summary>
        private bool _allowsMultiExamsInClipboard;
        /// <summary>
        /// Ids of exams whose images may share the clipboard; only EnsureCurrentExamAvailable adds
        /// to it, and it adds the old and the new exam.
        /// </summary>
        private readonly List<string> _clipboardExams = new List<string>();
        private bool _addOneWeekToEddCalc;
        private ExamInfo _currentExam;
        private PatientInfo _currentPatient;
        private ClipImage _snapshot;
        private ReferenceAreaEnum _snapshotArea;
        private IVisual _activeVisual;
        /// <summary>
        /// An image-count check in EnsureCurrentExamAvailable closes the current exam once it holds
        /// more than this many clip images in total.
        /// </summary>
        private const int MaxImageCount = 50;
        private IScanImage _scanImage;
        #endregion

        #region Properties

        public ExamInfo CurrentExam
        {
            get { return _currentExam; }
            set
            {
                if (_currentExam != value)
                {
                    if (_currentExam != null)
                    {// reset image to ensure no image is now have the link to the old MeasuerGroup
                        foreach (var image in _currentExam.ScanNodes)
                        {
                            if (image != null && image.IsEmpty != true)
                                image.DetachMeasureItem();
                        }
                    }

                    // _scanImage is assigned in PostInitialize, so replacing a non-null exam
                    // before then would dereference null here.
                    if (_currentExam != null && !_scanImage.LiveVisual.Freezed &&
                        _scanImage.LiveVisual.ExamInfo != null && _scanImage.LiveVisual.ExamInfo.ExamId == _currentExam.ExamId)
                    {// let the live visual forgot the old ExamInfo if the old exam info is the ExamInfo of the LiveVisual.
                        ((IExamExecutor)_scanImage.LiveVisual).SetCurrentExam(value);
                    }
                    _currentExam = value;
                    // Example: EnsureCurrentExamAvailable lists exams A and B and then switches to
                    // B. B is in the list, so the list stays; because it is non-empty, the
                    // clipboard is not reloaded and A's images stay shown. Switching to any exam
                    // outside the list clears the list and reloads the clipboard from that exam's
                    // scans.
                    if (!(_allowsMultiExamsInClipboard && _currentExam != null && _clipboardExams.Contains(_currentExam.ExamId)))
                    {
                        _clipboardExams.Clear();
                    }
                    // CurrentExamChanged listeners run before PropertyChanged and before the
                    // clipboard refresh.
                    OnCurrentItemChanged(CurrentExamChanged);
                    RaisePropertyChanged(() => CurrentExam);
                    if (_clipboardExams.Count == 0)
                    {
                        UpdateClipboardImages();
                    }
                }
            }
        }

        public PatientInfo CurrentPatient
        {
            get { return _currentPatient; }
            set
            {
                if (_currentPatient != value)
                {
                    _currentPatient = value;
                    OnCurrentItemChanged(CurrentPatientChanged);
                    RaisePropertyChanged(() => CurrentPatient);
                }
            }
        }
        public ClipImage Snapshot
        {
            get { return _snapshot; }
            internal set
            {
                if (_snapshot != value)
                {
                    _snapshot = value;
                    RaisePropertyChanged(() => Snapshot);
                }
            }
        }

        public ReferenceAreaEnum SnapshotArea
        {
            get { return _snapshotArea; }
            internal set
            {
                if (_snapshotArea != value)
                {
                    _snapshotArea = value;
                    RaisePropertyChanged(() => SnapshotArea);
                }
            }
        }
        #endregion

        #region Events
        public event EventHandler CurrentExamChanged;
        public event EventHandler CurrentPatientChanged;

        #endregion

        #region Methods
        /// <summary>
        /// Returns true when it had to switch exams and false when the current one was usable. With
        /// checkImageCount, scans holding 20, 20 and 11 images (51) close the current exam, while
        /// exactly 50 does not. Without a patient it creates a default one. It then reuses an open
        /// exam of that patient, picked by MaxItems on ExamDate, or creates a new exam that
        /// inherits the patient's IsDefault.
        /// </summary>
        public bool EnsureCurrentExamAvailable(bool checkImageCount = false)
        {
            var shouldCreateNewExam = checkImageCount && CurrentExam != null &&
                                      CurrentExam.ScanInfos.Aggregate(0, (sum, scan) => sum + scan.ClipboardImages.Count) > MaxImageCount;
            
            if(shouldCreateNewExam)
            {
                CurrentExam.IsClosed = true;
            }

            if (CurrentExam == null || CurrentExam.IsClosed)
            {
                if (CurrentPatient == null)
                {
                    CurrentPatient = new PatientInfo(Guid.NewGuid()) {IsDefault = true};
                }
                var exam = CurrentPatient.ExamInfos.Where(exam1 => !exam1.IsClosed).MaxItems(openExam => openExam.ExamDate).FirstOrDefault();
                if (exam == null)
                {
                    if (!CurrentPatient.IsDefault)
                    {
                        var statusDisplay = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
                        if (statusDisplay != null)
                        {
							statusDisplay.StatusText = TranslateHelper.Translate("NewExamCreatedForInfo");
                        }
                    }
                    exam = new ExamInfo(CurrentPatient) { IsDefault = CurrentPatient.IsDefault };
                }
                // Without the image check, both the old and the new exam are listed so the
                // clipboard keeps the old images; with it, the clipboard is cleared and reloaded
                // for the new exam. The finally block resets the flag even if the switch throws.
                _allowsMultiExamsInClipboard = !checkImageCount;
                try
                {
                    if(_allowsMultiExamsInClipboard && CurrentExam != null)
                    {
                        _clipboardExams.Clear();
                        _clipboardExams.Add(CurrentExam.ExamId);
                        _clipboardExams.Add(exam.ExamId);
                    }
                    CurrentExam = exam;
                    // A live visual with no exam is bound to the new one; a visual already bound
                    // is handled only by the setter's own rule.
                    if (_scanImage.LiveVisual.ExamInfo == null)
                        ((IExamExecutor)_scanImage.LiveVisual).SetCurrentExam(CurrentExam);
                }
                finally
                {
                    _allowsMultiExamsInClipboard = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to a new GUID string when no id generator service is registered.
        /// </summary>
        public string GenerateUid()
        {
            var uidGenerator = ServiceManager.Instance.GetService<IIdGeneratorService>();
            return uidGenerator != null ? uidGenerator.Generate() : Guid.NewGuid().ToString();
        }

        public bool UpdatePatientIndexProperties()
        {
            return false;
        }
        /// <summary>
        /// Clears the clipboard's collection and refills it with the clip images of every scan of
        /// the current exam, or leaves it empty when there is no current exam.
        /// </summary>
        private void UpdateClipboardImages()
        {
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            if (clipboardService != null)  // clipboard module may not be loaded
            {
                clipboardService.ResetClipImageCollection();
                if (CurrentExam != null)
                {
                    var clipImages = CurrentExam.ScanInfos.SelectMany((ScanInfo scanInfo) => scanInfo.ClipboardImages);
                    clipboardService.AddClipImages(clipImages);
                }
            }
        }

        private void OnCurrentItemChanged(EventHandler handler)
        {
            // Copying the delegate to a local first means an unsubscribe between the null test and
            // the call cannot leave a null to invoke.
            var eventObject = handler;
            if (eventObject != null)
                eventObject(this, EventArgs.Empty);
        }
        #endregion

        #region IPostInitialize Members

        /// <summary>
        /// Subscribes to application lookups, clipboard display, and the scan image's visual and
        /// live scan events, makes the clipboard's locally stored images clips of its exam, then syncs once
        /// with the current active visual.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {// handle CurrentApplicationRetrieve event
            ProbeApplicationConfigurationManager.CurrentApplicationRetrieve +=
                OnCurrentApplicationRetrieve;
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            clipboardService.ClipImageStartDisplay +=
                OnClipImageStartDisplay;
            // When the image is not saved locally, the creator returns a DefaultClipImage
            // unrelated to any exam. Otherwise it first runs the image-count check, which can
            // close a full exam and switch to another, and then asks the resulting current exam
            // for a clip image.
            clipboardService.RegisterClipImageContainerCreator((saveOnLocal, source) =>
            {
                if (!saveOnLocal)
                {
                    return new DefaultClipImage();
                }
                EnsureCurrentExamAvailable(true);
                return CurrentExam.GetClipImage();
            });

            // EnsureCurrentExamAvailable and the CurrentExam setter dereference _scanImage, so
            // they rely on this assignment.
            _scanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;

            _scanImage.ActiveVisualChanged += OnScanImageActiveVisualChanged;
            ((IExamExecutor)_scanImage.LiveVisual).StartScan += OnStartScan;
            ((IExamExecutor)_scanImage.LiveVisual).ScanBlocked += OnScanBlocked;

            // Called once with null arguments so the visual that is already active is adopted.
            OnScanImageActiveVisualChanged(null,null);
        }

        /// <summary>
        /// Supplying the current exam and setting Handled answers the blocked scan from here.
        /// </summary>
        private void OnScanBlocked(object sender, ScanBlockedEventArgs e)
        {
            e.CurrentExam = CurrentExam;
            e.Handled = true;
        }

        /// <summary>
        /// Binds the live visual to whatever exam is current each time a scan starts.
        /// </summary>
        private void OnStartScan(object sender, EventArgs e)
        {
            ((IExamExecutor)_scanImage.LiveVisual).SetCurrentExam(CurrentExam);
        }
        #region live visual and clipboard synchronization

        /// <summary>
        /// The setter moves the ExamInfoChanged subscription from the old visual to the new one and
        /// then syncs at once, so patient and exam follow the new visual even if its exam never
        /// changes.
        /// </summary>
        private IVisual ActiveVisual
        {
            get
            {
                return _activeVisual;
            }
            set
            {
                if (_activeVisual != value)
                {
                    if (_activeVisual != null)
                    {
                        _activeVisual.ExamInfoChanged -= OnActiveVisualExamInfoChanged;
                    }
                    _activeVisual = value;
                    if (_activeVisual != null)
                    {
                        _activeVisual.ExamInfoChanged += OnActiveVisualExamInfoChanged;
                    }
                    OnActiveVisualExamInfoChanged(null, null);
                }

            }
        }

        /// <summary>
        /// The patient is set before the exam, so CurrentPatient already matches when
        /// CurrentExamChanged fires; no visual, or a visual without an exam, clears both.
        /// </summary>
        private void OnActiveVisualExamInfoChanged(object sender, EventArgs e)
        {
            if (ActiveVisual != null && ActiveVisual.ExamInfo != null)
            {
                CurrentPatient = (PatientInfo)ActiveVisual.ExamInfo.Patient;
                CurrentExam = (ExamInfo)ActiveVisual.ExamInfo;
            }
            else
            {
                CurrentPatient = null;
                CurrentExam = null;
            }
        }

        /// <summary>
        /// The flag is raised only while the active visual is adopted, so an exam still listed in
        /// _clipboardExams keeps the clipboard contents.
        /// </summary>
        private void OnScanImageActiveVisualChanged(object sender, EventArgs e)
        {
           try
		   {
			   _allowsMultiExamsInClipboard = true;
			   ActiveVisual = _scanImage.ActiveVisual;
		   }
		   finally
		   {
		   	   _allowsMultiExamsInClipboard = false;
		   }
        }

        /// <summary>
        /// The displayed clip image must implement IClipImageSource; its scan's exam and patient
        /// become current under the same clipboard-preserving flag.
        /// </summary>
        private void OnClipImageStartDisplay(object sender, ClipImageStartDisplayEventArgs e)
        {
            try
            {
                _allowsMultiExamsInClipboard = true;
                var scanInfo = ((IClipImageSource)e.ClipImage).ScanInfo;
                CurrentPatient = (PatientInfo)scanInfo.Exam.Patient;
                CurrentExam = (ExamInfo)scanInfo.Exam;
            }
            finally
            {
                _allowsMultiExamsInClipboard = false;
            }
        }
        #endregion

        #region own application retrieving for measure
        /// <summary>
        /// If neither the current exam's scan nor the last replayed scan has the requested
        /// application id, args.Application is not assigned here.
        /// </summary>
        private void OnCurrentApplicationRetrieve(object sender, ApplicationRetrieveEventArgs args)
        {
            // Search the acquired images by Id from the current exam
            if (CurrentExam != null)
            {
                ScanInfo scanInfo = CurrentExam.GetScan();
                if (scanInfo != null)
                {
                    if (scanInfo.ApplicationInfo.Id == args.ApplicationId)
                    {
                        args.Application = scanInfo.ApplicationInfo;
                    }
                }
            }

            // if the application is not succeed retrieved from acquired images,查找回放
            if (args.Application == null)
            {
                var lastReplayedScanManager = ServiceManager.Instance.GetService<ILastReplayedScanManager>();
                if (lastReplayedScanManager != null)
                {
                    if (lastReplayedScanManager.LastReplayedScan != null)
                    {
                        if (lastReplayedScanManager.LastReplayedScan.ApplicationInfo.Id ==
                            args.ApplicationId)
                        {
                            args.Application = lastReplayedScanManager.LastReplayedScan.ApplicationInfo;
                        }
                    }
                }
            }
        }
        #endregion


        #endregion

    }
}
