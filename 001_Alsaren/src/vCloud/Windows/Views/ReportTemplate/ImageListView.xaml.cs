/*
 * Connects an image-list control to the report editor and to its image items. A left mouse press
 * anywhere in the control makes its InputImageListViewModel the CurrentElement of the enclosing
 * new-report or consultation-report editor's page view model. Separately, each item Grid shows its
 * operation panel while the pointer is over it, by setting a flag on that item's
 * ImageItemViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// ImageListView.xaml 的交互逻辑
    /// </summary>
    public partial class ImageListView : UserControl
    {
        public ImageListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Preview handler, so it runs before the inner image controls handle the press. Because
        /// e.Handled is not set, those controls still receive it.
        /// </summary>
        private void ImageListView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newTemplateWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.NewReportEditorWindow>(this);
            if (newTemplateWindow != null)
            {
                var viewModel = newTemplateWindow.DataContext as NewReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as InputImageListViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }

            var reportWindow = Helpers.UIHelper.FindVisualParent<Views.Lorvizo.Report.ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                var viewModel = reportWindow.DataContext as Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.ConsultationReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as InputImageListViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }
        }

        /// <summary>
        /// The sender's DataContext is the one image item under the pointer, so only that item's
        /// panel is shown. Grid_MouseLeave clears the same flag, and the two handlers must stay
        /// paired or a panel remains visible.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = sender as Grid;
            if (element != null)
            {
                var viewModel = element.DataContext as ImageItemViewModel;
                if (viewModel != null)
                {
                    viewModel.IsOperationPanelVisible = true;
                }
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            var element = sender as Grid;
            if (element != null)
            {
                var viewModel = element.DataContext as ImageItemViewModel;
                if (viewModel != null)
                {
                    viewModel.IsOperationPanelVisible = false;
                }
            }
        }
    }
}
