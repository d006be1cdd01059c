/*
 * Modal page that creates a NetworkInterfacesViewModel listing the machine's network adapters.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.CartSystem.Network
{
    public class NetworkSettingPageViewModel : ModalPageViewModel, INetworkSettingPageViewModel
    {
        public NetworkInterfacesViewModel NetworkViewModel { get; }

        public NetworkSettingPageViewModel()
        {
            NetworkViewModel = new NetworkInterfacesViewModel();
        }
    }
}
