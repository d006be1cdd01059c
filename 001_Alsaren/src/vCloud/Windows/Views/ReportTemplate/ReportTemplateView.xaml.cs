/*
 * Code-behind for the report template page. The export and import buttons each ask for a folder
 * with a Windows Forms folder dialog and pass the chosen path to the page view model. The section
 * list forwards wheel scrolling to its ancestors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using vCloud.Windows.Views.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.IUS.Common.Utilities;
using Newtonsoft.Json;
using Application = System.Windows.Application;


namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// ReportTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportTemplateView
    {
        public ReportTemplateView()
        {
            InitializeComponent();
        }

        private void ExportReportTemplates(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Nothing happens if the dialog is cancelled or the DataContext is not a
            // ReportTemplatePageViewModel.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (DataContext is ReportTemplatePageViewModel myReportTemplatePageViewModel)
                {
                    myReportTemplatePageViewModel.ExportTemplates(dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Same flow as export, but calls ImportTemplates with the chosen folder.
        /// </summary>
        private void ImportReportTemplates(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (DataContext is ReportTemplatePageViewModel myReportTemplatePageViewModel)
                {
                    myReportTemplatePageViewModel.ImportTemplates(dialog.SelectedPath);
                }
            }
        }


        private void OnSectionListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                // A new MouseWheel event with the same device, timestamp and delta is raised on
                // the ListBox itself, so it bubbles from the ListBox to its parents. The original
                // event is not marked handled, so it also continues.
                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = listBox
                };
                listBox.RaiseEvent(eventArg);
            }
        }
    }
}
