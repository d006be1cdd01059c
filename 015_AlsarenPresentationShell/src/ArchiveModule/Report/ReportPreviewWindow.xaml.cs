/*
 * Full-size report preview window that is shown or collapsed through its IsActivate property
 * instead of being opened and closed. On construction it copies the main window's size and
 * position, or maximizes itself when there is no main window. It also registers with the
 * hard-keyboard service.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Services.InputServices;

namespace Alsaren.Presentation.Shell.ArchiveModule.Report
{
    /// <summary>
    /// ReportPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReportPreviewWindow : NoActivateWindow
    {
        public static readonly DependencyProperty IsActivateProperty = 
            DependencyProperty.Register("IsActivate", typeof(bool), typeof(ReportPreviewWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, PropertyChangedCallback));

        public bool IsActivate
        {
            get { return (bool)GetValue(IsActivateProperty); }
            set { SetValue(IsActivateProperty, value); }
        }

        public ReportPreviewWindow()
        {
            Recover = false;
            this.InitializeComponent();

            //窗体大小以及显示的位置，与主窗体一样大，且居中
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // Uses ActualWidth and ActualHeight, so the main window must already be laid out.
                // The size is taken only once, here, and does not follow later resizes.
                Width = mainWindow.ActualWidth;
                Height = mainWindow.ActualHeight;
                Left = mainWindow.Left;
                Top = mainWindow.Top;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }

            var hardkeyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
            hardkeyboardService.AddKeyboardHandleWindow(this);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var reportPreviewWindow = d as ReportPreviewWindow;

            if (reportPreviewWindow != null)
            {
                reportPreviewWindow.OnIsActivatedChanged();
            }
        }

        private void OnIsActivatedChanged()
        {
            // Runs only when IsActivate changes, so the default false does not collapse the window
            // by itself. Collapsed hides the window without closing it.
            Visibility = IsActivate ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
