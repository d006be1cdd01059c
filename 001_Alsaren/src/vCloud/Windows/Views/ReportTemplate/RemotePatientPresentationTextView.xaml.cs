/*
 * Handles a text element of a report template. A left mouse press selects the element in whichever
 * editor window contains it, and an audio button opens a dialog that turns speech into text for
 * it. The button handler seeds an AudioInputDialogViewModel with the element's tag name and
 * current Value, and the dialog's callback writes the recognized text back into Value.
 * IsConsultationReportEditor walks the visual tree to choose which editor page type the dialog is
 * shown against.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.ReportTemplate.ViewModel.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Views.Lorvizo.Report;

namespace vCloud.Windows.Views.ReportTemplate
{
    /// <summary>
    /// RemotePatientPresentationTextView.xaml 的交互逻辑
    /// </summary>
    public partial class RemotePatientPresentationTextView : UserControl
    {
        public RemotePatientPresentationTextView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each block sets CurrentElement only if three things hold: an ancestor window of that
        /// type exists, its DataContext is the matching page view model, and this control's
        /// DataContext is a RemotePatientPresentationTextViewModel.
        /// </summary>
        private void RemotePatientPresentationTextView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var newTemplateWindow = UIHelper.FindVisualParent<NewReportEditorWindow>(this);
            if (newTemplateWindow != null)
            {
                var viewModel = newTemplateWindow.DataContext as NewReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as RemotePatientPresentationTextViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }

            var reportWindow = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                var viewModel = reportWindow.DataContext as ConsultationReportEditorPageViewModel;

                if (viewModel != null)
                {
                    var element = this.DataContext as RemotePatientPresentationTextViewModel;
                    if (element != null)
                    {
                        viewModel.CurrentElement = element;
                    }
                }
            }
        }

        private void RemotePatientPresentationTextView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// This is an async void event handler, so an exception after the await is raised on the UI
        /// synchronization context rather than returned to a caller. Without a
        /// RemotePatientPresentationTextViewModel context, no dialog is shown.
        /// </summary>
        private async void XunFeiAudioButton_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = this.DataContext as RemotePatientPresentationTextViewModel;

            IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();

            if (dataContext != null)
            {
                // A null Value is passed as an empty string, so the dialog never starts from null.
                // For example, null gives "" and "abc" stays "abc". The lambda captures
                // dataContext, so the recognized text lands on the element whose button was
                // clicked.
                AudioInputDialogViewModel modalView = new AudioInputDialogViewModel(dataContext.Element.Tag.Name,
                    (dataContext.Value == null ? string.Empty : dataContext.Value), Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.AudioToTextMode.IAT, (s) =>
                    {
                        dataContext.Value = s;
                    }, true);

                // Chooses the owner page type. A ConsultationReportEditorWindow ancestor selects
                // IConsultationReportEditorPageViewModel. Every other case, including having no
                // editor ancestor at all, uses INewReportEditorPageViewModel.
                if (IsConsultationReportEditor())
                {
                    await uiManager.ShowPageAsync<IAudioInputDialogViewModel>(modalView, false, false, typeof(Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces.IConsultationReportEditorPageViewModel), false);
                }
                else
                {
                    await uiManager.ShowPageAsync<IAudioInputDialogViewModel>(modalView, false, false, typeof(INewReportEditorPageViewModel), false);
                }
            }
        }

        /// <summary>
        /// Returns true exactly when a ConsultationReportEditorWindow is found among this control's
        /// visual ancestors.
        /// </summary>
        private bool IsConsultationReportEditor()
        {
            ConsultationReportEditorWindow reportWindow = UIHelper.FindVisualParent<ConsultationReportEditorWindow>(this);
            if (reportWindow != null)
            {
                return true;
            }

            return false;
        }
    }
}
