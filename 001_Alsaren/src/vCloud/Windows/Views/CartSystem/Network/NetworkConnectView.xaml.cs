/*
 * Builds a new NetworkInterfacesViewModel each time this view is created and binds it to the
 * SettingView element.
 */
using System.Windows.Controls;
using vCloud.Windows.CartSystem.Network;

namespace vCloud.Windows.Views.CartSystem.Network
{
    /// <summary>
    /// NetworkConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkConnectView : UserControl
    {
        public NetworkConnectView()
        {
            InitializeComponent();
            SettingView.DataContext = new NetworkInterfacesViewModel();
        }
    }
}
