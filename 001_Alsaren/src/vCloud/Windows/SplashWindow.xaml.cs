using System;
using System.Threading;
using System.Windows;

namespace vCloud.Windows
{
    /// <summary>
    /// The start's splash, shown on a thread of its own while the client starts, like the cart
    /// system's. An all-in-one client whose local server has not started yet shows a running bar
    /// until the server is up (the main window then closes the splash).
    /// </summary>
    public partial class SplashWindow : Window
    {
        private static readonly object Mutex = new object();
        private static SplashWindow _window;
        private static Thread _showSplashThread;

        public SplashWindow(bool waitForLocalServer)
        {
            InitializeComponent();
            BackgroundImage.Source = TryFindResource("LiveWithLogoEnglishBitmap") as System.Windows.Media.ImageSource;
            LocalServerProgress.Visibility = waitForLocalServer ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void ShowSplash(bool waitForLocalServer)
        {
            _showSplashThread = new Thread(() =>
            {
                lock (Mutex)
                {
                    _window = new SplashWindow(waitForLocalServer);
                    _window.Closed += OnWindowClosed;
                }
                _window.ShowDialog();
            });
            _showSplashThread.SetApartmentState(ApartmentState.STA);
            _showSplashThread.IsBackground = true;
            _showSplashThread.Start();
        }

        public static void CloseSplash()
        {
            lock (Mutex)
            {
                _window?.Dispatcher.BeginInvoke(new Action(() => _window?.Close()));
            }
        }

        private static void OnWindowClosed(object sender, EventArgs e)
        {
            lock (Mutex)
            {
                _window = null;
            }
        }
    }
}
