/*
 * Code-behind for a window that passes true to its base constructor and registers Header as its
 * caption element.
 */
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// TerminalCoverImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalCoverImageWindow
    {
        public TerminalCoverImageWindow() : base(true)
        {
            this.InitializeComponent();
            this.CaptionElements = new[] { Header };
        }
    }
}
