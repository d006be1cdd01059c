/*
 * Code-behind for a modal window that loads its XAML and passes the named Header to ModalWindow as
 * its one caption element.
 */
using System.Windows;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ReportsListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReportsListWindow : ModalWindow
    {
        public ReportsListWindow()
        {
            InitializeComponent();

            // This runs after InitializeComponent, because Header is null before that call.
            CaptionElements = new FrameworkElement[] { this.Header ,};
        }
    }
}
