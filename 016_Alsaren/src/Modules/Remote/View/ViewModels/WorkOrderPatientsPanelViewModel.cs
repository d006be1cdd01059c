/*
 * Backs the work-order patient list. The patients come from the remote diagnosis service's
 * WorkOrderPatients and are wrapped, together with the archive provider, in PatientsWrapper, which
 * also holds the single current patient. The list view reports its selection changes through
 * UpdateSelection, which keeps a separate multi-selection list and moves the current patient when
 * exactly one item is added or when the current patient is removed. Each change of the current
 * patient is written to an AuditTrial and sets a flag that keeps SelectCurrent from overriding the
 * user's choice until ClearSelection resets it. A map from patient id to local Guid is kept for
 * work-order patients and emptied on deactivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.RemoteDiagnosis;

namespace Alsaren.Modules.Remote.View.ViewModels
{
    public class WorkOrderPatientsPanelViewModel : ViewModel, IPatientsViewModel
    {
        private readonly IRemoteDiagnosisService _rdService;

        /// <summary>
        /// Set whenever SelectedPatientInfo actually changes and reset only by ClearSelection;
        /// while it is set, SelectCurrent does nothing.
        /// </summary>
        private bool _selectionOccurred;

        /// <summary>
        /// Mutable backing list for SelectedPatients; only UpdateSelection and ClearSelection
        /// change it.
        /// </summary>
        private readonly ObservableCollection<PatientInfoProxy> _selectedPatients;

        private readonly Dictionary<string, Guid> _workOrderLocalPatientsMap;

        /// <summary>
        /// FilterChanged
        /// </summary>
        public event EventHandler FilterChanged;
        /// <summary>
        /// PatientsLoadedFinish
        /// </summary>
        public event EventHandler PatientsLoadedFinish;

        /// <summary>
        /// indicate if the viewmodel is for workorder.
        /// </summary>
        public bool IsWorkOrder
        {
            get { return true; }
        }

        /// <summary>
        /// indicate if the selection trigger by listview.
        /// </summary>
        public bool IsTriggerByListview
        {
            get;
            private set;
        }

        /// <summary>
        /// indicate if supports lazy load.
        /// </summary>
        public bool IsLazyLoad
        {
            get { return true; }
        }

        /// <summary>
        /// indicate if supports sorting.
        /// When it is false, the listview will not
        /// support sorting by columns header click.
        /// </summary>
        public bool SupportSorting
        {
            get { return false; }
        }

        /// <summary>
        /// Provider
        /// </summary>
        public ArchiveProviderBase Provider
        {
            get;
            private set;
        }

        /// <summary>
        /// Filter
        /// </summary>
        public Func<PatientInfo, bool> Filter
        {
            get;
            private set;
        }

        /// <summary>
        /// Notify the patient listview to select all or unselect all by
        /// checking/unchecking the watermark.
        /// </summary>
        public ItemSelectActionEnum ItemsAction { get; set; }

        /// <summary>
        /// PatientList SelectMode
        /// </summary>
        public SelectionMode SelectionMode { get; set; }

        /// <summary>
        /// SelectedPatients
        /// </summary>
        public ReadOnlyObservableCollection<PatientInfoProxy> SelectedPatients
        {
            get;
            private set;
        }

        /// <summary>
        /// SearchViewModel
        /// </summary>
        public SearchPanelViewModel SearchViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// PatientsWrapper
        /// </summary>
        public PatientsWrapper PatientsWrapper
        {
            get;
            private set;
        }

        /// <summary>
        /// Patients
        /// </summary>
        public ReadOnlyObservableCollection<PatientInfoProxy> Patients
        {
            get
            {
                return PatientsWrapper.Patients;
            }
        }

        /// <summary>
        /// SelectedPatientInfo
        /// </summary>
        public PatientInfoProxy SelectedPatientInfo
        {
            get
            {
                return PatientsWrapper.SelectedPatient;
            }

            set
            {
                // Reassigning the current patient writes no audit entry and leaves
                // _selectionOccurred unchanged.
                if (PatientsWrapper.SelectedPatient == value)
                {
                    return;
                }

                PatientInfoProxy proxy = PatientsWrapper.SelectedPatient;
                // The audit names the new patient when one with Patient data is selected, and
                // otherwise the previous patient as unselected; when neither has Patient data the
                // resource is null, which a using statement allows.
                using (AuditTrial audit = value != null && value.Patient != null
                                              ? new AuditTrial(
                                                    "Patient {0} is selected. (Name:{1}. secondId:{2}, Guid:{3})",
                                                    value.Patient.PatientId, value.Patient.FullName, value.Patient.SecondId, value.Patient.Pkey)
                                              : proxy != null && proxy.Patient != null
                                                    ? new AuditTrial(
                                                          "Patient {0} is unselected.(Name:{1}. secondId:{2}, Guid:{3})",
                                                          proxy.Patient.PatientId, proxy.Patient.FullName, proxy.Patient.SecondId,
                                                          proxy.Patient.Pkey)
                                                    : null)
                {
                    // These steps run inside the using scope, so the AuditTrial is disposed only
                    // after the wrapper holds the new patient and listeners have been notified.
                    this._selectionOccurred = true;
                    PatientsWrapper.SelectedPatient = value;
                    RaisePropertyChanged(() => SelectedPatientInfo);
                }
            }
        }

        /// <summary>
        /// When open WorkSheet at the first time, create LocalGuid with PatientID.
        /// For the SecondID will change when SecondID replaces with workOrderPateint's SecondID.
        /// </summary>
        public Dictionary<string, Guid> WorkOrderLocalPatientsMap
        {
            // Returns the live dictionary, not a copy, so callers see and can change the same
            // entries this class updates.
            get { return _workOrderLocalPatientsMap; }
        }

        /// <summary>
        /// ctor
        /// </summary>
        public WorkOrderPatientsPanelViewModel(ArchiveProviderBase provider, SearchPanelViewModel searchPanelViewModel)
        {
            // The patient list shown is the service's WorkOrderPatients collection, which is
            // handed to PatientsWrapper together with the provider.
            this._rdService = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            this._workOrderLocalPatientsMap = new Dictionary<string, Guid>();
            this._selectedPatients = new ObservableCollection<PatientInfoProxy>();
            // SelectedPatients is a read-only view over _selectedPatients, so bindings see its
            // changes but cannot modify it.
            this.SelectedPatients = this._selectedPatients.AsReadOnly();
            this.PatientsWrapper = new PatientsWrapper(this._rdService.WorkOrderPatients, provider);
            this.SelectionMode = SelectionMode.Single;
            this.SearchViewModel = searchPanelViewModel;
            this.Provider = provider;
        }

        /// <summary>
        /// Update the WorkOrderLocalGuidToPatientIDMap.
        /// </summary>
        /// <param name="patientId">PatientID Can't beNull</param>
        /// <param name="patientKey">Can't be EmptyGuid.</param>
        /// <param name="removed">removed from WorkOrderLPMap</param>
        public void UpdateWorkOrderLocalPatientsMap(string patientId, Guid patientKey, bool removed = false)
        {
            // Example: ("P1", g1) adds P1 mapped to g1; ("P1", g2) overwrites that entry with g2;
            // ("P1", any key, true) removes it, and removing an id that is absent does nothing. A
            // null patientId throws from the dictionary in both branches.
            if (removed)
            {
                if (this._workOrderLocalPatientsMap.ContainsKey(patientId))
                {
                    this._workOrderLocalPatientsMap.Remove(patientId);
                }
            }
            else
            {
                if (!this._workOrderLocalPatientsMap.ContainsKey(patientId))
                {
                    this._workOrderLocalPatientsMap.Add(patientId, patientKey);
                }
                else
                {
                    this._workOrderLocalPatientsMap[patientId] = patientKey;
                }
            }
        }

        /// <summary>
        /// OnActive
        /// </summary>
        public void OnActive()
        {
            ((WorkOrderSearchPanelViewModel)SearchViewModel).Reset();
        }

        /// <summary>
        /// OnDeActive
        /// </summary>
        public void OnDeActive()
        {
            // Emptied on each deactivation, so ids mapped in one session do not carry over to the
            // next.
            this._workOrderLocalPatientsMap.Clear();
        }

        /// <summary>
        /// ClearSelection
        /// </summary>
        public void ClearSelection()
        {
            // Clearing SelectedPatientInfo may set _selectionOccurred, so the flag is reset last;
            // this lets SelectCurrent pick the running patient again.
            this.SelectedPatientInfo = null;
            this._selectedPatients.Clear();
            // Also sends a Clear action to the list view through ItemsAction.
            this.UnSelect();
            this._selectionOccurred = false;
        }

        /// <summary>
        /// UpdatePatientsSelection
        /// </summary>
        public void UpdatePatientsSelection()
        {
            if (SelectedPatientInfo != null && SelectedPatientInfo.Patient != null)
            {
                // The current patient's map entry is removed before the search runs again, and the
                // selection is cleared afterwards.
                this.UpdateWorkOrderLocalPatientsMap(SelectedPatientInfo.Patient.PatientId, SelectedPatientInfo.Patient.Pkey, true);
            }

            this.SearchViewModel.SearchCommand.Execute(null);
            this.ClearSelection();
        }

        /// <summary>
        /// UpdateSelection
        /// </summary>
        public void UpdateSelection(IList removedItems, IList addedItems)
        {
            var selectedChanged = false;
            if (removedItems != null)
            {
                // Fixed-size lists such as arrays do not allow items to be removed, so they are
                // copied into a List first; any other list passed in is changed in place.
                if (removedItems.IsFixedSize)
                {
                    removedItems = removedItems.Cast<object>().ToList();
                }
                // Both loops run backwards so that RemoveAt does not shift indices still to be
                // visited. Each match removes one selected entry and the removed item that matched
                // it, and the scan ends once every removed item is matched. Items are compared by
                // reference.
                for (var i = this._selectedPatients.Count - 1; i >= 0; i--)
                {
                    for (var j = removedItems.Count - 1; j >= 0; j--)
                    {
                        if (this._selectedPatients[i] == removedItems[j])
                        {
                            // Records whether the current patient was among the removed items, so
                            // that it can be cleared below.
                            if (!selectedChanged && SelectedPatientInfo == removedItems[j])
                            {
                                selectedChanged = true;
                            }
                            this._selectedPatients.RemoveAt(i);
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
            if (addedItems != null)
            {
                // Each added item is cast to PatientInfoProxy; an item of any other type throws
                // InvalidCastException.
                foreach (PatientInfoProxy proxy in addedItems)
                {
                    this._selectedPatients.Add(proxy);
                }
            }

            // Reentry guard: setting SelectedPatientInfo below may lead to a nested call, and
            // while the flag is set such a call only updates the selected list.
            if (this.IsTriggerByListview)
            {
                return;
            }

            this.IsTriggerByListview = true;
            // Example: removing A (the current patient) and adding B makes B current; removing A
            // and adding B and C clears the current patient; adding B and C while A stays leaves A
            // current.
            if (addedItems != null && addedItems.Count == 1)
            {
                var item = addedItems[0] as PatientInfoProxy;
                this.SelectedPatientInfo = item;
            }
            else
            {
                if (selectedChanged)
                {
                    this.SelectedPatientInfo = null;
                }
            }
            this.IsTriggerByListview = false;
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        public void SelectAll()
        {
            // Passing through None first makes each call raise a change even when ItemsAction
            // already holds All, so repeated requests still reach the list view.
            this.ItemsAction = ItemSelectActionEnum.None;
            this.RaisePropertyChanged("ItemsAction");
            this.ItemsAction = ItemSelectActionEnum.All;
            this.RaisePropertyChanged("ItemsAction");
        }

        /// <summary>
        /// UnSelect
        /// </summary>
        public void UnSelect()
        {
            // Same None-then-target pattern as SelectAll, here ending in Clear.
            this.ItemsAction = ItemSelectActionEnum.None;
            this.RaisePropertyChanged("ItemsAction");
            this.ItemsAction = ItemSelectActionEnum.Clear;
            this.RaisePropertyChanged("ItemsAction");
        }

        /// <summary>
        /// SelectCurrent
        /// </summary>
        public void SelectCurrent()
        {
            // Once the current patient has changed since the last ClearSelection, the user's
            // choice is kept.
            if (this._selectionOccurred)
            {
                return;
            }

            IRunningExam examService = ServiceManager.Instance.GetService<IRunningExam>();
            PatientInfo patient = examService.CurrentPatient;
            // A missing or default running patient clears the selection instead.
            if (patient != null && !patient.IsDefault)
            {
                string workOrderPatentPKey = string.Empty;
                IPatientManager PatientManager = ServiceManager.Instance.GetService<IPatientManager>();
                PatientInfo fullPatient = PatientManager.BeginLoadPatientWithExamProfile(patient.Pkey, false);
                // Finds the first exam of the running patient that also appears, by ExamId, under
                // a work-order patient, and records that patient's Pkey as text; both loops stop
                // at the first match.
                foreach (ExamInfo runningExam in fullPatient.ExamInfos)
                {
                    bool matchedWorkorder = false;
                    foreach (PatientInfoProxy patientProxy in this.Patients)
                    {
                        // Empty proxies and proxies without Patient data are skipped here and in
                        // the lookup below.
                        if (patientProxy == null || patientProxy.Patient == null)
                        {
                            continue;
                        }
                        var info = patientProxy.Patient.ExamInfos.FirstOrDefault(x => x.ExamId == runningExam.ExamId);
                        if (info != null)
                        {
                            matchedWorkorder = true;
                            workOrderPatentPKey = patientProxy.Patient.Pkey.ToString();
                            break;
                        }
                    }
                    if (matchedWorkorder)
                    {
                        break;
                    }
                }

                // If no exam matched, no proxy is found and the current patient becomes null; any
                // change made here also sets _selectionOccurred, so later calls do nothing until
                // ClearSelection.
                var workOrderPatientProxy = this.Patients.FirstOrDefault(x => x != null && x.Patient != null && x.Patient.Pkey.ToString() == workOrderPatentPKey);
                this.SelectedPatientInfo = workOrderPatientProxy;
            }
            else
            {
                this.SelectedPatientInfo = null;
            }
        }
    }
}
