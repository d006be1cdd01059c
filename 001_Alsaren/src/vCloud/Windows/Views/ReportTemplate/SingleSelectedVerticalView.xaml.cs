/*
 * Makes this single-select vertical control the selected element of its hosting report editor. On
 * a preview left-button press, it looks up a new-report editor window and a consultation-report
 * editor window among the control's visual ancestors. For every one present, it sets that page
 * view model's CurrentElement to the control's SingleSelectedVerticalViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// SingleSelectedVerticalView.xaml 的交互逻辑
    /// </summary>
    public partial class SingleSelectedVerticalView : UserControl
    {
        public SingleSelectedVerticalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs during tunneling, before the inner option controls. Since the event is not marked
        /// handled, the press also changes the chosen option as usual.
        /// </summary>
        private void SingleSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newTemplateWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.NewReportEditorWindow>(this);
            if (newTemplateWindow != null)
            {
                var viewModel = newTemplateWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.NewReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.SingleSelectedVerticalViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }

            // Evaluated whether or not the first block assigned anything. If the DataContext is
            // not a SingleSelectedVerticalViewModel, both editors keep their previous
            // CurrentElement.
            var reportWindow = Helpers.UIHelper.FindVisualParent<vCloud.Windows.Views.Lorvizo.Report.ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                var viewModel = reportWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.ConsultationReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.SingleSelectedVerticalViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }
        }
    }
}
