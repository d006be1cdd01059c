/*
 * Code-behind for a user control that only loads its XAML content; it keeps no state and defines
 * no handlers, so its behavior comes from markup and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TerminalConfigView.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalConfigView : UserControl
    {
        public TerminalConfigView()
        {
            InitializeComponent();
        }
    }
}
