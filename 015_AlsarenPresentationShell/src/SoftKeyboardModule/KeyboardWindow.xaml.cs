/*
 * Floating soft keyboard window that slides vertically between a hidden and a shown position at
 * the bottom of the touch area. One storyboard animating Top serves showing, hiding and resizing:
 * each sets the animation's To and calls TryBeginAnimation, which starts from the current Top.
 * Hide queues OnHide to run when the slide completes. A Show arriving before then cancels that
 * hide and forces a new slide. While Show or Hide runs, the resize breaker is paused so
 * SizeChanged starts no slide of its own, and after showing, the view scrolls so the focused
 * element stays above the keyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.SoftKeyboardModule;
using Alsaren.Modules.SoftKeyboardModule.View;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Models.Base.Utilities;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.SoftKeyboardModule
{
    public partial class KeyboardWindow : NoActivateWindow, ISoftKeyboardWindow
    {
        /// <summary>
        /// Screen rectangle of the touch area; its Right fixes the horizontal place and its Bottom
        /// the shown position.
        /// </summary>
        private readonly Rect _touchWindowSize;
        /// <summary>
        /// Border whose height is set to the keyboard's ActualHeight whenever it shows or resizes.
        /// </summary>
        private readonly Border _scrollBorder;
        private readonly Storyboard _storyboard;
        private readonly DoubleAnimation _animation;

        private IUiService _uiService;

        /// <summary>
        /// Shown top is the touch area bottom minus the window height, e.g. 1080 - 300 = 780.
        /// </summary>
        private double _visibleTop;
        /// <summary>
        /// Hidden top is the touch area bottom, or the bottom edge of the secondary monitor when
        /// one exists.
        /// </summary>
        private double _hiddenTop;

        private SoftKeyboardViewModel _viewModel;
        private readonly ProcessingBreaker _resizeAnimationBreaker;
        /// <summary>
        /// Non-null only while a hide slide is running; Show uses it to detect an interrupted hide.
        /// </summary>
        private Action _animationDoneAction;
        public KeyboardWindow(Rect touchWindowSizeSize, Border scrollBorder)
        {
            _touchWindowSize = touchWindowSizeSize;
            _scrollBorder = scrollBorder;
            // Ten units narrower than the touch area, matching the 10 subtracted again when Left
            // is set.
            this.Width = _touchWindowSize.Width - 10;

            InitializeComponent();

            // The cursor is hidden unless the FactoryDebug setting debugShowCursor is "1", which
            // shows the No cursor.
            Cursor = ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1" ?
                Cursors.No : Cursors.None;

            double delay = Convert.ToDouble(ResourceManager.AppSettings("TrackBallAndKeyboard","SoftKeyboardAnimationDelay","150"));
            var duration = TimeSpan.FromMilliseconds(delay);
            RegisterAnimation(
                "KeyboardAnimation",
                TopProperty,
                duration,
                out _storyboard,
                out _animation);

            _storyboard.Completed += OnStoryboardCompleted;

            // Parks the window off-screen until Loaded computes the real positions.
            Left = -1024;
            Top = -1024;
            this.Loaded += OnWindowLoaded;
            this.SizeChanged += OnWindowSizeChanged;
            _resizeAnimationBreaker = new ProcessingBreaker();
        }

        private void RegisterAnimation(string animationName, DependencyProperty property, TimeSpan duration, out Storyboard storyboard, out DoubleAnimation animation)
        {
            storyboard = new Storyboard();
            // HoldEnd keeps the animated Top at its final value after the storyboard finishes.
            animation = new DoubleAnimation
                        {
                            Duration = duration,
                            FillBehavior = FillBehavior.HoldEnd
                        };
            // Registers the window under the animation name so the storyboard can resolve its
            // target when Begin(this) is called.
            RegisterName(animationName, this);
            Storyboard.SetTargetName(animation, animationName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            storyboard.Children.Add(animation);
        }

        private void OnStoryboardCompleted(object sender, EventArgs e)
        {
            if (_animationDoneAction != null)
            {
                _animationDoneAction();
            }
            _animationDoneAction = null;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Detached first so this setup runs only once.
            this.Loaded -= OnWindowLoaded;
            _viewModel = new SoftKeyboardViewModel();
            DataContext = _viewModel;

            // Positions need ActualHeight, which is measured by the time Loaded fires.
            Left = _touchWindowSize.Right - Width - 10;
            _hiddenTop = _touchWindowSize.Bottom;
            var monitorInfo = MonitorConfiguration.SecondaryMonitor;
            if (monitorInfo != null)
            {
                var rect = monitorInfo.Bounds;
                _hiddenTop = rect.Y + rect.Height;
            }
            _visibleTop = _touchWindowSize.Bottom - ActualHeight;

            Top = _hiddenTop;
            _animation.From = _hiddenTop;
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skipped while Show or Hide holds the breaker paused, since they set the target
            // themselves.
            if (!_resizeAnimationBreaker.Paused)
            {
                var newTop = _touchWindowSize.Bottom - ActualHeight;
                // AlmostEquals ignores floating-point noise, so only a real height change moves
                // the keyboard and resizes the border.
                if (!NumericTools.AlmostEquals(_visibleTop, newTop))
                {
                    _visibleTop = newTop;
                    _animation.To = _visibleTop;
                    TryBeginAnimation();

                    _scrollBorder.Height = ActualHeight;
                }
            }
        }

        /// <summary>
        /// A null element does nothing. The element's IsSynchShow value decides whether OnShow runs
        /// now or is queued on the main dispatcher.
        /// </summary>
        void ISoftKeyboardWindow.Show(FrameworkElement focusedElement)
        {
            if (focusedElement == null)
            {
                return;
            }
            bool expected = (bool)focusedElement.GetValue(SoftKeyboard.IsSynchShowProperty);

            // The UI service is fetched once and cached; without it nothing is shown.
            _uiService = _uiService ?? ServiceManager.Instance.GetService<IUiService>();
            if (_uiService != null)
            {
                using (_resizeAnimationBreaker.PauseProcessing())
                {
                    bool keyboardForce = false;
                    // A pending action means a hide slide is still running: it is cut to its end,
                    // the window is hidden and moved to the hidden top, and force makes the next
                    // slide start even if From equals To.
                    if (_animationDoneAction != null)
                    {
                        _animationDoneAction = null;
                        _storyboard.SkipToFill();
                        OnHide();
                        Top = _hiddenTop;
                        keyboardForce = true;
                    }
                    StopPreventActivate();
                    Show();
                    Logger.ForceWriteLine("AuditTrial: SoftKeyboard Show!");

                    // Recomputed after Show so the target uses the current height.
                    _visibleTop = _touchWindowSize.Bottom - ActualHeight;
                    _animation.To = _visibleTop;

                    ((ActivableViewModel)_viewModel).IsActive = true;

                    if (expected)
                    {
                        OnShow(focusedElement, keyboardForce);
                    }
                    else
                    {
                        // Background priority lets work queued at higher priority, such as layout,
                        // run before OnShow.
                        ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background, (Action<FrameworkElement, bool>)OnShow, focusedElement, keyboardForce);
                    }
                }
            }
        }

        private void OnShow(FrameworkElement focusedElement, bool force = false)
        {
            try
            {
                TryBeginAnimation(force);

                Logger.WriteLineInfo("Softkeyboard Opened");
                _scrollBorder.Height = ActualHeight;

                _uiService.CanScrollTouchContent = true;
                var rightBottom = focusedElement.PointToScreen(new Point(focusedElement.ActualWidth, focusedElement.ActualHeight));
                // Scrolls only when the element's bottom right is below the keyboard top minus 10;
                // e.g. bottom 800, keyboard top 780 and offset 50 give 50 + 800 - 780 + 10 = 80.
                if (rightBottom.Y > _visibleTop - 10)
                {
                    var newVerticalOffset = _uiService.VerticalOffset + rightBottom.Y - _visibleTop + 10;
                    _uiService.ScrollToVerticalOffset(newVerticalOffset);
                    Logger.WriteLineInfo("Textbox rightbottom point: {0}, softkeyboard topleft point: {1}. View scroll to vertical offset: {2}.", rightBottom, _visibleTop, newVerticalOffset);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(e.ToString());
            }
            finally
            {
                // Runs even after an error, pairing with the StopPreventActivate call in Show.
                StartPreventActivate();
            }
        }

        void ISoftKeyboardWindow.Hide()
        {
            // Only a visible window reacts; if Top already equals the hidden top, no slide starts
            // and OnHide is not queued.
            if (IsVisible)
            {
                using (_resizeAnimationBreaker.PauseProcessing())
                {
                    if (!NumericTools.AlmostEquals(Top, _hiddenTop))
                    {
                        _animation.To = _hiddenTop;
                        _animationDoneAction = OnHide;

                        TryBeginAnimation();
                    }
                    _uiService.CanScrollTouchContent = false;
                    ((ActivableViewModel)_viewModel).IsActive = false;
                }
            }
        }

        private void OnHide()
        {
            Hide();
            StopPreventActivate();
            Logger.ForceWriteLine("AuditTrial: SoftKeyboard Hide!");
        }

        private void TryBeginAnimation(bool force = false)
        {
            _animation.From = Top;
            // From and To are compared exactly; force restarts the storyboard even when they
            // match.
            if (_animation.From != _animation.To || force)
            {
                _storyboard.Begin(this);
            }
        }
    }
}
