/*
 * Wraps a WPF MediaElement in manual-playback mode with a play/pause toggle, 10-second skip
 * buttons, a seek slider and a buffering indicator. Setting Url runs UpdateMediaSource, which
 * loads the absolute URI and starts playback. Play, Pause and Stop keep the toggle button, the
 * element and the 500 ms timer in step. While playing, the timer copies the element's position in
 * ticks into the slider, and the slider's maximum is set to the duration in ticks when the media
 * opens, so both use one scale. Dragging the slider stops the timer and seeks on release, and
 * unloading stops and closes the element.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.Infrastructure.Utilities;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// MediaPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class MediaPlayer
    {
        /// <summary>
        /// Polls the playback position for the seek slider. It runs between Play and Pause or Stop
        /// and is halted during a slider drag, so the slider stays still while paused.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        /// <summary>
        /// Each change of Url reloads the source and starts playback at once. The default is an
        /// empty string, and setting an empty string or null stops playback and clears the source.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(MediaPlayer), new PropertyMetadata(string.Empty, PropertyChangedCallback));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }


        public MediaPlayer()
        {
            // The slider moves in half-second steps of media time.
            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += OnTick;

            InitializeComponent();

            mediaElement.MediaFailed += OnMediaFailed;
            mediaElement.MediaOpened += OnMediaOpened;
            mediaElement.MediaEnded += MediaElementOnMediaEnded;
            mediaElement.BufferingStarted += OnBufferingStarted;
            mediaElement.BufferingEnded += OnBufferingEnded;
            // In manual mode Play, Pause and Stop drive the element directly. Stop and
            // UpdateMediaSource set this mode again.
            mediaElement.LoadedBehavior = MediaState.Manual;
        }

        private void MediaElementOnMediaEnded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void OnBufferingEnded(object sender, RoutedEventArgs e)
        {
            BusyIndicator.Text = string.Empty;
            BusyIndicator.Visibility = Visibility.Collapsed;
            // Resumes through Play, which also re-checks the toggle and restarts the timer that
            // the buffering pause stopped.
            Play();
        }

        private void OnBufferingStarted(object sender, RoutedEventArgs e)
        {
            BusyIndicator.Text = TranslateHelper.Translate("Bufferring", true, false);
            BusyIndicator.Visibility = Visibility.Visible;
            // Only media that can pause is paused, so for media that cannot, the toggle and timer
            // keep running through buffering.
            if (mediaElement.CanPause)
            {
                Pause();
            }
        }

        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            SliderDuration.Minimum = 0;
            // The range is in ticks to match OnTick. Media with no known duration gets a maximum
            // of 0, which pins the slider at zero.
            SliderDuration.Maximum = mediaElement.NaturalDuration.HasTimeSpan ? mediaElement.NaturalDuration.TimeSpan.Ticks : 0;
        }

        private string StringFormSeconds(double seconds)
        {
            // For example, 3725 seconds gives "01:02:05". The hh field wraps at whole days, so
            // 90000 seconds gives "01:00:00".
            return TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm\:ss");
        }


        private void OnTick(object sender, EventArgs e)
        {
            SliderDuration.Value = mediaElement.Position.Ticks;
        }

        private void OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Logger.WriteLineError($"OnMediaFailed ex:{e}");
        }

        private void OnButtonBackClick(object sender, RoutedEventArgs e)
        {
            mediaElement.Position -= TimeSpan.FromSeconds(10);
        }

        private void OnButtonPalyClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is null only in a three-state toggle's indeterminate state, and that state
            // is treated as pause.
            if (PlayButton.IsChecked != null)
            {
                if (PlayButton.IsChecked.Value)
                {
                    Play();
                }
                else
                {
                    Pause();
                }
            }
            else
            {
                Pause();
            }
        }

        private void Play()
        {
            // The toggle is set here so it stays in sync when Play is called from code, such as a
            // Url change or the end of buffering, and not only from clicks.
            PlayButton.IsChecked = true;
            mediaElement.Play();
            _timer.Start();
        }

        private void Pause()
        {
            PlayButton.IsChecked = false;
            mediaElement.Pause();
            _timer.Stop();
        }

        private void Stop()
        {
            // Position and slider go back to zero before stopping, so the next Play starts from
            // the beginning.
            mediaElement.Position = TimeSpan.FromTicks(0);
            SliderDuration.Value = 0;
            mediaElement.Stop();
            _timer.Stop();
            PlayButton.IsChecked = false;
            mediaElement.LoadedBehavior = MediaState.Manual;
        }

        private void OnButtonForwardClick(object sender, RoutedEventArgs e)
        {
            mediaElement.Position += TimeSpan.FromSeconds(10);
        }

        internal void UpdateMediaSource()
        {
            // An empty or null Url stops playback and clears the source instead of building a URI.
            if (string.IsNullOrEmpty(Url))
            {
                Stop();
                mediaElement.Source = null;
                return;
            }
            // With UriKind.Absolute, a relative or malformed Url throws UriFormatException out of
            // the property-change callback.
            mediaElement.Source = new Uri(Url, UriKind.Absolute);
            mediaElement.LoadedBehavior = MediaState.Manual;

            Play();

        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so it reaches the instance through d. It runs for each new
            // Url value.
            if (d is MediaPlayer mediaPlayer)
            {
                mediaPlayer.UpdateMediaSource();
            }
        }

        private void MediaPlayer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any press hides the control panel and the cursor, and the next mouse move brings
            // them back. Marking the preview event handled keeps the press from going on as a
            // normal MouseDown.
            PlayerControlPanel.Visibility = Visibility.Hidden;
            Cursor = Cursors.None;
            e.Handled = true;
        }

        private void MediaPlayer_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (PlayerControlPanel.Visibility == Visibility.Hidden)
            {
                PlayerControlPanel.Visibility = Visibility.Visible;
            }
            if (Cursor == Cursors.None)
            {
                Cursor = Cursors.Arrow;
            }
            e.Handled = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
            // Close releases the element's media after Stop has reset it.
            mediaElement?.Close();
        }

        private void SliderDuration_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Stopping the timer keeps OnTick from moving the thumb while the user drags it.
            _timer.Stop();
        }

        private void SliderDuration_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (mediaElement == null)
            {
                return;
            }
            // The slider value is in ticks, as set in OnMediaOpened, so it converts straight into
            // the seek position.
            mediaElement.Position = TimeSpan.FromTicks((long)SliderDuration.Value);
            _timer.Start();
        }
    }
}
