/*
 * Code-behind for a text input element of a report template. A previewed left-button press makes
 * the bound InputTextViewModel the CurrentElement of whichever report editor page contains the
 * view. Because it is a preview event, it runs before the inner controls handle the click. A
 * DataContext change turns the textbox into a taller multi-line box when the element's tag is
 * PatientPresentation.
 */
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;


namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// InputTextView.xaml 的交互逻辑
    /// </summary>
    public partial class InputTextView : UserControl
    {
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "UI组件初始化")]
        public InputTextView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 点击获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputTextView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The two window lookups are independent rather than else-if. Each window that is
            // found, and whose DataContext casts to its page view model, gets CurrentElement set.
            // A failed cast on either side leaves that editor untouched.
            NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
            if (parent != null)
            {
                NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                InputTextViewModel dataModel = this.DataContext as InputTextViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
            ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (newParent != null)
            {
                ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                InputTextViewModel dataModel = this.DataContext as InputTextViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
        }

        /// <summary>
        /// 根据Tag控制大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputTextView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InputTextViewModel viewmodel = this.DataContext as InputTextViewModel;
            // Tag is null-checked before its Id is read. Only a Tag whose Id matches
            // PatientPresentation changes the textbox. Any other tag, a null Tag or a DataContext
            // that is not an InputTextViewModel leaves it as it is.
            if (viewmodel != null && viewmodel.Tag != null)
            {
                if (viewmodel.Tag.Id == Alsaren.vCloud.Report.Interfaces.ElementTag.PatientPresentation.Id)
                {
                    // A minimum height of 100, Enter inserting new lines and top-aligned content
                    // let the box hold multi-line text.
                    txt.MinHeight = 100;
                    txt.AcceptsReturn = true;
                    txt.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                }
            }
        }
    }
}
