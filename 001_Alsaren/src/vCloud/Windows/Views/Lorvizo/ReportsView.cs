/*
 * Code-behind for the reports tab, whose one action copies the selected report's download code to
 * the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using Alsaren.vCloud.Report;
using vCloud.Windows.ReportTemplate;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// ReportsView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportsView : UserControl
    {
        public ReportsView()
        {
            InitializeComponent();

        }

        private void OnCopy(object sender, RoutedEventArgs e)
        {
            // Any other DataContext, including null, leaves the clipboard untouched.
            if (!(DataContext is ReportsTabItemViewModel viewModel))
            {
                return;
            }
            // SetDataObject without a copy flag does not keep the data after the application
            // exits.
            Clipboard.SetDataObject(viewModel.SelectedReport.DownloadCode);
        }
    }
}
