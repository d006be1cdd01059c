using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The patient list of an archive panel: the patients its provider gives and the one selected,
    /// whose change it announces. The list loads lazily: a proxy's patient record is read from the
    /// patient manager when the list shows it (the first LoadStep patients, then a step more each
    /// time the list is scrolled to the last loaded ones); proxies that come loaded are kept.
    /// </summary>
    public class PatientsWrapper
    {
        private const int LoadStep = 50;

        private PatientInfoProxy _selectedPatient;
        private int _loadedCount;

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

        /// <summary>The list gained or lost patients: those up to the loaded count are loaded.</summary>
        public void UpdatePatientProxy(bool loadExternalData)
        {
            Load(Math.Max(_loadedCount, LoadStep), loadExternalData);
        }

        /// <summary>The list was loaded anew: its first patients are loaded.</summary>
        public void Reset(bool loadExternalData)
        {
            _loadedCount = 0;
            Load(LoadStep, loadExternalData);
        }

        /// <summary>
        /// The list scrolled (the offset counts items): once the last loaded patients come into view,
        /// the next step is loaded. A scroll that only grows the list loads nothing.
        /// </summary>
        public void UpdatePatientProxyTriggerByScroll(double verticalOffset, double extentHeightChange, bool loadExternalData)
        {
            if (extentHeightChange == 0 && verticalOffset + LoadStep >= _loadedCount && _loadedCount < Patients.Count)
            {
                Load(_loadedCount + LoadStep, loadExternalData);
            }
        }

        /// <summary>
        /// True when the patient stands past the loaded ones: its record was read for the selection
        /// alone, and the caller drops it when the selection leaves it.
        /// </summary>
        public bool RemoveInvisibleSelectedPatient(Guid patientPrimaryKey)
        {
            for (int i = 0; i < Patients.Count; i++)
            {
                if (Patients[i].PatientPrimaryKey == patientPrimaryKey)
                {
                    return i >= _loadedCount;
                }
            }
            return false;
        }

        private void Load(int count, bool loadExternalData)
        {
            count = Math.Min(count, Patients.Count);
            var unloaded = Patients.Take(count).Where(x => x.Patient == null).ToList();
            if (unloaded.Count > 0)
            {
                var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                var patients = patientManager.LoadPatientInfoes(unloaded.Select(x => x.PatientPrimaryKey), loadExternalData);
                foreach (var proxy in unloaded)
                {
                    proxy.Patient = patients.FirstOrDefault(x => x.Pkey == proxy.PatientPrimaryKey);
                }
            }
            _loadedCount = count;
        }
    }
}
