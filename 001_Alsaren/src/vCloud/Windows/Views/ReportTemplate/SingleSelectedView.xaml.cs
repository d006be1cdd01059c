/*
 * Code-behind for a single-select element of a report template. A previewed left-button press is
 * raised before the inner controls see the click. It makes the bound SingleSelectedViewModel the
 * CurrentElement of the enclosing new-report or consultation-report editor page.
 */
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// SingleSelectedView.xaml 的交互逻辑
    /// </summary>
    public partial class SingleSelectedView : UserControl
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "UI组件初始化")]
        public SingleSelectedView()
        {
            // InitializeComponent builds the XAML-defined content; the attribute above suppresses
            // CA2214 for this constructor.
            this.InitializeComponent();
        }

        /// <summary>
        /// 点击获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SingleSelectedView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The two lookups run one after the other with no else, so each editor window that is
            // found, and whose DataContext is its page view model, gets this element. A
            // DataContext that is not a SingleSelectedViewModel leaves both windows untouched.
            NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
            if (parent != null)
            {
                NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                SingleSelectedViewModel dataModel = this.DataContext as SingleSelectedViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
            ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (newParent != null)
            {
                ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                SingleSelectedViewModel dataModel = this.DataContext as SingleSelectedViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
        }
    }
}
