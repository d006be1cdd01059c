/*
 * Code-behind for a multi-select element of a report template. A previewed left-button press
 * registers the bound MultiSelectedViewModel as the CurrentElement of the enclosing report editor
 * page. Closing the checked combo box's drop-down calls UpdateText on that same view model.
 */
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;
using System;


namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// MultiSelectedView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectedView : UserControl
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "UI组件初始化")]
        public MultiSelectedView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 点击获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both editor window types are tried in turn, with no else between them. A view inside
            // either window becomes that page's CurrentElement when both DataContexts have the
            // expected types.
            NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
            if (parent != null)
            {
                NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                MultiSelectedViewModel dataModel = this.DataContext as MultiSelectedViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
            ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (newParent != null)
            {
                ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                MultiSelectedViewModel dataModel = this.DataContext as MultiSelectedViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
        }

        private void CheckedComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // The ?. call skips UpdateText when the DataContext is null or not a
            // MultiSelectedViewModel, so closing the drop-down then does nothing.
            var dataModel = this.DataContext as MultiSelectedViewModel;
            dataModel?.UpdateText();
        }
    }
}
