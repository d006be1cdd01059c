/*
 * Hosts a local diagnosis video in a window that stays maximized and is hidden instead of
 * destroyed when closed, so the same instance can be shown again. DoShow either brings an already
 * visible window forward or maximizes it before the base show. Both close paths end in Hide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using vCloud.Windows;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// LocalDiagnosisVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalDiagnosisVideoWindow : BaseWindow
    {

        /// <summary>
        /// 构造函数
        /// </summary>
        public LocalDiagnosisVideoWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };

            NeedShowOnSecondaryScreen = true;
        }


        protected override void DoShow()
        {
            // An already visible window is not shown again; it is only restored from minimized and
            // refocused.
            if (Visibility == Visibility.Visible)
            {
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Maximized;
                }
                Focus();
                Keyboard.Focus(this);
                Activate();
            }
            else
            {
                WindowState = WindowState.Maximized;
                base.DoShow();
            }
            
            ShowInTaskbar = true;
            WindowState = WindowState.Maximized;
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Hide();
            }));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            // Cancelling keeps the window object alive after Hide, and base.OnClosing still runs
            // with Cancel already set.
            e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
