/*
 * Makes this date-time control the selected element of whichever report editor contains it. On a
 * left mouse press, the handler looks up an enclosing new-report editor window and an enclosing
 * consultation-report editor window. For each one it finds, it reads that window's page view model
 * and stores this control's DateTimeViewModel as the model's CurrentElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// DateTimeView.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimeView : UserControl
    {
        public DateTimeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is a Preview (tunneling) handler, so it runs before child controls see the press.
        /// Because e.Handled stays false, the click still reaches them afterwards.
        /// </summary>
        private void DateTimeView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newTemplateWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.NewReportEditorWindow>(this);
            if(newTemplateWindow != null)
            {
                var viewModel = newTemplateWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.NewReportEditorPageViewModel; 

                if(viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.DateTimeViewModel;
                    if(element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }

            // This check runs whatever the first block did. If both editor types were ancestors,
            // both view models would receive the element. A DataContext of any other type changes
            // neither.
            var reportWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                var viewModel = reportWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.ConsultationReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels.DateTimeViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }
        }
    }
}
