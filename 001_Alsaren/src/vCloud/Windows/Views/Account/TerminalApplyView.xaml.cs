/*
 * Code-behind for a user control that only loads its XAML layout on construction.
 */
using System.Windows.Controls;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// TerminalApplyView.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalApplyView : UserControl
    {
        public TerminalApplyView()
        {
            this.InitializeComponent();
        }
    }
}
