using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page of a terminal's probes and their applications. No protocol message carries a terminal's
    /// probe settings (a terminal's data goes as opaque parameters), so the page keeps its state locally.
    /// </summary>
    public class ProbeApplicationSettingPageViewModel : CurrentTaskPageViewModel, IProbeApplicationSettingPageViewModel
    {
        private ProbeViewModel _selectedProbe = new ProbeViewModel();

        public ProbeViewModel SelectedProbe
        {
            get => _selectedProbe;
            set
            {
                if (_selectedProbe != value)
                {
                    _selectedProbe = value;
                    OnPropertyChanged(() => SelectedProbe);
                }
            }
        }
    }
}
