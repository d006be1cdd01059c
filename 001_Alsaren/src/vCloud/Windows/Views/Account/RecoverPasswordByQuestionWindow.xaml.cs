/*
 * Code-behind for a modal password recovery window. It blocks clipboard commands in the password
 * box and forwards the account-name blur and answer-focus events to the view model of the UI
 * manager's current page. That view model must be a RecoverPasswordByQuestionPageViewModel, or the
 * cast throws.
 */
using System.Windows;
using System.Windows.Input;
using vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// RecoverPasswordByQuestionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecoverPasswordByQuestionWindow : ModalWindow
    {
        public RecoverPasswordByQuestionWindow() : base(true)
        {
            InitializeComponent();

            this.CaptionElements = new FrameworkElement[] { this.Header };
        }

        private void PasswordTextBox_OnPreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking copy, cut and paste as handled in the preview stage stops the text box from
            // running them.
            if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The argument passed to the command is a throwaway object.
        /// </summary>
        private void AccountName_LostFocus(object sender, RoutedEventArgs e)
        {
            ((RecoverPasswordByQuestionPageViewModel)AppManager.Instance.GetManager<IUIManager>().CurrentPage.ViewModel)
            .LostFocusCommand.Execute(new object());
        }

        private void InputAnswer_GotFocus(object sender, RoutedEventArgs e)
        {
            ((RecoverPasswordByQuestionPageViewModel)AppManager.Instance.GetManager<IUIManager>().CurrentPage.ViewModel)
            .KeyDownAnswerCommand.Execute(new object());
        }
    }
}
