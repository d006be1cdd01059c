/*
 * Shows a splash window on its own STA thread with its own dispatcher, so it keeps painting while
 * the main thread is busy, and closes it on request from another thread. ShowSplash creates the
 * reset event and starts the thread, and OnWindowLoaded sets the event once the window is up.
 * CloseSplash waits for that event, then queues CloseMe onto the splash thread's dispatcher. The
 * static fields are shared by both threads, and Mutex guards reads and writes of _window.
 */
using System;
using System.Threading;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.CartSystem
{
    /// <summary>
    /// CartSystemSplashWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CartSystemSplashWindow : Window
    {
        /// <summary>
        /// Monitor locks are reentrant, so CloseMe can hold this lock while Close raises Closed,
        /// whose handler takes the same lock again on the same thread.
        /// </summary>
        private static readonly object Mutex = new object();
        private static CartSystemSplashWindow _window;
        private static Thread _showSpashThread;
        private static ManualResetEvent _splashManualResetEvent;

        public CartSystemSplashWindow()
        {
            InitializeComponent();
            BackgroundImage.Source = this.FindResource("LiveWithLogoEnglishBitmap") as System.Windows.Media.Imaging.BitmapImage;
        }

        public static void ShowSplash()
        {
            // Each call makes a new, unset event; CloseSplash blocks on it until the window has
            // loaded.
            _splashManualResetEvent = new ManualResetEvent(false);
            //create a thread so the splash box can run, independent of the main application thread
            _showSpashThread = new Thread(() =>
            {
                //hook the window events as we want to signal when it has loaded
                _window = new CartSystemSplashWindow { Cursor = System.Windows.Input.Cursors.No };
                _window.Closed += OnWindowClosed;
                _window.Loaded += OnWindowLoaded;
                //shows the default window handler and starts a message loop
                _window.ShowDialog();
            });
            // WPF windows need an STA thread. As a background thread, it will not keep the process
            // alive if the splash is never closed.
            _showSpashThread.SetApartmentState(ApartmentState.STA);
            _showSpashThread.IsBackground = true;
            _showSpashThread.Start();
        }

        /// <summary>
        /// Only cart-system configurations close the splash here; other configurations return at
        /// once. If ShowSplash was never called, the event is null and the wait is skipped.
        /// </summary>
        public static void CloseSplash()
        {
            //Cart图像系统才单独关闭.
            if (!AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            { return; }
            // Wait until the splash thread has created and loaded the window.
            _splashManualResetEvent?.WaitOne();
            // The window belongs to the splash thread, so the close is queued to that thread's
            // dispatcher instead of run here; BeginInvoke returns without waiting for it.
            lock (Mutex)
            {
                if (_window != null)
                {
                    // FromThread yields null if the splash thread has no dispatcher, and then
                    // nothing is queued.
                    var dispatcher = System.Windows.Threading.Dispatcher.FromThread(_showSpashThread);
                    dispatcher?.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(CloseMe));
                }
            }
        }

        private static void CloseMe()
        {
            lock (Mutex)
            {
                // The window may already be gone if it closed between queueing and this call.
                if (_window != null)
                {
                    _window.Close();
                }
            }
        }

        private static void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // It is unhooked after the first Loaded so the event is set only once.
            _window.Loaded -= OnWindowLoaded;
            _splashManualResetEvent.Set();
        }

        private static void OnWindowClosed(object sender, EventArgs e)
        {
            lock (Mutex)
            {
                _window = null;
            }
        }

        private void OnCartSystemSplashKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Alt+Space is marked handled so it does not open the window's system menu.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.Space)
            {
                e.Handled = true;
            }
        }
    }
}
