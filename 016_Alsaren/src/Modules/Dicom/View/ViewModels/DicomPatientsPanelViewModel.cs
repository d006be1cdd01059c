/*
 * Drives the patient list of the DICOM worklist panel. A PatientsWrapper over the DICOM service's
 * worklist patients supplies the list and the current patient. Each change of the current patient
 * is wrapped in an AuditTrial. OnActive and OnDeActive attach and detach the service's
 * worklist-response and current-patient events, and OnDeActive also closes the pending worklist
 * request. UpdateSelection mirrors list-view selection changes into SelectedPatients and derives
 * the current patient from them. SelectCurrent picks the worklist patient that shares an exam with
 * the running patient, but only until some selection has happened since the last ClearSelection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.Dicom.Network.Scu;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomPatientsPanelViewModel : ViewModel, IPatientsViewModel
    {
        #region Private Fields

        private readonly IDicomService _dicomService;
        /// <summary>
        /// Set by every effective change through the SelectedPatientInfo setter and reset only at
        /// the end of ClearSelection; while true, SelectCurrent leaves the selection alone.
        /// </summary>
        private bool _selectionOccurred;
        private readonly ObservableCollection<PatientInfoProxy> _selectedPatients;
        /// <summary>
        /// Maps a worklist patient id to a local patient key; it is maintained through
        /// UpdateWorklistLocalPatientsMap and emptied on deactivation.
        /// </summary>
        private readonly Dictionary<string, Guid> _worklistLocalPatientsMap; 

        #endregion Private Fields

        #region Public Properties

        public bool IsWorkOrder
        {
            get { return false; }
        }

        /// <summary>
        /// True only while UpdateSelection is applying the current-patient change, so a nested
        /// UpdateSelection call made during that time updates the selected list without touching
        /// the current patient.
        /// </summary>
        public bool IsTriggerByListview { get; private set; }

        public bool IsLazyLoad
        {
            get { return true; }
        }

        public bool SupportSorting
        {
            get { return false; }
        }

        public ArchiveProviderBase Provider { get; private set; }

        public event EventHandler FilterChanged;

        public event EventHandler PatientsLoadedFinish;

        public Func<PatientInfo, bool> Filter { get; private set; }

        public ItemSelectActionEnum ItemsAction { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public ReadOnlyObservableCollection<PatientInfoProxy> SelectedPatients { get; private set; }

        public SearchPanelViewModel SearchViewModel { get; private set; }

        public PatientsWrapper PatientsWrapper { get; private set; }

        public ReadOnlyObservableCollection<PatientInfoProxy> Patients
        {
            get { return PatientsWrapper.Patients; }
        }

        public PatientInfoProxy SelectedPatientInfo
        {
            get { return PatientsWrapper.SelectedPatient; }
            set
            {
                // The audit message names the new patient when one is selected. It names the old
                // patient when the selection is cleared. Switching from A to B therefore records
                // only B as selected. The trail is created before the change and disposed in
                // finally, even when the wrapper or the change notification throws.
                var oldPatient = PatientsWrapper.SelectedPatient;
                if (oldPatient != value)
                {
                    AuditTrial at = null;
                    if (value != null && value.Patient != null)
                    {
                        at = new AuditTrial("Patient {0} is selected. (Name:{1}. secondId:{2}, Guid:{3})",
                            value.Patient.PatientId, value.Patient.FullName, value.Patient.SecondId, value.Patient.Pkey);
                    }
                    else if (oldPatient != null && oldPatient.Patient != null)
                    {
                        at = new AuditTrial("Patient {0} is unselected.(Name:{1}. secondId:{2}, Guid:{3})",
                            oldPatient.Patient.PatientId, oldPatient.Patient.FullName, oldPatient.Patient.SecondId, oldPatient.Patient.Pkey);
                    }
                    try
                    {
                        _selectionOccurred = true;
                        PatientsWrapper.SelectedPatient = value;
                        RaisePropertyChanged(() => SelectedPatientInfo);
                    }
                    finally
                    {
                        if (at != null)
                            at.Dispose();
                    }
                }
            }
        }

        public Dictionary<string, Guid> WorklistLocalPatientsMap
        {
            get
            {
                return _worklistLocalPatientsMap;
            }
        }

        #endregion Public Properties

        #region Private Methods
        public DicomPatientsPanelViewModel(ArchiveProviderBase provider, SearchPanelViewModel searchPanelViewModel)
        {
            _dicomService = ServiceManager.Instance.GetService<IDicomService>();
            _worklistLocalPatientsMap = new Dictionary<string, Guid>();
            _selectedPatients = new ObservableCollection<PatientInfoProxy>();
            SelectedPatients = Utility.AsReadOnly(_selectedPatients);
            PatientsWrapper = new PatientsWrapper(_dicomService.WorklistPatients, provider);
                        
            SelectionMode = SelectionMode.Single;
            SearchViewModel = searchPanelViewModel;
            Provider = provider;
        }

        /// <summary>
        /// With removed set, the id is dropped if present and patientKey is ignored; otherwise the
        /// entry is added or overwritten. Example: ("P1", k1) then ("P1", k2) leaves P1 mapped to
        /// k2.
        /// </summary>
        public void UpdateWorklistLocalPatientsMap(string patientId, Guid patientKey, bool removed = false)
        {
            if (removed)
            {
                if (_worklistLocalPatientsMap.ContainsKey(patientId))
                {
                    _worklistLocalPatientsMap.Remove(patientId);
                }
            }
            else if (!_worklistLocalPatientsMap.ContainsKey(patientId))
            {
                _worklistLocalPatientsMap.Add(patientId, patientKey);
            }
            else
            {
                _worklistLocalPatientsMap[patientId] = patientKey;
            }
        }

        /// <summary>
        /// SearchViewModel must be a DicomSearchPanelViewModel, otherwise the cast throws. Reset
        /// may immediately request a worklist, so the handlers are attached before it runs.
        /// </summary>
        public void OnActive()
        {
            _dicomService.WorklistResponse += OnAchieveWorkListDone;
            _dicomService.CurrentPatientAchieved += OnCurrentPatientAchieved;
            ((DicomSearchPanelViewModel)SearchViewModel).Reset();
        }

        /// <summary>
        /// Detaching before closing the request keeps a late response from updating the status bar
        /// or selection of an inactive panel.
        /// </summary>
        public void OnDeActive()
        {
            _worklistLocalPatientsMap.Clear();
            _dicomService.CurrentPatientAchieved -= OnCurrentPatientAchieved;
            _dicomService.WorklistResponse -= OnAchieveWorkListDone;
            _dicomService.CloseWorklistRequest();
        }

        private void OnDicomPatientsLoadedFinish()
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            EventHandler patientsLoadedFinish = PatientsLoadedFinish;
            if (patientsLoadedFinish != null)
            {
                patientsLoadedFinish(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The result is reported only through the status bar text. Connection and timeout failures
        /// get their own message, and any other exception gets the generic send-failure message.
        /// </summary>
        private void OnAchieveWorkListDone(object sender, WorklistEventArgs args)
        {
            var exception = args.Exception;
            if (exception != null)
            {
                Logger.WriteLineError("Worklist exception: {0}", exception);
                string statusText;
                if (exception is DicomWorklistConnectionException)
                {
                    statusText = TranslateHelper.Translate("DICOMWorklist.ConnectionError", true, false);
                }
                else if (exception is DicomWorklistTimeoutException)
                {
                    statusText = TranslateHelper.Translate("DICOMWorklist.TimeoutError", true, false);
                }
                else
                {
                    statusText = TranslateHelper.Translate("DICOMWorklist.SendRequestFailed", true, false);
                }
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = statusText;
            }
            else
            {
                Logger.WriteLineInfo("Sam debug: Load finished");
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = TranslateHelper.Translate("DICOMWorklist.LoadFinish", true, false);
            }
        }

        /// <summary>
        /// The service passes the patient proxy as sender. A sender of any other type clears the
        /// selection, and listeners are told the load finished in either case.
        /// </summary>
        private void OnCurrentPatientAchieved(object sender, EventArgs args)
        {
            SelectedPatientInfo = sender as PatientInfoProxy;
            OnDicomPatientsLoadedFinish();
        }

        /// <summary>
        /// The flag is reset last because setting SelectedPatientInfo to null above sets it again.
        /// Resetting it earlier would leave SelectCurrent disabled.
        /// </summary>
        public void ClearSelection()
        {
            SelectedPatientInfo = null;
            _selectedPatients.Clear();
            UnSelect();
            _selectionOccurred = false;
        }

        #endregion Private Methods

        #region implement the IArchiveViewModel interface

        /// <summary>
        /// Drops the current patient's mapping, reruns the search (a new worklist request for this
        /// panel) and then clears all selection.
        /// </summary>
        public void UpdatePatientsSelection()
        {
            if(SelectedPatientInfo != null && SelectedPatientInfo.Patient != null)
            {
                UpdateWorklistLocalPatientsMap(SelectedPatientInfo.Patient.PatientId,
                    SelectedPatientInfo.Patient.Pkey, true);
            }

            SearchViewModel.SearchCommand.Execute(null);
            ClearSelection();
        }

        /// <summary>
        /// Fixed-size lists such as arrays are copied so entries can be removed. Otherwise matched
        /// entries are removed from the caller's removedItems list itself. Each removed item
        /// cancels at most one selected entry, and the scan stops as soon as every removed item has
        /// been matched.
        /// </summary>
        public void UpdateSelection(IList removedItems, IList addedItems)
        {
            bool needResetSelectedPatient = false;

            #region remove the un selected items from the collection

            if (removedItems != null)
            {
                if (removedItems.IsFixedSize)
                {
                    removedItems = removedItems.Cast<object>().ToList();
                }

                for (var i = _selectedPatients.Count - 1; i >= 0; i--)
                {
                    for (var j = removedItems.Count - 1; j >= 0; j--)
                    {
                        if (_selectedPatients[i] == removedItems[j])
                        {
                            // Records whether the current patient was among the removed items, so
                            // it can be cleared below when no single replacement is added.
                            if (!needResetSelectedPatient && SelectedPatientInfo == removedItems[j])
                            {
                                needResetSelectedPatient = true;
                            }
                            _selectedPatients.RemoveAt(i);
                            removedItems.RemoveAt(j);
                            break;
                        }
                    }
                    if (removedItems.Count == 0)
                    {
                        break;
                    }
                }
            }
            #endregion

            if (addedItems != null)
            {
                // Every added item must be a PatientInfoProxy; any other type makes the cast
                // throw.
                foreach (PatientInfoProxy obj in addedItems)
                    _selectedPatients.Add(obj);
            }

            // A call arriving while the flag is set returns here, after the selected list has been
            // updated but before the current patient is changed.
            if (IsTriggerByListview)
            {
                //do nothing
                return;
            }

            IsTriggerByListview = true;
            // Exactly one added item becomes the current patient. With none or several added, the
            // current patient is cleared only if it was removed. Example: removed [A] (current A)
            // and added [] gives null. Removed [A] and added [B] gives B.
            if (addedItems != null && addedItems.Count == 1)
            {
                PatientInfoProxy info = addedItems[0] as PatientInfoProxy;
                SelectedPatientInfo = info;
            }
            else
            {                
                if (needResetSelectedPatient)
                {
                    SelectedPatientInfo = null;
                }                
            }
            
            IsTriggerByListview = false;
        }

        /// <summary>
        /// Passing through IsInit first makes listeners see a change of ItemsAction on every call,
        /// even when SelectAll was already the value.
        /// </summary>
        public void SelectAll()
        {
            ItemsAction = ItemSelectActionEnum.IsInit;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.SelectAll;
            RaisePropertyChanged("ItemsAction");
        }

        /// <summary>
        /// Same two-step notification as SelectAll, ending at UnSelectAll, so a repeated request
        /// still reaches the view.
        /// </summary>
        public void UnSelect()
        {
            ItemsAction = ItemSelectActionEnum.IsInit;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.UnSelectAll;
            RaisePropertyChanged("ItemsAction");
        }

        /// <summary>
        /// Loads the running patient's exams and takes the first worklist patient whose exam list
        /// holds an exam with the same ExamId. That patient's Pkey string then selects the proxy.
        /// When no exam matches, the lookup below runs against an empty key string.
        /// </summary>
        public void SelectCurrent()
        {
            if (!_selectionOccurred)
            {
                var imageService = ServiceManager.Instance.GetService<IRunningExam>();
                var runningPatientInfo = imageService.CurrentPatient;
                // With no running patient, or only the default one, the current worklist selection
                // is cleared.
                if (runningPatientInfo != null && !runningPatientInfo.IsDefault)
                {
                    string worklistPatentPKey = string.Empty;
                    var pm = ServiceManager.Instance.GetService<IPatientManager>();
                    PatientInfo patientInfo = pm.BeginLoadPatientWithExamProfile(runningPatientInfo.Pkey, false);
                    foreach (var exam in patientInfo.ExamInfos)
                    {
                        var isFound = false;
                        foreach (var proxy in Patients)
                        {
                            if (proxy == null || proxy.Patient == null)
                            {
                                continue;
                            }
                            ReadOnlyObservableCollection<ExamInfo> examInfos = proxy.Patient.ExamInfos;
                            var sameExam = examInfos.FirstOrDefault(x => x.ExamId == exam.ExamId);
                            if (sameExam != null)
                            {
                                isFound = true;
                                worklistPatentPKey = proxy.Patient.Pkey.ToString();
                                break;
                            }
                        }
                        if (isFound)
                        {
                            break;
                        }
                    }

                    var item =
                        Patients.FirstOrDefault(
                            x => x != null && x.Patient != null && x.Patient.Pkey.ToString() == worklistPatentPKey);

                    SelectedPatientInfo = item;
                }
                else
                {
                    SelectedPatientInfo = null;
                }
            }
        }

        #endregion
    }
}
