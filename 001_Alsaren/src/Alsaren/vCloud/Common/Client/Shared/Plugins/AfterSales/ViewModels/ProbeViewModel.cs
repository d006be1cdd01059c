using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// A probe of the probe application setting page, with the application chosen on it.
    /// </summary>
    public class ProbeViewModel : ViewModel
    {
        private ApplicationViewModel _selectedApplication;

        public ApplicationViewModel SelectedApplication
        {
            get => _selectedApplication;
            set
            {
                if (_selectedApplication != value)
                {
                    _selectedApplication = value;
                    OnPropertyChanged(() => SelectedApplication);
                }
            }
        }
    }
}
