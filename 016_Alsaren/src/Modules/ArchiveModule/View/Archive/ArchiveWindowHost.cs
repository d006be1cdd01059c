/*
 * Backs the archive window: it keeps every registered patient-and-exam provider panel, tracks
 * which one is active, and exposes toolbar and panel commands that act on the active panel's
 * selected patients, exams and clip images through services fetched from ServiceManager. The
 * constructor builds all commands before registering the local panel, and sets that panel as
 * active before anything reads PatientsWraper. Patient-manager events (exam ended, image deleted)
 * and state changes of a CBI sync function flow back into panel data and the EasyCompare button.
 * On close or cancel, the visuals and the running exam are re-pointed at patient objects from the
 * patient manager's cache, or loaded through it when not cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.FourDMode;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.View.Patient;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Presentation.ViewModels.Archive.Archive;
using Alsaren.Services.MessageService;
using Alsaren.Utilities;
using Alsaren.Models.SpecificImpl.Functions.CBISync;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The view host of archive window
    /// </summary>
    public class ArchiveWindowHost : ModalUiViewModel
    {
        public string ArchiveOperationGroup1 { get { return "ArchiveGroup1"; } }

        public string ArchiveOperationGroup2 { get { return "ArchiveGroup2"; } }

        private bool _isGroup1Expanded;
        /// <summary>
        /// Group 1 expanded means single selection in the local patients list, and expanding it
        /// clears that selection. The two group flags stay mutually exclusive.
        /// </summary>
        public bool IsGroup1Expanded
        {
            get { return _isGroup1Expanded; }
            set
            {
                if (_isGroup1Expanded != value)
                {
                    _isGroup1Expanded = value;
                    RaisePropertyChanged(() => IsGroup1Expanded);
                    // Always the local panel's patients list, whichever panel is active.
                    LocalArchivePanel.PatientsPanel.SelectionMode = _isGroup1Expanded ? SelectionMode.Single : SelectionMode.Multiple;
                    if (value)
                        OnUnSelect(null);
                    // Writes the other flag's backing field rather than its setter, so the
                    // IsGroup2Expanded side effects (another unselect and the SelectAll update)
                    // are not re-entered. Both notifications are still raised.
                    _isGroup2Expanded = !_isGroup1Expanded;
                    RaisePropertyChanged(() => IsGroup2Expanded);
                }
            }
        }
        private bool _isGroup2Expanded;
        /// <summary>
        /// Mirror of IsGroup1Expanded: group 2 expanded means multiple selection, and collapsing it
        /// (value false) clears the local selection.
        /// </summary>
        public bool IsGroup2Expanded
        {
            get { return _isGroup2Expanded; }
            set
            {
                if (_isGroup2Expanded != value)
                {
                    _isGroup2Expanded = value;
                    RaisePropertyChanged(() => IsGroup2Expanded);
                    LocalArchivePanel.PatientsPanel.SelectionMode = _isGroup2Expanded ? SelectionMode.Multiple : SelectionMode.Single;
                    if (!value)
                        OnUnSelect(null);
                    _isGroup1Expanded = !_isGroup2Expanded;
                    RaisePropertyChanged(() => IsGroup1Expanded);
                    // SelectAll is usable only on the local panel and only with more than one
                    // patient. For example, 2 local patients enables it, while 1 patient or a
                    // remote active panel disables it.
                    SelectAll.IsEnabled = ActiveArchivePanel == LocalArchivePanel && LocalArchivePanel.PatientsPanel.Patients.Count > 1;
                }
            }
        }

        /// <summary>
        /// Built in the constructor over the local panel's SelectedPatients collection.
        /// </summary>
        public ExportDataPanelViewModel ExportDataPanelViewModel { get; set; }

        public ItemSelectActionEnum PatientsItemsAction { get; set; }

        #region Commands
        public ButtonCommand DeleteExam { get; private set; }

        public ButtonCommand DeletePatient { get; private set; }

        public ButtonCommand EndExam { get; private set; }

        public ButtonCommand Import { get; private set; }

        public ButtonCommand NewExam { get; private set; }

        public ButtonCommand SelectAll { get; private set; }

        public Command SelectCurrent { get; private set; }

        public ButtonCommand SelectPatient { get; private set; }

        public ButtonCommand ShowReport { get; private set; }

        public ButtonCommand ViewExam { get; private set; }

        public ButtonCommand EditPatientExam { get; private set; }

        public ButtonCommand BlueTooth { get; private set; }

        public ButtonCommand Email { get; private set; }

        public ButtonCommand EasyCompare { get; private set; }
        #endregion

        /// <summary>
        /// Toggle state of the SelectAll button. CheckPatientsQuantity resets it to false whenever
        /// it re-evaluates the patients list.
        /// </summary>
        public bool IsSelectAll { get; set; }

        /// <summary>
        /// Called first in the constructor, before any panel exists, so every command is non-null
        /// when panels, group setters or event handlers touch it. Of these commands, only Import,
        /// SelectAll and SelectCurrent start enabled.
        /// </summary>
        private void InitializeButtonCommands()
        {
            //Main window toolbar items
            NewExam = new ButtonCommand("NewExam", OnNewExam)
            {
                IsEnabled = false,
                Description = "NewExam",
                Icon = IconEnum.NewExam
            };

            ShowReport = new ButtonCommand("Report", OnShowReport)
            {
                IsEnabled = false,
                Description = "Report",
                Icon = IconEnum.Report
            };

            Import = new ButtonCommand("Import", OnImport)
            {
                IsEnabled = true,
                Description = "Import",
                Icon = IconEnum.Refresh
            };

            ViewExam = new ButtonCommand("View", OnViewExam)
            {
                IsEnabled = false,
                Description = "View",
                Icon = IconEnum.View
            };

            EndExam = new ButtonCommand("EndExam", OnEndExam)
            {
                IsEnabled = false,
                Description = "EndExam",
                Icon = IconEnum.EndExam
            };

            //Patient info panel header, and exam info panel header buttons
            DeletePatient = new ButtonCommand("DeletePatient", OnDeletePatient)
            {
                IsEnabled = false,
                Description = "DeletePatient",
                Icon = IconEnum.Delete
            };

            SelectPatient = new ButtonCommand("SelectPatient", OnSelectPatient)
            {
                IsEnabled = false,
                Description = "ArchiveSelectCurrent",
                Icon = IconEnum.Select
            };

            DeleteExam = new ButtonCommand("DeleteExam", OnDeleteExam)
            {
                IsEnabled = false,
                Description = "DeleteExam",
                Icon = IconEnum.DeleteExam
            };

            SelectAll = new ButtonCommand("SelectAll", OnSelectAll)
            {
                IsEnabled = true,
                Description = "SelectAll",
                Icon = IconEnum.SelectAll
            };

            SelectCurrent = new Command("SelectCurrent", OnSelectCurrent)
            {
                IsEnabled = true
            };

            EditPatientExam = new ButtonCommand("EditExamInfo", OnEditPatientExecuted)
            {
                IsEnabled = false,
                Description = "ViewEdit",
                Icon = IconEnum.ViewReport
            };

            //Extra Archive features included information offload via bluetooth and email 
            BlueTooth = new ButtonCommand("SendViaBluetooth", OnShowBlueTooth)
            {
                IsEnabled = false,
                Description = "SendViaBluetooth",
                Icon = IconEnum.BlueTooth,
                IsVisible = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Support Mobile data transmission via Bluetooth and E-Mail", "0")
            };

            // Shares the BlueTooth visibility rule: shown only when the setting reads exactly "1",
            // and the default "0" hides it.
            Email = new ButtonCommand("SendViaEmail", OnShowEmail)
            {
                IsEnabled = false,
                Description = "SendViaEmail",
                Icon = IconEnum.Email,
                IsVisible = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Support Mobile data transmission via Bluetooth and E-Mail", "0")
            };

            // Visibility comes from an integer setting under a different key than the
            // Bluetooth/E-Mail buttons. CanEasyCompareExecute re-reads the same key and also hides
            // the button when it is not 1.
            EasyCompare = new ButtonCommand("EasyCompare", OnEasyCompareExecute)
            {
                Description = "EasyCompare",
                Icon = IconEnum.View,
                IsVisible = ResourceManager.GetValue("Product-OptionalFeatures", "Easy Compare", 0) == 1,
                IsEnabled = false
            };

            //Extra Archive features included information offload via bluetooth and email ends
            Cancel.Description = "Exit";
        }

        /// <summary>
        /// Rebinds visuals to cached or loaded patients before the base close runs.
        /// </summary>
        protected override void OnClosed()
        {
            MakeSureExamOnVisualLoadFromLocal();
            base.OnClosed();
        }

        /// <summary>
        /// Rebinds the running exam's patient and exam before the base cancel runs.
        /// </summary>
        protected override void OnCancel(object obj)
        {
            MakeSureCurrentPatientLoadFromLocal();
            base.OnCancel(obj);
        }

        /// <summary>
        /// Load patient info if it had been database-clean.
        /// </summary>
        private static void MakeSureExamOnVisualLoadFromLocal()
        {
            // Collects each distinct patient key among visuals that carry an exam. The Contains
            // check means two visuals of the same patient yield one key.
            List<Guid> patientPkeys = new List<Guid>();

            IScanImage imager = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            foreach (var visual in imager.CurrentVisuals.Values)
            {
                if (visual.ExamInfo != null && !patientPkeys.Contains(visual.ExamInfo.Patient.Pkey))
                {
                    patientPkeys.Add(visual.ExamInfo.Patient.Pkey);
                }
            }
            // No visual has an exam, so there is nothing to rebind.
            if (patientPkeys.Count == 0)
            {
                return;
            }

            //先在缓存的病人信息列表中查找所需信息，以避免重新从硬盘上装载。
            IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();

            // Patients satisfied from the cache go here; the rest are loaded below.
            var simplePatients = new List<PatientInfo>();

            foreach (var proxy in patientManager.Patients)
            {
                // Proxies whose patient is not loaded, or has no exams, are skipped, so their keys
                // stay pending and are loaded in one batch below.
                if (proxy.Patient == null || proxy.Patient.ExamInfos.Count <= 0)
                {
                    continue;
                }
                // Removing a found key means each key is matched once, and the loop can stop
                // early. Example: keys {A, B} with only A cached gives simplePatients [A] and
                // pending [B].
                int index = patientPkeys.IndexOf(proxy.PatientPrimaryKey);
                if (index >= 0)
                {
                    simplePatients.Add(proxy.Patient);
                    patientPkeys.RemoveAt(index);
                }
                if (patientPkeys.Count == 0)
                {
                    break;
                }
            }
            if (patientPkeys.Count > 0)
            {
                // All remaining keys are loaded in a single call.
                List<PatientInfo> patients = patientManager.LoadPatientInfoes(patientPkeys);
                simplePatients.AddRange(patients);
            }

            // Iterates a copy of the values, so changes to CurrentVisuals during the loop do not
            // break the enumeration.
            foreach (IVisual visual in imager.CurrentVisuals.Values.ToList())
            {
                if (visual.ExamInfo == null)
                {
                    continue;
                }

                PatientInfo patientInfo = simplePatients.Find(x => x.Pkey == visual.ExamInfo.Patient.Pkey);
                if (patientInfo != null)
                {
                    // Prefers the exam object belonging to the freshly obtained patient. When that
                    // patient has no exam with this ExamId, the visual's own exam is kept and
                    // reattached to the new patient.
                    ExamInfo examInfo = patientInfo.ExamInfos.FirstOrDefault(x => x.ExamId == visual.ExamInfo.ExamId);
                    if (examInfo == null)
                    {
                        examInfo = (ExamInfo)visual.ExamInfo;
                        examInfo.Patient = patientInfo;
                    }
                    // Exam executors take the ExamInfo directly. Every other visual is cast to
                    // IReplayVisual and receives an ExamToken built from it.
                    IExamExecutor examExecutor = visual as IExamExecutor;
                    if (examExecutor != null)
                        examExecutor.SetCurrentExam(examInfo);
                    else
                        ((IReplayVisual)visual).UpdateAssociateExam(ExamToken.FromExam(examInfo));
                }
                else
                {
                    // A visual whose patient was found neither in the cache nor by loading clears
                    // the clipboard service and stops the loop, leaving later visuals as they
                    // were.
                    ServiceManager.Instance.GetService<IClipboardService>().Clear();
                    break;
                }
            }
        }

        /// <summary>
        /// Cases: no current patient does nothing, and a patient with no proxy clears both
        /// CurrentPatient and CurrentExam. A proxy with an unloaded patient is loaded first. The
        /// current exam is then swapped for the patient's exam with the same ExamId, or reattached
        /// to the patient if none matches.
        /// </summary>
        private static void MakeSureCurrentPatientLoadFromLocal()
        {
            IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            IRunningExam runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            PatientInfo currentPatient = runningExam.CurrentPatient;
            if (currentPatient == null)
            {
                return;
            }

            PatientInfoProxy patientProxy = patientManager.Patients.FirstOrDefault(x => x.PatientPrimaryKey == currentPatient.Pkey);
            if (patientProxy != null)
            {
                if (patientProxy.Patient == null)
                {
                    // FirstOrDefault yields null if nothing loads. The result is stored in the
                    // proxy so later lookups reuse it.
                    PatientInfo patientInfo = patientManager.LoadPatientInfoes(new[] { patientProxy.PatientPrimaryKey }).FirstOrDefault();
                    patientProxy.Patient = patientInfo;
                }
                // Assigned before the null check, so a failed load leaves CurrentPatient null, and
                // the else branch then clears CurrentExam too.
                runningExam.CurrentPatient = patientProxy.Patient;
                if (patientProxy.Patient != null)
                {
                    ExamInfo currentExam = runningExam.CurrentExam;
                    if (currentExam != null)
                    {
                        ExamInfo data = patientProxy.Patient.ExamInfos.FirstOrDefault(x => x.ExamId == currentExam.ExamId);
                        if (data == null)
                        {
                            currentExam.Patient = patientProxy.Patient;
                        }
                        else
                        {
                            runningExam.CurrentExam = data;
                        }
                    }
                }
                else
                {
                    runningExam.CurrentExam = null;
                }
            }
            else
            {
                runningExam.CurrentPatient = null;
                runningExam.CurrentExam = null;
            }
        }

        /// <summary>
        /// Asks for Yes/No confirmation first. The selection is copied, in reversed order, before
        /// deletion because DeletePatients reports back through the panel's UpdatePatientsSelection
        /// callback. Afterwards the SelectAll state is recomputed and every visible panel's
        /// selection is emptied.
        /// </summary>
        private void OnDeletePatient(object e)
        {
            var result = ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("DeletePatient", "DeletePatientMessage", MessageBoxButtonEnum.YesNo, true);
            if (result == MessageBoxResultExtend.Yes)
            {
                IPatientsViewModel currentPatientPanel = ActiveArchivePanel.PatientsPanel;
                //先保存选定的病人，然后再做清除操作。
                List<PatientInfoProxy> patients = currentPatientPanel.SelectedPatients.Reverse().ToList();
                ServiceManager.Instance.GetService<IPatientManager>().DeletePatients(patients, currentPatientPanel.UpdatePatientsSelection);
                CheckPatientsQuantity(currentPatientPanel.Patients);
                ClearPatientsSelection();
            }
        }

        /// <summary>
        /// Covers only applied panels, since it goes through ArchivePanels. Each exam list is
        /// replaced by an empty read-only collection rather than cleared in place.
        /// </summary>
        private void ClearPatientsSelection()
        {
            foreach (var archivePanel in ArchivePanels)
            {
                IPatientsViewModel patientsPanel = archivePanel.PatientsPanel;
                patientsPanel.SelectedPatientInfo = null;

                IExamsViewModel examPanel = archivePanel.ExamsPanel;
                examPanel.ExamsWrapper.Exams = new ObservableCollection<ExamInfo>().AsReadOnly();
                examPanel.SelectedExamInfo = null;
            }
        }

        /// <summary>
        /// Acts on the local panel only, then re-evaluates SelectAll from its patient count.
        /// </summary>
        private void OnUnSelect(object parameter)
        {
            LocalArchivePanel.PatientsPanel.UnSelect();
            CheckPatientsQuantity(LocalArchivePanel.PatientsPanel.Patients);
        }

        /// <summary>
        /// Toggles between selecting every local patient and clearing the selection, flipping the
        /// button's Description between "SelectAll" and "UnSelect" to match.
        /// </summary>
        private void OnSelectAll(object parameter)
        {
            if (!IsSelectAll)
            {
                LocalArchivePanel.PatientsPanel.SelectAll();
                IsSelectAll = true;
                SelectAll.Description = "UnSelect";
            }
            else
            {
                LocalArchivePanel.PatientsPanel.UnSelect();
                IsSelectAll = false;
                SelectAll.Description = "SelectAll";
            }
        }

        /// <summary>
        /// Only reacts when sender is a ReadOnlyObservableCollection&lt;PatientInfoProxy&gt;;
        /// anything else, including null, is ignored. It resets the toggle to its unselected state.
        /// Example: 3 patients with the local panel active enables SelectAll.
        /// </summary>
        public void CheckPatientsQuantity(object sender)
        {
            var patients = sender as ReadOnlyObservableCollection<PatientInfoProxy>;
            if (patients != null)
            {
                IsSelectAll = false;
                SelectAll.Description = "SelectAll";
                SelectAll.IsEnabled = ActiveArchivePanel == LocalArchivePanel && patients.Count > 1;
            }
        }

        private void OnSelectPatient(object parameter)
        {
            ActiveArchivePanel.SelectCurrentPatient();
        }

        /// <summary>
        /// After confirmation, the patient manager deletes the selected exam and reports back
        /// through the exams panel's UpdateExamsSelection. For a non-local active panel, the exam
        /// is also removed from the selected proxy's in-memory patient so that panel no longer
        /// lists it.
        /// </summary>
        private void OnDeleteExam(object parameter)
        {
            var result = ServiceManager.Instance.GetService<IMessageBoxService>().ShowMessageBox("DeleteExam", "DeleteExamMessage", MessageBoxButtonEnum.YesNo, true);
            if (result == MessageBoxResultExtend.Yes)
            {
                IExamsViewModel examsPanel = ActiveArchivePanel.ExamsPanel;
                ExamInfo examInfo = examsPanel.ExamsWrapper.SelectedExam;
                var pmanager = ServiceManager.Instance.GetService<IPatientManager>();
                pmanager.DeleteExam(examInfo, examsPanel.UpdateExamsSelection);

                if (ActiveArchivePanel != LocalArchivePanel)
                {
                    var proxy = ActiveArchivePanel.PatientsPanel.SelectedPatientInfo;
                    if (proxy != null && proxy.Patient != null)
                    {
                        proxy.Patient.DeleteExam(examInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without a selected exam. After requesting the end, the button is disabled.
        /// OnEndExamDone reacts when the patient manager reports completion.
        /// </summary>
        private void OnEndExam(object parameter)
        {
            IExamsViewModel examsPanel = ActiveArchivePanel.ExamsPanel;
            if (examsPanel.ExamsWrapper.SelectedExam != null)
            {
                IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                patientManager.EndExam(examsPanel.ExamsWrapper.SelectedExam);
                EndExam.IsEnabled = false;
            }
        }

        /// <summary>
        /// Passes this host as the import view's context.
        /// </summary>
        private void OnImport(object parameter)
        {
            ServiceManager.Instance.GetService<IArchiveService>().ShowView("ImportWindow", this);
        }

        /// <summary>
        /// Uses the active panel's selected patient. With no selection, no view opens.
        /// </summary>
        private void OnNewExam(object parameter)
        {
            PatientInfoProxy proxy = PatientsWraper.SelectedPatientInfo;
            if (proxy != null)
            {
                ServiceManager.Instance.GetService<IArchiveService>().ShowView("NewExamUI", proxy.Patient);
            }
        }

        private void OnSelectCurrent(object parameter)
        {
            PatientsWraper.SelectCurrent();
        }

        /// <summary>
        /// Opens the report view for the active panel's selected exam, passing true as the second
        /// ShowReportArgs argument.
        /// </summary>
        private void OnShowReport(object parameter)
        {
            IExamsViewModel examsPanel = ActiveArchivePanel.ExamsPanel;
            ExamInfo examInfo = examsPanel.ExamsWrapper.SelectedExam;
            if (examInfo != null)
            {
                ServiceManager.Instance.GetService<IArchiveService>().ShowView("ReportWindow", new ShowReportArgs(examInfo, true));
            }
        }

        /// <summary>
        /// Pauses the active visual's cine playback before checking the selection, so playback
        /// stops even when no exam is selected. With an exam selected, this window is hidden and
        /// passed as context to the exam viewer.
        /// </summary>
        private void OnViewExam(object parameter)
        {
            var visual = ServiceManager.Instance.GetService<IProbeManager>().ScanImage.ActiveVisual;
            ICinePlayer cplayer = visual.CinePlayer;
            if (cplayer != null)
            {
                cplayer.Pause();
            }
            IExamsViewModel examsPanel = ActiveArchivePanel.ExamsPanel;
            ExamInfo examInfo = examsPanel.ExamsWrapper.SelectedExam;
            if (examInfo != null)
            {
                IsVisible = false;
                ServiceManager.Instance.GetService<IArchiveService>().ShowView("ViewExamWindow", this);
            }
        }

        /// <summary>
        /// The third context argument is the negation of the active panel's PatientSelectionMode.
        /// </summary>
        private void OnEditPatientExecuted(object parameter)
        {
            var patientProxy = PatientsWraper.SelectedPatientInfo;
            if (patientProxy != null)
            {
                var examsPanel = ActiveArchivePanel.ExamsPanel;

                ServiceManager.Instance.GetService<IArchiveService>().ShowView("EditPatientWindow",
                    new EditPatientWindowContext(patientProxy.Patient, examsPanel.ExamsWrapper.SelectedExam, !ActiveArchivePanel.PatientSelectionMode));
            }
        }

        /// <summary>
        /// Opens a Bluetooth transfer window whose content is the active panel's selected clip
        /// images.
        /// </summary>
        private void OnShowBlueTooth(object parameter)
        {
            var us = ServiceManager.Instance.GetService<IUiService>();
            var examsPanel = ActiveArchivePanel.ExamsPanel;

            var window = us.CreateWindow("TransferViaBluetoothWindow", examsPanel.SelectedClipImages);
            us.ShowUi(window);
        }

        /// <summary>
        /// Same flow as OnShowBlueTooth, with the e-mail transfer window.
        /// </summary>
        private void OnShowEmail(object parameter)
        {
            var us = ServiceManager.Instance.GetService<IUiService>();
            var examsPanel = ActiveArchivePanel.ExamsPanel;
            var window = us.CreateWindow("TransferViaEmailWindow", examsPanel.SelectedClipImages);
            us.ShowUi(window);
        }

        /// <summary>
        /// Re-evaluates enablement first, so a button left enabled by a state change still refuses
        /// to run when current conditions forbid it. All layout changes happen inside one
        /// content-guard transaction, and every window is cancelled afterwards.
        /// </summary>
        private void OnEasyCompareExecute(object args)
        {
            CanEasyCompareExecute();
            if (EasyCompare.IsEnabled)
            {
                IScanImage imager = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
                IDisposable transaction = imager.ContentGuard.StartTransaction();
                using (transaction)
                {
                    // Captured before the layout changes, because ActiveImageArea is set to B
                    // below and the cache lookup needs the area that was active before.
                    ReferenceAreaEnum currentAreaEnum = imager.ActiveImageArea;
                    if (currentAreaEnum != ReferenceAreaEnum.A)
                    {
                        // A layout whose active area is not A is first collapsed to a single A
                        // display before switching to dual.
                        imager.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Single, ReferenceAreaEnum.A, true, true);
                    }
                    //Display double visuals.
                    imager.UpdateMultiDisplayFormat(MultiDisplayFormatEnum.Dual, ReferenceAreaEnum.A, true);
                    imager.ActiveImageArea = ReferenceAreaEnum.B;

                    // A null result means the cache holds no image for the previously active area,
                    // so area B shows live content instead of a clip.
                    ClipImageSource source = ActiveArchivePanel.ScanImageCache.GetImage(currentAreaEnum);
                    if (source == null)
                    {
                        // In a 3D live mode only the 3D panel is hidden, and only when the live
                        // visual supports Tissue4DFunction.
                        if (imager.LiveVisual.ActiveMode is IThreeD)
                        {
                            Models.Base.Functions.ITissue4DFunction tissue4DFunction = imager.LiveVisual.SupportedFunctions.TryGetItem("Tissue4DFunction") as Models.Base.Functions.ITissue4DFunction;
                            if (tissue4DFunction != null)
                            {
                                //hide 3d panel
                                tissue4DFunction.Show3DPanel = false;
                            }
                        }
                        else
                        {
                            //Recover live visual content.
                            if (ActiveArchivePanel.ScanImageCache.IsLiveVisualFreezed)
                            {
                                // When the live visual was frozen, it is placed into area B and
                                // activated. Otherwise it is simply unfrozen.
                                imager.CurrentVisuals[ReferenceAreaEnum.B] = imager.LiveVisual;
                                imager.LiveVisual.Active = true;
                            }
                            else
                            {
                                imager.LiveVisual.Freezed = false;
                            }
                        }
                    }
                    else
                    {
                        var clipboard = ServiceManager.Instance.GetService<IClipboardService>();
                        clipboard.DisplayClipImage(source);
                    }

                    imager.ContentGuard.EndTransaction();
                }
                // Runs after the transaction so the display changes are complete before every
                // window, this one included, is cancelled.
                ServiceManager.Instance.GetService<IUiService>().CancelAllWindow();
            }
        }

        /// <summary>
        /// Rules in order: feature setting not 1 disables and hides the button. A special replay or
        /// live active visual disables it. A replay visual with a clip id enables it unless its
        /// mode is 3D or its tissue's Blur parameter is true. Anything else disables it. Example: a
        /// 2D replay clip with Blur false is enabled.
        /// </summary>
        public void CanEasyCompareExecute()
        {
            if (ResourceManager.GetValue("Product-OptionalFeatures", "Easy Compare", 0) != 1)
            {
                EasyCompare.IsEnabled = false;
                EasyCompare.IsVisible = false;
                return;
            }
            var imageService = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            var replayVisual = imageService.ActiveVisual as IReplayVisual;
            if (imageService.ActiveVisual is ISpecialReplayVisual || imageService.ActiveVisual is ILiveVisual)
            {
                EasyCompare.IsEnabled = false;
                return;
            }
            // A replay visual with a null or empty ClipImageId is treated like having no clip.
            if (replayVisual != null && !string.IsNullOrEmpty(replayVisual.ClipImageId))
            {
                EasyCompare.IsEnabled = !(replayVisual.ActiveMode is IThreeD);
                if (EasyCompare.IsEnabled &&
                    replayVisual.Tissue != null)
                {
                    bool blur = replayVisual.Tissue.GetParameterValue(RecordParams.Blur, false);
                    if (blur)
                    {
                        EasyCompare.IsEnabled = false;
                        return;
                    }
                }
            }
            else
            {
                EasyCompare.IsEnabled = false;
                return;
            }
        }

        #region CBISync

        /// <summary>
        /// Follows the current CBISyncDisplayFunction instance. OnRegisterCBISyncFunctionEvents
        /// moves the StateChanged handler when the instance changes.
        /// </summary>
        private readonly FunctionFacade<CBISyncDisplayFunction> _cbiSyncfunctionFacade;

        /// <summary>
        /// Disables EasyCompare while CBI sync runs and enables it otherwise. It does not consult
        /// the feature setting or visual checks, and OnEasyCompareExecute re-runs those before
        /// acting.
        /// </summary>
        private void OnCBISyncFunctionStateChanged(object sender, EventArgs e)
        {
            if (_cbiSyncfunctionFacade.Function != null && _cbiSyncfunctionFacade.Function.Running)
            {
                EasyCompare.IsEnabled = false;
            }
            else
            {
                EasyCompare.IsEnabled = true;
            }
        }

        #endregion

        /// <summary>
        /// Receives SelectionChangedEventArgs from the provider selector and routes them to
        /// OnProviderSelectionChanged.
        /// </summary>
        public ICommand ProviderSelectionChanged { get; private set; }

        /// <summary>
        /// All registered panels, including those not applied. The visible subset comes from
        /// ArchivePanels.
        /// </summary>
        private readonly NotificationList<ArchivePanelViewModelBase> _archivePanels;

        /// <summary>
        /// 获取所有已注册的病人和检查提供者
        /// </summary>
        public IReadableList<ArchivePanelViewModelBase> RegisteredPanels { get { return _archivePanels; } }

        /// <summary>
        /// 获取已注册的并且可见的病人和检查提供者
        /// </summary>
        public NotificationList<ArchivePanelViewModelBase> ArchivePanels
        {
            get
            {
                // Builds a new list on every read: applied panels only, highest provider Id first.
                // Bindings see changes only when a PropertyChanged for ArchivePanels is raised,
                // which RegisterArchivePanel and DisableArchivePanel do.
                return new NotificationList<ArchivePanelViewModelBase>(
                    _archivePanels.Where(x => x.IsApplied).OrderByDescending(x => x.Provider.Id));
            }
        }

        private ArchivePanelViewModelBase _activeArchivePanel;

        /// <summary>
        /// On a real change, the old panel is unhooked, deactivated and loses its selected patient.
        /// The new one is hooked, activated and asked to update its container state. Assigning the
        /// same panel does nothing.
        /// </summary>
        public ArchivePanelViewModelBase ActiveArchivePanel
        {
            get { return _activeArchivePanel; }
            set
            {
                if (_activeArchivePanel != value)
                {
                    if (_activeArchivePanel != null)
                    {
                        _activeArchivePanel.UnregistterPatientsWrapperEvents();
                        _activeArchivePanel.IsActive = false;
                        _activeArchivePanel.PatientsPanel.SelectedPatientInfo = null;
                    }

                    _activeArchivePanel = value;
                    if (_activeArchivePanel != null)
                    {
                        _activeArchivePanel.RegisterPatientsWrapperEvents();
                        _activeArchivePanel.IsActive = true;
                        _activeArchivePanel.UpdateContainerState();
                    }

                    RaisePropertyChanged(() => ActiveArchivePanel);
                }
            }
        }

        /// <summary>
        /// The provider switcher is needed only when more than one applied panel exists.
        /// </summary>
        public bool ArchivePanelsVisibility { get { return ArchivePanels.Count > 1; } }

        /// <summary>
        /// Both wrappers follow whichever panel is active at the time of the read.
        /// </summary>
        public IPatientsViewModel PatientsWraper { get { return ActiveArchivePanel.PatientsPanel; } }

        public IExamsViewModel ExamInfosWrap { get { return ActiveArchivePanel.ExamsPanel; } }

        /// <summary>
        /// 本地病人与检查面板。
        /// </summary>
        public ArchivePanelViewModelBase LocalArchivePanel { get { return _archivePanels.First(x => x.Provider.Name == "Local"); } }

        public IExamsViewModel LocalExamInfosWrap { get { return LocalArchivePanel.ExamsPanel; } }

        /// <summary>
        /// Switched on and off together with the active panel in OnActive and OnDeActive.
        /// </summary>
        public DiskStatusPanelViewModel DiskStatusViewModel { get; private set; }

        /// <summary>
        /// Order matters: commands exist before the local panel is built with this host, and the
        /// active panel is set before ExportDataPanelViewModel reads PatientsWraper. The CBI facade
        /// is activated last, since its callback writes EasyCompare.IsEnabled.
        /// </summary>
        public ArchiveWindowHost()
        {
            _archivePanels = new NotificationList<ArchivePanelViewModelBase>();
            InitializeButtonCommands();

            ArchivePanelViewModel localViewModels = new ArchivePanelViewModel(this);
            // Stored in the backing field, so RegisterArchivePanel below finds it already active;
            // if it assigns ActiveArchivePanel, the setter sees no change and skips its hook-up.
            _activeArchivePanel = localViewModels;
            RegisterArchivePanel(localViewModels, false);
            //仅激活Register的ArchivePanel
            _activeArchivePanel.UpdateContainerState();

            ProviderSelectionChanged = new Command("ChangeProvider", OnProviderSelectionChanged);

            ExportDataPanelViewModel = new ExportDataPanelViewModel(PatientsWraper.SelectedPatients);

            IPatientManager patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            // Patient-manager events are subscribed only when that service is available.
            if (patientManager != null)
            {
                patientManager.EndExamDone += OnEndExamDone;
                patientManager.ImageDeleted += PatientManagerOnImageDeleted;
            }

            DiskStatusViewModel = new DiskStatusPanelViewModel();

            _cbiSyncfunctionFacade = new FunctionFacade<CBISyncDisplayFunction>("CBISyncDisplayFunction", OnRegisterCBISyncFunctionEvents);
            _cbiSyncfunctionFacade.Activate();
        }

        /// <summary>
        /// Walks clip, scan, exam, patient, then removes the matching clip (by Pkey, ExamId, ScanId
        /// and ImageId) from every registered panel's loaded patient copies, hidden panels
        /// included. Proxies whose patient is not loaded are skipped.
        /// </summary>
        private void PatientManagerOnImageDeleted(object sender, ClipImageDeletedEventArgs e)
        {
            ClipImage clipImage = e.Image;
            ScanInfo scanInfo = clipImage.Scan;
            ExamInfo examInfo = scanInfo.Exam;
            PatientInfo patientInfo = examInfo.Patient;
            foreach (var archivePanel in _archivePanels)
            {
                ReadOnlyObservableCollection<PatientInfoProxy> proxies = archivePanel.PatientsPanel.Patients;
                foreach (var proxy in proxies)
                {
                    PatientInfo tmpPatientInfo = proxy.Patient;
                    if (tmpPatientInfo != null)
                    {
                        if (tmpPatientInfo.Pkey == patientInfo.Pkey)
                        {
                            ExamInfo tmpExamInfo = tmpPatientInfo.ExamInfos.FirstOrDefault(x => x.ExamId == examInfo.ExamId);
                            if (tmpExamInfo != null)
                            {
                                ScanInfo tmpScanInfo = tmpExamInfo.ScanInfos.FirstOrDefault(x => x.ScanId == scanInfo.ScanId);
                                if (tmpScanInfo != null)
                                {
                                    ClipImage tmpClipImage = tmpScanInfo.ClipboardImages.FirstOrDefault(x => x.ImageId == clipImage.ImageId);
                                    if (tmpClipImage != null)
                                    {
                                        tmpScanInfo.DeleteClipImage(tmpClipImage);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hooks the new instance, unhooks the old one, then syncs EasyCompare immediately instead
        /// of waiting for the next state change.
        /// </summary>
        private void OnRegisterCBISyncFunctionEvents(FunctionChangedArgs<CBISyncDisplayFunction> args)
        {
            if (args.NewFunction != null) { args.NewFunction.StateChanged += OnCBISyncFunctionStateChanged; }
            if (args.OldFunction != null) { args.OldFunction.StateChanged -= OnCBISyncFunctionStateChanged; }
            OnCBISyncFunctionStateChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// When the DICOM service exists and MPPS is enabled, the MPPS request is closed once the
        /// exam end is reported.
        /// </summary>
        private void OnEndExamDone(object sender, EventArgs e)
        {
            IDicomService dicomService = ServiceManager.Instance.GetService<IDicomService>();
            if (dicomService != null && dicomService.MppsEnable)
            {
                dicomService.CloseMppsRequest();
            }
        }

        /// <summary>
        /// 注册病人和检查提供者
        /// </summary>
        public void RegisterArchivePanel(ArchivePanelViewModelBase archivePanelViewModel, bool forceChangeArchivePanel = true)
        {
            // Panels are matched by Provider. A new one is stored, and if applied it refreshes the
            // lists and becomes active when already flagged active. For a known provider, the
            // passed instance is not stored, but with forceChangeArchivePanel it becomes the
            // active panel.
            var provider = _archivePanels.FirstOrDefault(x => x.Provider == archivePanelViewModel.Provider);
            if (provider == null)
            {
                //添加
                _archivePanels.Add(archivePanelViewModel);
                if (archivePanelViewModel.IsApplied)
                {
                    RaisePropertyChanged(() => ArchivePanels);
                    RaisePropertyChanged(() => ArchivePanelsVisibility);
                    if (archivePanelViewModel.IsActive)
                    {
                        ActiveArchivePanel = archivePanelViewModel;
                    }
                }
            }
            else
            {
                RaisePropertyChanged(() => ArchivePanels);
                RaisePropertyChanged(() => ArchivePanelsVisibility);
                if (forceChangeArchivePanel)
                {
                    ActiveArchivePanel = archivePanelViewModel;
                }
            }
        }

        /// <summary>
        /// 按名称禁用病人和检查提供者
        /// </summary>
        /// <param name="providerName"></param>
        public void DisableArchivePanel(string providerName)
        {
            // Changes nothing on the panel itself; a panel drops out of ArchivePanels only when
            // its IsApplied is already false. The previously active provider stays active if still
            // listed, otherwise the first listed panel, or null when none remain.
            var panel = _archivePanels.FirstOrDefault(x => x.Provider.Name == providerName);
            if (panel != null)
            {
                string activeName = ActiveArchivePanel.Provider.Name;
                RaisePropertyChanged(() => ArchivePanels);
                RaisePropertyChanged(() => ArchivePanelsVisibility);
                ActiveArchivePanel = ArchivePanels.FirstOrDefault(x => x.Provider.Name == activeName) ?? ArchivePanels.FirstOrDefault();
            }
        }

        private void OnProviderSelectionChanged(object parameter)
        {
            // Only the first added item counts, and it is mapped back to the registered panel with
            // the same Provider.
            SelectionChangedEventArgs args = parameter as SelectionChangedEventArgs;
            if (args != null)
            {
                if (args.AddedItems.Count > 0)
                {
                    ArchivePanelViewModelBase viewModel = args.AddedItems[0] as ArchivePanelViewModelBase;
                    ArchivePanelViewModelBase panel = _archivePanels.FirstOrDefault(x => viewModel != null && x.Provider == viewModel.Provider);
                    if (panel != null)
                    {
                        SetActiveArchivePanel(panel);
                    }
                }
            }
        }

        /// <summary>
        /// Every panel other than the current active one loses its selection, is unhooked and
        /// deactivated. The active panel then takes the chosen panel's patients panel and is hooked
        /// again; ActiveArchivePanel itself is not reassigned.
        /// </summary>
        private void SetActiveArchivePanel(ArchivePanelViewModelBase provider)
        {
            List<ArchivePanelViewModelBase> panels = _archivePanels.Where(x => x != ActiveArchivePanel).ToList();
            foreach (var archivePanel in panels)
            {
                archivePanel.PatientsPanel.SelectedPatientInfo = null;
                archivePanel.UnregistterPatientsWrapperEvents();
                archivePanel.IsActive = false;
            }
            ActiveArchivePanel.IsActive = true;
            ActiveArchivePanel.SetPatientsPanel(provider.PatientsPanel);
            ActiveArchivePanel.RegisterPatientsWrapperEvents();
        }

        /// <summary>
        /// Passes window activation on to the active panel and the disk status panel.
        /// </summary>
        public override void OnActive()
        {
            ActiveArchivePanel.IsActive = true;
            DiskStatusViewModel.IsActive = true;
        }

        /// <summary>
        /// Mirror of OnActive, deactivating both.
        /// </summary>
        public override void OnDeActive()
        {
            ActiveArchivePanel.IsActive = false;
            DiskStatusViewModel.IsActive = false;
        }
    }
}
