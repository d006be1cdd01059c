/*
 * Base window for pages: it binds a page view model as the data context and closes itself when
 * that view model raises ClosedRequest. Once the window is loaded, any caption elements get
 * double-click maximize and restore, drag to move, and drag out of the maximized state, unless the
 * client configuration reports the cart system version. ShowPage and ShowPageAsync show the window
 * through its dispatcher. The sw flag is set on the first close request, and from then on later
 * close requests and show attempts do nothing. With two monitors, a CenterScreen window restored
 * to normal is resized to three quarters of a working area, and NeedShowOnSecondaryScreen windows
 * are placed on a chosen monitor's working area.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows
{
    public class BaseWindow : Window, IPage
    {
        /// <summary>
        /// When true, OnLoaded maximizes the window, and DoShow moves it onto a monitor's working
        /// area before showing it.
        /// </summary>
        public bool NeedShowOnSecondaryScreen { get; set; } = false;

        /// <summary>
        /// Subclasses must set these before Loaded fires, because OnLoaded reads them once to
        /// attach the mouse handlers.
        /// </summary>
        public FrameworkElement[] CaptionElements { get; protected set; }

        private IPageViewModel _viewModel;

        /// <summary>
        /// Set by a single press on a caption while the window is maximized; the next mouse move
        /// then restores the window and starts dragging, and mouse up clears the flag.
        /// </summary>
        private bool _restoreIfMove;

        public IPageViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // Assigning the same instance again is ignored, so the ClosedRequest handler is
                // never subscribed twice. The old view model is unsubscribed before the swap, and
                // the new one is subscribed after DataContext is set.
                if (_viewModel != value)
                {
                    OnViewModelChanging();
                    _viewModel = value;
                    DataContext = _viewModel;
                    OnViewModelChanged();
                }
            }
        }

        void IPage.SetOnwer(IPage onwer)
        {
            // A null owner leaves Owner unchanged, and an owner that is not a Window sets Owner to
            // null through the as cast.
            if (onwer != null)
            {
                Owner = onwer as Window;
            }
        }

        protected BaseWindow()
        {
            // OnStateChanged only repositions the window on restore while this stays CenterScreen;
            // MaximizeToSecondaryMonitor switches it to Manual.
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += OnLoaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (NeedShowOnSecondaryScreen)
            {
                WindowState = WindowState.Maximized;
            }

            // In the cart system version the caption handlers are never attached, so the caption
            // neither drags the window nor maximizes it.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                return;
            }

            if (CaptionElements != null)
            {

                foreach (var element in CaptionElements)
                {

                    element.MouseLeftButtonDown += (s, e) =>
                    {
                        // A double click toggles between Normal and Maximized only when ResizeMode
                        // is CanResize; a minimized window is left alone.
                        if (e.ClickCount == 2)
                        {
                            if (ResizeMode == ResizeMode.CanResize)
                            {
                                if (WindowState == WindowState.Normal)
                                {
                                    WindowState = WindowState.Maximized;
                                }
                                else if (WindowState == WindowState.Maximized)
                                {
                                    WindowState = WindowState.Normal;
                                }
                            }
                        }
                        else
                        {
                            // On a maximized window DragMove is put off; the move handler restores
                            // the window first, so the window follows the pointer.
                            if (WindowState == WindowState.Maximized)
                            {
                                _restoreIfMove = true;
                            }
                            else
                            {
                                DragMove();
                            }
                        }
                    };


                    element.MouseLeftButtonUp += (s, e) =>
                    {
                        _restoreIfMove = false;
                    };


                    element.MouseMove += ((s, e) =>
                    {
                        if (_restoreIfMove)
                        {
                            try
                            {
                                // The flag is cleared before the work, so one drag restores the
                                // window only once, even if a later step throws.
                                _restoreIfMove = false;
                                //存储鼠标位置
                                var mouse = PointToScreen(e.MouseDevice.GetPosition(this));

                                //切换到正常窗口模式
                                WindowState = WindowState.Normal;

                                //重新定位
                                Left = mouse.X - RestoreBounds.Width * 0.5;
                                // The line above centres the restored width on the pointer: for
                                // example, pointer X 1000 and restored width 800 give Left 600.
                                // Top puts the window's upper edge at the pointer.
                                Top = mouse.Y;
                                // Any exception from restoring the window or from DragMove is
                                // ignored by the catch below.
                                DragMove();
                            }
                            catch (Exception) { }
                        }
                    });
                }
            }
        }

        protected virtual void OnViewModelChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest += OnClosedRequest;
            }
        }

        protected virtual void OnViewModelChanging()
        {
            if (ViewModel != null)
            {
                ViewModel.ClosedRequest -= OnClosedRequest;
            }
        }

        public void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            // Maximized goes to Normal, and any other state, Minimized included, goes to
            // Maximized.
            WindowState = WindowState.Maximized == WindowState ? WindowState.Normal : WindowState.Maximized;
        }

        public virtual void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Set once the first close request is handled and never reset here, so it also blocks
        /// later DoShow calls.
        /// </summary>
        protected bool sw = false;

        protected virtual void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            if (sw)
            {
                return;
            }
            sw = true;
            // Invoke runs Close on the window's dispatcher thread and waits for it, so a close
            // request raised on any thread works.
            Dispatcher.Invoke(new Action(Close));
        }

        public async Task ShowPageAsync()
        {
            // The pool thread blocks in Dispatcher.Invoke, so the task completes after the window
            // is shown (a ModalWindow shown as a dialog: after it closes).
            await Task.Run(() => { ShowPage(); });
        }

        public void ShowPage()
        {
            // The caller blocks until DoShow has run on the window's dispatcher thread.
            Dispatcher.Invoke(new Action(DoShow));
        }

        protected virtual void DoShow()
        {
            if (sw)
            {
                // Showing after a close is refused and logged instead of attempted.
                Logger.WriteLineError(string.Format("{0} is closed but is doing show by some other thread. ", GetType()));
                return;
            }
            MaximizeToSecondaryMonitor(this);
            Show();
        }


        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // This runs on every change to Normal, including a restore from maximized. Windows
            // with a Manual startup location keep their position.
            if (WindowStartupLocation == WindowStartupLocation.CenterScreen && WindowState == WindowState.Normal)
            {
                var primaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.Primary);
                var secondaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => !s.Primary);

                // With a single monitor nothing is changed.
                if (secondaryScreen == null || primaryScreen == null)
                {
                    return;
                }

                // The window goes to the secondary screen when its Left is at or right of that
                // screen's working-area left edge. For example, a secondary area at Left 1920 with
                // width 1920 gives Left 2160 and width 1440.
                if (Left >= secondaryScreen.WorkingArea.Left)
                {
                    Left = secondaryScreen.WorkingArea.Left + secondaryScreen.WorkingArea.Width / 8.0;
                    Top = secondaryScreen.WorkingArea.Top + secondaryScreen.WorkingArea.Height / 8.0;
                    Width = secondaryScreen.WorkingArea.Width * 3.0 / 4.0;
                    Height = secondaryScreen.WorkingArea.Height * 3.0 / 4.0;
                }
                else
                {
                    // Otherwise the primary screen is used: a 1920x1040 area at 0,0 gives Left
                    // 240, Top 130 and a size of 1440x780.
                    Left = primaryScreen.WorkingArea.Left + primaryScreen.WorkingArea.Width / 8.0;
                    Top = primaryScreen.WorkingArea.Top + primaryScreen.WorkingArea.Height / 8.0;
                    Width = primaryScreen.WorkingArea.Width * 3.0 / 4.0;
                    Height = primaryScreen.WorkingArea.Height * 3.0 / 4.0;
                }

            }
        }

        public void MaximizeToSecondaryMonitor(Window window)
        {
            if (!NeedShowOnSecondaryScreen)
            {
                return;
            }
            var secondaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => !s.Primary);
            if (secondaryScreen != null)
            {
                // The window is set to Normal first so that the new bounds apply to its normal
                // rectangle.
                window.WindowState = System.Windows.WindowState.Normal;
                var mainWindow = Application.Current.MainWindow;

                var primaryScreen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(s => s.Primary);
                if (mainWindow == null || primaryScreen == null)
                {
                    window.WindowState = System.Windows.WindowState.Maximized;
                    return;
                }

                var area = secondaryScreen.WorkingArea;
                // When the main window's Left lies right of the primary working area, the primary
                // area is used instead of the secondary.
                if (mainWindow.Left > primaryScreen.WorkingArea.Right)
                {
                    area = primaryScreen.WorkingArea;
                }

                if (!window.IsLoaded)
                {
                    // Before load, a Manual startup location keeps the explicit Left and Top, and
                    // the maximize is left to OnLoaded. A window that is already loaded is
                    // maximized right away.
                    window.WindowStartupLocation = WindowStartupLocation.Manual;
                }
                window.Left = area.Left;
                window.Top = area.Top;
                window.Width = area.Width;
                window.Height = area.Height;
                if (window.IsLoaded)
                {
                    window.WindowState = System.Windows.WindowState.Maximized;
                }
            }
        }

    }
}
