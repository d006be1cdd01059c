/*
 * Hosts server settings in a modal window whose Header serves as caption.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.ServerSetting
{
    public partial class ServerSettingWindow : ModalWindow
    {
        public ServerSettingWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
    }
}
