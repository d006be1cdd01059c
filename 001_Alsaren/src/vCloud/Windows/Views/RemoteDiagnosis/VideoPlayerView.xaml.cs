/*
 * Plays a local video file into an Image control and lets the user capture frames. Setting Url
 * stops any current player and starts a new one, choosing VidVideoPlayer for paths containing .vid
 * and VideoPlayer otherwise. The player raises frame events that are copied on the UI thread into
 * a WriteableBitmap, while a slider tracks the frame count. Play, Pause and Stop share the single
 * _player field, and Stop unhooks, stops and disposes it so the next Play builds a fresh one.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.RemoteDiagnosis
{
    /// <summary>
    /// VideoPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayerView : UserControl
    {
        /// <summary>
        /// The default is string.Empty, so UrlChanged runs on the first assignment of any other
        /// value.
        /// </summary>
        public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url",  typeof(string), typeof(VideoPlayerView), new PropertyMetadata(string.Empty, UrlChanged));
        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }
        /// <summary>
        /// Lock object held while a frame is written into the canvas bitmap.
        /// </summary>
        object _playcanvas = new object();

        public VideoPlayerView()
        {   
            InitializeComponent();
        }

        private IIVideoPlayer _player;
        /// <summary>
        /// Frames shown since the player was created; it drives the slider and is reset only when a
        /// new player is built.
        /// </summary>
        private int _currentCount;

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void Play()
        {
            if (Url == null)
            {
                Stop();
                return;
            }

            // An empty Url is not null and reaches this check. A missing file is only logged,
            // leaving no player and the toggle unchanged.
            if (!System.IO.File.Exists(Url))
            {
                Logger.WriteLineInfo("VideoPlayerView Player Create VideoPlayer non-existent Url:" + Url);
                return;
            }

            // An existing player is started again by Start, keeping the frame count.
            if (_player != null)
            {
                _player.Start();
            }
            else
            {
                _currentCount = 0;
                
                 // The choice is a substring test on the whole path, not an extension comparison.
                 if (Url.Contains(".vid"))
                {
                    CapturePicture.Visibility = System.Windows.Visibility.Hidden;
                    _player = new VidVideoPlayer(Url);
                    Logger.WriteLineInfo("VideoPlayerView Player Create VideoPlayer Url:" + Url);
                }
                else
                {
                    _player = new VideoPlayer(Url);
                }
               


                SliderDuration.Minimum = 0;
                // The slider runs from 0 to the player's frame count, matching the per-frame value
                // set in OnVideoFrameChanged.
                SliderDuration.Maximum = _player.ImageCount;
                _player.VideoFrameDataChanged += OnVideoFrameChanged;
                _player.PlayEnded += OnPlayEnded;
                _player.Start();
            }

            PlayButton.IsChecked = true;
        }
        
        private void Pause()
        {
            if (_player != null)
            {
                _player.Pause();
                PlayButton.IsChecked = false;
            }
        }
        
        private void Stop()
        {
            if (_player != null)
            {

                // Invoke lets Stop update the toggle and slider from whatever thread calls it,
                // including the PlayEnded handler.
                this.Dispatcher.Invoke(() =>
                {
                    PlayButton.IsChecked = false;
                    SliderDuration.Value = 0;
                }
                    );
                // Handlers are detached before Stop and Dispose so this view stops receiving
                // events from the discarded player.
                _player.VideoFrameDataChanged -= OnVideoFrameChanged;
                _player.PlayEnded -= OnPlayEnded;
                _player.Stop();
                _player.Dispose();
                _player = null;
                
            }
        }
        
        private void OnPlayEnded(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void OnVideoFrameChanged(object sender, VideoFrameData e)
        {
            //不能使用Invoke 这会导致卡屏 非常明显
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                lock (_playcanvas)
                {
                    if ((e.Data == null) || (e.Width == 0) || (e.Height == 0))
                        return;
                    //假如bitmapsource宽高为320x240 data.Length为76800  实际只占用76800*4（bgra）
                    int bitmapsourceSize = e.Width * e.Height * 4;
                    // A frame holding more bytes than width*height*4 is rejected, for example more
                    // than 307200 for 320x240, so Marshal.Copy cannot run past the back buffer.
                    if (bitmapsourceSize < e.Data.Length)
                    {
                        Logger.WriteLineError(string.Format(
                            "Terminal data is error: data size {0} is larger than bitmapsouce size:{1}",
                            e.Data.Length,
                            bitmapsourceSize));
                        return;
                    }

                    // The bitmap is rebuilt whenever the width or the height changes.
                    if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0 || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                    {
                        PlayerCanvas.Source = null;
                        // At 96 DPI the bitmap's Width and Height in device-independent units
                        // equal its pixel size, which keeps the size check above comparable with
                        // the frame's pixels.
                        var bmp = new WriteableBitmap(
                            e.Width,
                            e.Height,
                            96.0,
                            96.0,
                            System.Windows.Media.PixelFormats.Bgr32,
                            null);
                        PlayerCanvas.Source = bmp;
                    }
                    if (PlayerCanvas.Source is WriteableBitmap bitmapsource)
                    {
                        bitmapsource.Lock();
                        try
                        {
                            // Copies e.Data.Length bytes from the start of the back buffer, then
                            // marks the whole image dirty so it is redrawn.
                            Marshal.Copy(e.Data, 0, bitmapsource.BackBuffer, e.Data.Length);
                            bitmapsource.AddDirtyRect(new Int32Rect(0, 0, bitmapsource.PixelWidth, bitmapsource.PixelHeight));
                            _currentCount++;
                            SliderDuration.Value = _currentCount;
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError(string.Format("Play Video View FrameReceived error: {0}", ex));
                        }
                        finally
                        {
                            bitmapsource.Unlock();
                        }
                    }
                }
            }));
        }
        
        private static void UrlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
          if (d is VideoPlayerView videoPlayerView)
            {
                // Stop before Play discards the old player, so Play builds a new one for the new
                // Url instead of resuming.
                videoPlayerView.Stop();
                videoPlayerView.Play();
                Logger.WriteLineInfo("VideoPlayerView UrlChanged Url:" + videoPlayerView.Url);
            }
        }

        private void OnButtonPalyClick(object sender, RoutedEventArgs e)
        {
            // The toggle has already changed state when Click fires: checked means play, and
            // unchecked or null means pause.
            if (PlayButton.IsChecked != null)
            {
                if (PlayButton.IsChecked.Value)
                {
                    Play();
                    return;
                }
            }
            Pause();
        }

        private void OnCapturePicture(object sender, RoutedEventArgs e)
        {
            if (DataContext is LocalDiagnosisVideoPageViewModel localDiagnosisVideoPageViewModel)
            {
                byte[] data= new byte[0];
                if (_player != null)
                {
                    data = _player.GetImageData();
                }
                else
                {
                    // Without a live player, a temporary VideoPlayer is opened just to read the
                    // current frame and is disposed at once, even for .vid paths.
                    _player = new VideoPlayer(Url);
                    data=_player.GetCurrentData();
                    _player.Dispose();
                    _player = null;
                }
                // Only a non-empty frame is added to the view model's captured images.
                if(data != null && data.Length != 0)
                {
                    localDiagnosisVideoPageViewModel.AddCaptureImage(data);
                }
            }
        }
    }
}
