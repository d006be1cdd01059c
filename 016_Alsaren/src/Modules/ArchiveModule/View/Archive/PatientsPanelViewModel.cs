/*
 * Holds the patient list, the single current patient and the multi-selection for the archive's
 * patients panel. The current patient lives in PatientsWrapper, and each change is wrapped in an
 * AuditTrial record that is disposed after the change is raised. The multi-selection is a private
 * list exposed read-only and kept in step with the list view through UpdateSelection.
 * UpdateSelection uses IsTriggerByListview so that calls nested inside its own change of the
 * current patient only update the list. SelectCurrent preselects the running exam's patient only
 * while _selectionOccurred is false, that is before any selection change or after ClearSelection.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public class PatientsPanelViewModel : ViewModel, IPatientsViewModel
    {
        private SelectionMode _selectionMode;
        public event EventHandler FilterChanged;
        readonly ObservableCollection<PatientInfoProxy> _selectedPatients;
        /// <summary>
        /// Set by every change of SelectedPatientInfo and reset only by ClearSelection; it blocks
        /// SelectCurrent.
        /// </summary>
        private bool _selectionOccurred;
        public bool IsTriggerByListview { get; set; }
        private Func<PatientInfo, bool> _filter;

        public Func<PatientInfo, bool> Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                var handler = FilterChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public bool IsWorkOrder
        {
            get { return false; }
        }

        public bool IsLazyLoad { get; set; }

        public bool SupportSorting
        {
            get { return true; }
        }

        public ItemSelectActionEnum ItemsAction { get; set; }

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
                var currentPatientInfoProxy = PatientsWrapper.SelectedPatient;
                if (currentPatientInfoProxy != value)
                {
                    AuditTrial auditTrail = null;
                    // Selecting a patient logs the new one. Clearing logs the previous one. A
                    // change between proxies without a Patient logs nothing.
                    if (value != null && value.Patient != null)
                    {
                        auditTrail = new AuditTrial("Patient {0} is selected. (Name:{1}. secondId:{2}, Guid:{3})",
                                                     value.Patient.PatientId, value.Patient.FullName,
                                                     value.Patient.SecondId, value.Patient.Pkey);
                    }
                    else if (currentPatientInfoProxy != null && currentPatientInfoProxy.Patient != null)
                    {
                        auditTrail = new AuditTrial("Patient {0} is unselected.(Name:{1}. secondId:{2}, Guid:{3})",
                                                     currentPatientInfoProxy.Patient.PatientId,
                                                     currentPatientInfoProxy.Patient.FullName,
                                                     currentPatientInfoProxy.Patient.SecondId,
                                                     currentPatientInfoProxy.Patient.Pkey);
                    }
                    // The finally block disposes the audit record even if the wrapper or a
                    // property-changed listener throws, and always after the change has been
                    // raised.
                    try
                    {
                        _selectionOccurred = true;
                        PatientsWrapper.SelectedPatient = value;
                        RaisePropertyChanged(() => SelectedPatientInfo);
                    }
                    finally
                    {
                        if (auditTrail != null)
                        {
                            auditTrail.Dispose();
                        }
                    }
                }
            }
        }

        public SelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                if (_selectionMode != value)
                {
                    _selectionMode = value;
                    RaisePropertyChanged(() => SelectionMode);
                }
            }
        }

        public ReadOnlyObservableCollection<PatientInfoProxy> SelectedPatients { get; private set; }

        public SearchPanelViewModel SearchViewModel { get; protected set; }

        public PatientsPanelViewModel(
            ArchiveProviderBase provider,
            ReadOnlyObservableCollection<PatientInfoProxy> sourcePatients,
            SearchPanelViewModel searchPanelViewModel)
        {
            _selectedPatients = new ObservableCollection<PatientInfoProxy>();
            SelectedPatients = _selectedPatients.AsReadOnly();
            IsLazyLoad = true;
            // With a null source the constructor stops here, leaving PatientsWrapper and
            // SearchViewModel null, so Patients, SelectedPatientInfo and SelectCurrent need a
            // non-null source.
            if (sourcePatients == null)
                return;
            Validator.CheckArgumentNotNull(sourcePatients, "sourcePatients");
            PatientsWrapper = new PatientsWrapper(sourcePatients, provider);
            SearchViewModel = searchPanelViewModel;
        }

        public void ClearSelection()
        {
            // The flag is reset last because clearing the current patient sets it to true again.
            SelectedPatientInfo = null;
            _selectedPatients.Clear();
            UnSelect();
            _selectionOccurred = false;
        }

        public void UpdatePatientsSelection()
        {
            ClearSelection();
        }

        public void Add(PatientInfoProxy prox)
        {
            // Appends without a duplicate check and leaves the current patient unchanged.
            _selectedPatients.Add(prox);
        }

        public void UpdateSelection(IList removedItems, IList addedItems)
        {
            var flag = false;
            if (removedItems != null)
            {
                // A fixed-size list such as an array cannot shrink, so it is copied; a resizable
                // list from the caller is emptied of matched items in place.
                if (removedItems.IsFixedSize)
                {
                    removedItems = removedItems.Cast<object>().ToList();
                }
                // Walks the selection backwards so RemoveAt keeps earlier indexes valid. Each
                // removed item is matched by reference once and taken out of both lists, and the
                // loop stops when none remain. For a selection [A,B,C] with B removed, C is
                // checked first, then B matches, and the loop ends with [A,C]. flag records
                // whether the current patient was among the removed items.
                for (var i = _selectedPatients.Count - 1; i >= 0; i--)
                {
                    for (var j = removedItems.Count - 1; j >= 0; j--)
                    {
                        if (_selectedPatients[i] == removedItems[j])
                        {
                            if (!flag && SelectedPatientInfo == removedItems[j])
                            {
                                flag = true;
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
            if (addedItems != null)
            {
                // Each added item is cast to PatientInfoProxy, so an item of another type throws
                // InvalidCastException.
                foreach (PatientInfoProxy info in addedItems)
                {
                    _selectedPatients.Add(info);
                }
            }
            // A nested call made while this method sets SelectedPatientInfo below stops here,
            // after the list update.
            if (IsTriggerByListview)
            {
                //nothing
                return;
            }
            IsTriggerByListview = true;
            //if only one item, show the details directly if more than one item, show the item as only the current one
            if (addedItems != null && addedItems.Count == 1)
            {
                var sel = addedItems[0] as PatientInfoProxy;
                SelectedPatientInfo = sel;
            }
            else
            {
                if (flag)
                {
                    SelectedPatientInfo = null;
                }
            }
            IsTriggerByListview = false;

        }

        public void SelectAll()
        {
            ItemsAction = ItemSelectActionEnum.Clear;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.Select;
            RaisePropertyChanged("ItemsAction");
        }

        public void SelectCurrent()
        {
            if (!_selectionOccurred)
            {
                var service = ServiceManager.Instance.GetService<IRunningExam>();
                // A missing or default running patient clears the selection. A patient not found
                // in Patients by primary key also leaves it null.
                if (service.CurrentPatient != null && !service.CurrentPatient.IsDefault)
                {
                    var prox =
                        Patients.FirstOrDefault(
                            patientInfoProxy =>
                            patientInfoProxy != null &&
                            Equals(patientInfoProxy.PatientPrimaryKey, service.CurrentPatient.Pkey));
                    SelectedPatientInfo = prox;
                }
                else
                {
                    SelectedPatientInfo = null;
                }
            }
        }

        public void UnSelect()
        {
            // Same Clear-then-action pair as SelectAll, ending with Unselect.
            ItemsAction = ItemSelectActionEnum.Clear;
            RaisePropertyChanged("ItemsAction");

            ItemsAction = ItemSelectActionEnum.Unselect;
            RaisePropertyChanged("ItemsAction");
        }
    }
}
