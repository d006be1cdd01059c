/*
 * Window that hosts a ChatTableAppointmentView in grid row 2 and shows itself maximized on a
 * secondary screen when one exists. After loading, it registers its handle with the remote
 * diagnosis manager and subscribes to the recording events, which toggle the recording panel and
 * the ellipse indicator. Closing asks the ChatTableAppointmentPageViewModel whether it may close
 * and unsubscribes from those events.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using System.Threading.Tasks;

namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// ChatTableWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChatTableWindow
    {
        private IPlatformManager _platformManager;
        private IRemoteDiagnosisManager _remoteDiagnosisManager;

        public ChatTableWindow()
        {
            Logger.WriteLineInfo("ChatTableWindow is show");
            InitializeComponent();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            NeedShowOnSecondaryScreen = true;
            var appointmentView = new ChatTableAppointmentView();
            // The hosted view is placed in row 2 of ChatTableGrid.
            appointmentView.SetValue(Grid.RowProperty, 2);
            ChatTableGrid.Children.Add(appointmentView);
        }
        private void OnIsPauseRecord(bool obj)
        {
            // When recording is paused, the static ellipse is shown and the animated one is
            // hidden, and when it is not paused this is reversed.
            if (obj)
            {
                EllipseAction.Visibility = Visibility.Hidden;
                EllipseStatic.Visibility = Visibility.Visible;
            }
            else
            {
                EllipseAction.Visibility = Visibility.Visible;
                EllipseStatic.Visibility = Visibility.Hidden;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // A thread-pool task waits one second and then forces a garbage collection and waits
            // for finalizers, without blocking the close.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(1000);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            });
            base.OnClosed(e);
        }
        private void IsRecording(bool isRecording)
        {
            // Invoke runs the visibility change synchronously on the main dispatcher, since the
            // event may be raised on another thread.
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                if (isRecording)
                    consultationRecordWindow.Visibility = Visibility.Visible;
                else
                {
                    consultationRecordWindow.Visibility = Visibility.Collapsed;
                }
            }));
        }

        protected override async void OnClosing(CancelEventArgs e)
        {
            var viewModel = DataContext as ChatTableAppointmentPageViewModel;
            if (viewModel != null)
            {
                // CloseAsync(false, true) decides the outcome: true continues the normal close,
                // and false sets Cancel.
                var ret = await viewModel.CloseAsync(false, true);
                if (ret) 
                {
                    base.OnClosing(e);
                    // MainWindow is the owner only in the single-screen case set in DoShow, so
                    // only then is it reactivated.
                    if (Owner == MainWindow.Instance)
                    {
                        MainWindow.Instance.Activate();
                    }
                }
                else
                {
                    e.Cancel = true;
                }
            }
            // These unsubscriptions run whether or not the close was cancelled.
            _remoteDiagnosisManager.IsRecording -= IsRecording;
            _remoteDiagnosisManager.IsPauseRecord -= OnIsPauseRecord;
        }

        protected override void DoShow()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            var secondaryScreen = screens.FirstOrDefault();
            Logger.WriteLineInfo(string.Format("ChatTableWindow  AllScreenNumber{0}", screens.Count()));
            // With two or more screens, the leftmost non-primary screen by Bounds.X is chosen. For
            // example, with the primary at 0 and others at 1920 and -1280, the screen at -1280
            // wins. With one screen, the first screen is used and MainWindow becomes the owner.
            if (screens.Count() >= 2)
            {
                secondaryScreen = screens.Where(r => !r.Primary).OrderBy(r => r.Bounds.X).FirstOrDefault();
            }
            else
            {
                Owner = MainWindow.Instance;
            }
            Top = 0;
            Left = secondaryScreen.WorkingArea.Left;
            Show();
            // Maximizing after Show and after positioning at that screen's working-area left edge
            // makes the window fill that screen.
            WindowState = WindowState.Maximized;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle is read in Loaded, once the window has been shown.
            var handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            _remoteDiagnosisManager.CurrentConferenceWindowHandle = handle;
            _remoteDiagnosisManager.IsRecording += IsRecording;
            _remoteDiagnosisManager.IsPauseRecord += OnIsPauseRecord;
        }
    }
}
