/*
 * Makes this multi-select vertical control the current element of the report editor that hosts it.
 * When the preview left-button handler runs, it searches the visual ancestors for a new-report
 * editor window and a consultation-report editor window. In each window it finds, it assigns the
 * control's MultiSelectedVerticalViewModel to that page view model's CurrentElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// MultiSelectedVerticalView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectedVerticalView : UserControl
    {
        public MultiSelectedVerticalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tunneling preview event: selection happens before an inner option control processes the
        /// press. The press is not marked handled, so choosing an option still works in the same
        /// click.
        /// </summary>
        private void MultiSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newTemplateWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.NewReportEditorWindow>(this);
            if (newTemplateWindow != null)
            {
                var viewModel = newTemplateWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.NewReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.MultiSelectedVerticalViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }

            // This lookup is independent of the first, so each matching ancestor is updated. A
            // missing window, a wrong DataContext type or a null model skips that block silently.
            var reportWindow = Helpers.UIHelper.FindVisualParent<vCloud.Windows.Views.Lorvizo.Report.ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                var viewModel = reportWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.ConsultationReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.MultiSelectedVerticalViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }
        }
    }
}
