/*
 * Shows the contest answer page in a window that is hidden rather than closed. A user close is
 * cancelled and, if the window is visible, handed to the view model's CloseCommand. The base
 * window's close request is what actually hides it. A button in the page scrolls the third scroll
 * area back to the top.
 */
namespace vCloud.Windows.Views.FrontPage
{
    using System;
    using System.Windows;
    using System.Windows.Input;

    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    //using Alsaren.vCloud.Common.Client.Constants.Message.Account;
    //using Alsaren.vCloud.Common.Client.Constants.Message.ReportEditorPage;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;
    //using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Events;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

    /// <summary>
    /// Interaction logic for AnswerContestPageWindow
    /// </summary>
    public partial class AnswerContestPageWindow : BaseWindow
    {
        public AnswerContestPageWindow()
        {
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { Header };
            this.NeedShowOnSecondaryScreen = true;

        }

        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.scrollThird.ScrollToVerticalOffset(0);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive, so the same instance can be shown again.
            // Closing a window that is already hidden is simply ignored.
            e.Cancel = true;
            if (this.Visibility == Visibility.Visible)
            {
                var viewModel = this.DataContext as AnswerContestPageViewModel;
                viewModel?.CloseCommand.Execute(null);
            }
           
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            var service= AppManager.Instance.GetManager<IPlatformManager>();

            // Dispatcher.Invoke runs the hide synchronously on the window's UI thread, so the
            // close request may come from another thread.
            this.Dispatcher.Invoke(() =>
            {
                this.Hide();
            });
        }
    }
}
