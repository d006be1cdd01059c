/*
 * Course-recording window that is hidden rather than closed, so the same instance can be shown
 * again. A close attempt is cancelled and, while the window is visible, passed to the record view
 * model's close command. When OnClosedRequest is called, the window hides itself. DoShow brings it
 * back and restores the normal window state.
 */
using System.ComponentModel;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// CourseRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseRecordWindow : BaseWindow
    {
        public CourseRecordWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
        }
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
            // The state is reset in both branches, so a minimized or maximized window comes back
            // at normal size.
            WindowState = WindowState.Normal;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling keeps the window object alive for later DoShow calls.
            e.Cancel = true;
            if (Visibility == Visibility.Visible)
            {
                if (DataContext is RecordCoursePageViewModel viewModel)
                {
                    viewModel.CloseCommand.Execute(null);
                }
            }
        }

        protected override void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            // Dispatcher.Invoke runs Hide on the window's own thread, whichever thread raises the
            // request.
            this.Dispatcher.Invoke(Hide);
        }
    }
}
