/*
 * Holds one patient-info field choice: a fixed label and field type, plus a selection flag that
 * notifies when it changes, which PatientInfoSectionViewModel listens to in order to rewrite its
 * template section.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels
{
    internal class PatientInfoItemViewModel : ViewModel
    {
        #region Membership

        private bool _isSelected;

        #endregion

        public string Name { get; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only a real change raises PropertyChanged, so setting the same value again
                // causes no template update.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }

        public PatientInfoType PatientInfoType { get; }

        public PatientInfoItemViewModel(string name, PatientInfoType patientInfoType)
        {
            Name = name;
            PatientInfoType = patientInfoType;
        }
    }
}
