/*
 * Shows a topmost window that slides in from past the right edge of the primary screen, stays for
 * a few seconds, then slides back out and hides itself. Loading starts a 500 ms start timer. Its
 * tick starts the show animation together with a 3 s close timer. The close timer's tick plays the
 * hide animation, and that animation's Completed handler hides the window. Both animations move
 * only Window.Left, each through a single 500 ms key frame.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using MessageBox = System.Windows.Forms.MessageBox;

namespace PushApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        private readonly DispatcherTimer _startTimer;
        private readonly DispatcherTimer _closeTimer;

        private readonly Storyboard _storyboardShow;
        private readonly Storyboard _storyboardHide;

        public MainWindow()
        {
            this.InitializeComponent();
            this.Topmost = true;
            
            this._startTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(500) };
            this._startTimer.Tick += this.OnStartTimerTick;

            this._closeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            this._closeTimer.Tick += this.OnCloseTimerTick;

            var width = SystemParameters.PrimaryScreenWidth;
            var height = SystemParameters.PrimaryScreenHeight;

            // Setting Left to the screen width places the window just past the right edge, flush
            // with the bottom of the screen. Width and Height here are the values
            // InitializeComponent set.
            this.Left = width;
            this.Top = height - this.Height;

            this._storyboardShow = new Storyboard();
            var doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            // The target is the screen width minus the window width, so the window ends flush with
            // the right edge. For a 1920-wide screen and a 300-wide window it stops at Left 1620.
            var easingDoubleKeyFrame = new EasingDoubleKeyFrame(width - this.Width, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)));
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame);
            this._storyboardShow.Children.Add(doubleAnimationUsingKeyFrames);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, this);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(Window.Left)"));

            this._storyboardHide = new Storyboard();
            doubleAnimationUsingKeyFrames =new DoubleAnimationUsingKeyFrames();
            easingDoubleKeyFrame = new EasingDoubleKeyFrame(width, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)));
            doubleAnimationUsingKeyFrames.KeyFrames.Add(easingDoubleKeyFrame);
            this._storyboardHide.Children.Add(doubleAnimationUsingKeyFrames);
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, this);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("(Window.Left)"));
            // Hiding only after the slide-out finishes keeps the animation visible; hiding earlier
            // would cut it off.
            this._storyboardHide.Completed += this.StoryboardHideOnCompleted;

            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            this._startTimer.Start();
        }

        private void StoryboardHideOnCompleted(object sender, EventArgs eventArgs)
        {
            this.Hide();
        }

        private void OnStartTimerTick(object sender, EventArgs e)
        {
            // Stopping the start timer makes the show run only once. The 3 s close countdown
            // starts with the 500 ms slide-in, so the window rests for about 2.5 s after it
            // arrives.
            this._startTimer.Stop();
            this._closeTimer.Start();

            this._storyboardShow.Begin();
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            this._closeTimer.Stop();
            this._storyboardHide.Begin();
        }
    }
}
