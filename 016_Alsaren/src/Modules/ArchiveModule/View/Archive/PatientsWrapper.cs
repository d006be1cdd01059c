using System;
using System.Collections.ObjectModel;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The patient list of an archive panel: the patients its provider gives and the one selected,
    /// whose change it announces.
    /// </summary>
    public class PatientsWrapper
    {
        private PatientInfoProxy _selectedPatient;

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
    }
}
