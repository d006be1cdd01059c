/*
 * Runs a student's live course window. Closing disposes the view model and hides the window rather
 * than closing it. DoShow later shows it again or activates it. Enter in the chat box sends the
 * message when sending is allowed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// StudentLiveCourseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentLiveCourseWindow
    {
        public StudentLiveCourseWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }

        /// <summary>
        /// A hidden window is shown. One that is already visible is only activated.
        /// </summary>
        protected override void DoShow()
        {
            if (Visibility != Visibility.Visible)
            {
                Show();
            }
            else
            {
                Visibility = Visibility.Visible;
                Activate();
            }
        }

        /// <summary>
        /// Cancelling the close keeps this instance alive for reuse. The view model is disposed
        /// every time, so a new one must be assigned before the window is used again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.DataContext is StudentLiveCoursePageViewModel vm)
            {
                vm.Dispose();
            }
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }


        /// <summary>
        /// Enter sends only while SendTextMessageCommand reports IsEnabled. Focus moves off the box
        /// and back around the send, so any text binding that updates on lost focus has committed
        /// first. Other keys are ignored.
        /// </summary>
        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox tb))
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                if (this.DataContext is StudentLiveCoursePageViewModel vm && vm.ChatArea.SendTextMessageCommand.IsEnabled)
                {
                    tb.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    vm.ChatArea?.SendTextMessageCommand.Execute(null);
                    tb.Focus();
                }
            }
        }
    }
}
