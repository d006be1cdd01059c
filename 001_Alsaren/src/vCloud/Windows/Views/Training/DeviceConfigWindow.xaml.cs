/*
 * Modal device-configuration window. It passes the owner it receives, together with false, to the
 * ModalWindow base constructor, then loads its XAML and registers Header as its caption element.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// DeviceConfigWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceConfigWindow : ModalWindow
    {
        public DeviceConfigWindow(Window owner)
            : base(false, owner)
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

    }
}
