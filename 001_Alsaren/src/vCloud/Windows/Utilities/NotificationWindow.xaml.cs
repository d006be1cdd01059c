/*
 * Shows a topmost notification at the bottom right of the primary screen that slides in, stays
 * briefly, then slides out and closes itself. The constructor places the window just past the
 * right edge and builds a show storyboard and a hide storyboard. Loaded starts a 500 ms timer; its
 * tick begins the show storyboard and starts the 3 s close timer. That timer's tick begins the
 * hide storyboard, and its Completed handler closes the window. For example, show begins 0.5 s
 * after load, hide begins at 3.5 s, and the window closes near 4.5 s.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    ///     NotificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationWindow
    {
        private readonly DispatcherTimer _startTimer;

        private readonly DispatcherTimer _closeTimer;

        private readonly Storyboard _storyboardShow;

        private readonly Storyboard _storyboardHide;

        public string NotificationTitle
        {
            get => TitleBlock.Text;
            set => TitleBlock.Text = value;
        }

        public string NotificationContent
        {
            get => ContentBlock.Text;
            set => ContentBlock.Text = value;
        }

        public NotificationWindow()
        {
            // Must run first, because it creates TitleBlock, ContentBlock and NotificationAppIcon
            // and applies the XAML Width and Height that the position and key frame values below
            // read.
            InitializeComponent();

            if (OemHelper.IsOemVersion)
            {
                NotificationAppIcon.Source = new BitmapImage(OemHelper.AppIcon);
            }

            Topmost = true;

            _startTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(500)};
            _startTimer.Tick += OnStartTimerTick;

            _closeTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(3)};
            _closeTimer.Tick += OnCloseTimerTick;

            var primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
            var screenHeight = SystemParameters.FullPrimaryScreenHeight;

            Left = primaryScreenWidth;
            // FullPrimaryScreenHeight leaves out the taskbar, so the bottom edge sits above it.
            // Left equal to the screen width starts the window fully off screen to the right.
            Top = screenHeight - Height;

            _storyboardShow = new Storyboard();
            var doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            // The target left edge puts the window's right edge on the screen edge. For example, a
            // 1920-wide screen and a 300-wide window give 1620, reached after one second.
            var easingDoubleKeyFrame = new EasingDoubleKeyFrame(primaryScreenWidth - Width,
                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000)));
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame);
            _storyboardShow.Children.Add(doubleAnimationUsingKeyFrames);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, this);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(Canvas.Left)"));

            _storyboardHide = new Storyboard();
            doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            // Hide animates back to the screen width, the same off-screen value Left starts at.
            easingDoubleKeyFrame = new EasingDoubleKeyFrame(primaryScreenWidth,
                KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1000)));
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame);
            _storyboardHide.Children.Add(doubleAnimationUsingKeyFrames);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, this);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(Canvas.Left)"));
            _storyboardHide.Completed += StoryboardHideOnCompleted;

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _startTimer.Start();
        }

        private void StoryboardHideOnCompleted(object sender, EventArgs eventArgs)
        {
            Close();
        }

        private void OnStartTimerTick(object sender, EventArgs e)
        {
            // Stopping here makes the timer fire once; otherwise the show storyboard would begin
            // again every 500 ms.
            _startTimer.Stop();
            _closeTimer.Start();
            _storyboardShow.Begin();
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            // Stopped for the same one-shot reason, so the hide storyboard begins only once.
            _closeTimer.Stop();
            _storyboardHide.Begin();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
