/*
 * Code-behind for a report-template text element that works with a term list and voice input. A
 * previewed click makes the bound TermTextViewModel the editor page's CurrentElement. The term
 * button toggles the editor window's TermViewSelector; when opening it, it flags the text as
 * focused and sets TermDiagnose.SelectIndex from the element's tag. While that selector is open,
 * focusing the textbox sets the index again. A DataContext change renames the control from its
 * tag, and the audio button opens a speech dialog whose result replaces the element's Value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using Alsaren.vCloud.Report.Interfaces;
using Alsaren.IUS.Common.Log;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// ReportSummartyTextView.xaml 的交互逻辑
    /// </summary>
    public partial class ReportSummartyTextView : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "UI组件初始化")]
        public ReportSummartyTextView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 术语列表按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowTerm(object sender, RoutedEventArgs e)
        {
            // Any exception from the window lookups or view-model updates is caught and logged, so
            // a failed toggle does not escape the click handler.
            try
            {
                NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
                if (parent != null)
                {
                    // This acts as a toggle: a selector that is not visible is shown and set up,
                    // and a visible one is collapsed. The setup below runs only on the opening
                    // click.
                    if (parent.TermViewSelector.Visibility != Visibility.Visible)
                    {
                        parent.TermViewSelector.Visibility = Visibility.Visible;
                        NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                        TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                        if (viewModel != null && dataModel != null)
                        {
                            dataModel.IsTextFocused = true;
                            if (viewModel.TermDiagnose != null)
                            {
                                // ReportDescription maps to index 0 and every other tag maps to 1.
                                // For example, a ReportSummary element opens with index 1.
                                int selectIndex = Alsaren.vCloud.Report.Interfaces.ElementTag.ReportDescription.Equals(dataModel.Tag) ?
                                    0 : 1;
                                viewModel.TermDiagnose.SelectIndex = selectIndex;
                            }
                        }
                    }
                    else
                    {
                        parent.TermViewSelector.Visibility = Visibility.Collapsed;
                    }
                }
                // The consultation window is checked separately rather than with else. It is
                // toggled the same way whenever the lookup finds one, whatever happened above.
                ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
                if (newParent != null)
                {
                    if (newParent.TermViewSelector.Visibility != Visibility.Visible)
                    {
                        newParent.TermViewSelector.Visibility = Visibility.Visible;
                        ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                        TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                        if (viewModel != null && dataModel != null)
                        {
                            dataModel.IsTextFocused = true;
                            if (viewModel.TermDiagnose != null)
                            {
                                int selectIndex = Alsaren.vCloud.Report.Interfaces.ElementTag.ReportDescription.Equals(dataModel.Tag) ?
                                    0 : 1;
                                viewModel.TermDiagnose.SelectIndex = selectIndex;
                            }
                        }
                    }
                    else
                    {
                        newParent.TermViewSelector.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("ShowTerm error: {0}", ex));
            }
        }

        /// <summary>
        /// 文本框获取焦点时切换术语列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTermTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
                if (parent != null)
                {
                    NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                    if (viewModel != null)
                    {
                        // Focusing the textbox only sets the index while the term list is already
                        // open. This return leaves the whole method, so the consultation window
                        // check below is skipped too.
                        if (parent.TermViewSelector.Visibility != Visibility.Visible)
                        {
                            return;
                        }
                        TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                        if (dataModel != null)
                        {
                            dataModel.IsTextFocused = true;
                            if (viewModel.TermDiagnose != null)
                            {
                                // Here ReportSummary maps to 1 and every other tag maps to 0, the
                                // reverse test of ShowTerm. For ReportDescription or ReportSummary
                                // both handlers agree, but a tag that is neither gets 1 from
                                // ShowTerm and 0 here.
                                int selectIndex = Alsaren.vCloud.Report.Interfaces.ElementTag.ReportSummary.Equals(dataModel.Tag) ?
                                    1 : 0;
                                viewModel.TermDiagnose.SelectIndex = selectIndex;
                            }
                        }
                    }
                }
                ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
                if (newParent != null)
                {
                    ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                    if (viewModel != null)
                    {
                        // The consultation editor has the same early return: with its term list
                        // hidden, focus changes nothing.
                        if (newParent.TermViewSelector.Visibility != Visibility.Visible)
                        {
                            return;
                        }
                        TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                        if (dataModel != null)
                        {
                            dataModel.IsTextFocused = true;
                            if (viewModel.TermDiagnose != null)
                            {
                                int selectIndex = Alsaren.vCloud.Report.Interfaces.ElementTag.ReportSummary.Equals(dataModel.Tag) ?
                                    1 : 0;
                                viewModel.TermDiagnose.SelectIndex = selectIndex;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("OnTermTextBoxGotFocus error: {0}", ex));
            }
        }

        /// <summary>
        /// 点击获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportSummartyTextView_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each window that is found gets this element as CurrentElement, provided both
            // DataContexts have the expected types. Unlike the term handlers, this handler has no
            // try/catch.
            NewReportEditorWindow parent = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
            if (parent != null)
            {
                NewReportEditorPageViewModel viewModel = parent.DataContext as NewReportEditorPageViewModel;
                TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
            ConsultationReportEditorWindow newParent = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (newParent != null)
            {
                ConsultationReportEditorPageViewModel viewModel = newParent.DataContext as ConsultationReportEditorPageViewModel;
                TermTextViewModel dataModel = this.DataContext as TermTextViewModel;
                if (viewModel != null && dataModel != null)
                {
                    viewModel.CurrentElement = dataModel;
                }
            }
        }

        /// <summary>
        /// 根据DataModel的Tag更换名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReportSummartyTextView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TermTextViewModel viewmodel = this.DataContext as TermTextViewModel;
            if (viewmodel != null)
            {
                {
                    // Spaces are removed from the tag name, so a name "A B" gives Name "AB". With
                    // a null Tag, the ?. produces null and that null is assigned. A DataContext
                    // that is not a TermTextViewModel leaves Name unchanged.
                    this.Name = viewmodel.Tag?.Name.Replace(" ", string.Empty);
                }
            }
        }

        /// <summary>
        /// 讯飞语音转文字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void XunFeiAudioButton_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as TermTextViewModel;
            // The UI manager is fetched even when the DataContext is not a TermTextViewModel; in
            // that case no dialog is shown.
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            if (dataContext != null)
            {
                // The dialog model receives the element tag's name, the current Value (or an empty
                // string when Value is null), FULL mode and a callback. The lambda captures
                // dataContext, so any string passed to it overwrites that view model's Value.
                var model = new AudioInputDialogViewModel(dataContext.Element.Tag.Name, dataContext?.Value ?? string.Empty, AudioToTextMode.FULL, (s) => { dataContext.Value = s; }, true);
                // The interface type passed to ShowPageAsync is chosen from the enclosing window.
                // Every view not inside a consultation editor window falls through to
                // INewReportEditorPageViewModel, even when no new-report window encloses it.
                if (IsConsultationReportEditor())
                {
                    await uiManager.ShowPageAsync<IAudioInputDialogViewModel>(model, false, false, typeof(IConsultationReportEditorPageViewModel), false);
                }
                else
                {
                    await uiManager.ShowPageAsync<IAudioInputDialogViewModel>(model, false,false, typeof(INewReportEditorPageViewModel), false);
                }
            }
        }

        private bool IsConsultationReportEditor()
        {
            // Returns true exactly when FindVisualParent finds a ConsultationReportEditorWindow
            // for this view. A view inside a NewReportEditorWindow, or inside no editor window,
            // gives false.
            ConsultationReportEditorWindow newParent =
                UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            return newParent != null;
        }
    }
}
