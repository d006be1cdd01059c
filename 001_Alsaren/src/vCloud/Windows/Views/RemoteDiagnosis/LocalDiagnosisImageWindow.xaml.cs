/*
 * Image window that tells BaseWindow to use a secondary screen and always ends up maximized and in
 * the taskbar. Closing only hides it, so the same instance can be shown again. Showing a window
 * that is already visible restores and activates it instead of calling the base show.
 */
using System;
using System.ComponentModel;
using System.Windows;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// LocalDiagnosisImageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalDiagnosisImageWindow : BaseWindow
    {
        public LocalDiagnosisImageWindow() : base()
        {
            InitializeComponent();

            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;
        }

        protected override void DoShow()
        {
            // The first show maximizes before base.DoShow. Later calls on a visible window skip
            // base.DoShow and only un-minimize, focus and activate it.
            if (Visibility != Visibility.Visible)
            {
                WindowState = WindowState.Maximized;
                base.DoShow();
            }
            else
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Maximized;
                }
                this.Focus();
                System.Windows.Input.Keyboard.Focus(this);
                this.Activate();
            }
            // Both branches end here, so the window always finishes in the taskbar and maximized.
            ShowInTaskbar = true;
            WindowState = WindowState.Maximized;
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // Dispatcher.Invoke runs Hide on the window's UI thread, so this request may arrive
            // from another thread.
            Dispatcher.Invoke(new Action(() =>
            {
                Hide();
            }));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            Hide();
            // Cancel is set before base.OnClosing runs, so Closing handlers already see the close
            // cancelled.
            e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
