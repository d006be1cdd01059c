using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The patient list of an archive panel: the patients its provider gives and the one selected,
    /// whose change it announces. The list's records load lazily: a page of patients from the
    /// first one in view (the list scrolls by items) gets its record from the patient manager.
    /// </summary>
    public class PatientsWrapper
    {
        private const int PageSize = 30;
        private PatientInfoProxy _selectedPatient;
        private int _firstVisible;

        public PatientsWrapper(ReadOnlyObservableCollection<PatientInfoProxy> patients, ArchiveProviderBase provider)
        {
            Patients = patients;
            Provider = provider;
        }

        public event EventHandler SelectedPatientChanged;

        public ReadOnlyObservableCollection<PatientInfoProxy> Patients { get; private set; }

        public ArchiveProviderBase Provider { get; private set; }

        public PatientInfoProxy SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                if (_selectedPatient != value)
                {
                    _selectedPatient = value;
                    var handler = SelectedPatientChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>Patients were added or removed: the page in view loads the records it lacks.</summary>
        public void UpdatePatientProxy(bool loadExternalData)
        {
            LoadPage(loadExternalData);
        }

        /// <summary>The list was replaced: the first page loads.</summary>
        public void Reset(bool loadExternalData)
        {
            _firstVisible = 0;
            LoadPage(loadExternalData);
        }

        /// <summary>The list scrolled to the offset (in items): the page from there loads.</summary>
        public void UpdatePatientProxyTriggerByScroll(double verticalOffset, double extentHeightChange, bool loadExternalData)
        {
            _firstVisible = Math.Max(0, (int)verticalOffset);
            LoadPage(loadExternalData);
        }

        /// <summary>
        /// True when the patient left selected is not in the page in view (or no longer in the
        /// list), so its record can be dropped.
        /// </summary>
        public bool RemoveInvisibleSelectedPatient(Guid patientKey)
        {
            var index = Patients.TakeWhile(x => x.PatientPrimaryKey != patientKey).Count();
            return index == Patients.Count || index < _firstVisible || index >= _firstVisible + PageSize;
        }

        /// <summary>
        /// Loads the records of the page's patients that have none; with loadExternalData their
        /// exams, scans and images too.
        /// </summary>
        private void LoadPage(bool loadExternalData)
        {
            var missing = Patients.Skip(_firstVisible).Take(PageSize).Where(x => x.Patient == null).ToList();
            if (missing.Count == 0)
            {
                return;
            }
            var patients = ServiceManager.Instance.GetService<IPatientManager>()
                .LoadPatientInfoes(missing.Select(x => x.PatientPrimaryKey), loadExternalData);
            foreach (var proxy in missing)
            {
                proxy.Patient = patients.FirstOrDefault(x => x.Pkey == proxy.PatientPrimaryKey);
            }
        }
    }
}
