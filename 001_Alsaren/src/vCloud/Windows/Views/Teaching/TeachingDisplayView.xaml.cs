/*
 * Plays back a teaching recording frame by frame. A file path from TeachingDisplayViewModel,
 * supplied at once or later through its FileDownload event, is loaded into AlsarenImageData, and
 * any extended data becomes a second camera sequence kept in step with it. Play(index) decodes one
 * frame into DisplayImage and the matching camera frame into CameraImage, then moves the slider.
 * The next, previous, slider and timer-tick handlers all go through Play, with _currentIndex as
 * the shared position. TeachingDisplayTimer is a DispatcherTimer that also swaps the view's play
 * and pause buttons.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using Alsaren.vCloud.Common.Vid2;
using vCloud.Windows.Views.Display.AlsarenDisplayer;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// TeachingDisplayView.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingDisplayView
    {
        /// <summary>
        /// 影像数据
        /// </summary>
        private AlsarenImageData _alsarenImageData;

        /// <summary>
        /// 相机数据、
        /// </summary>
        private AlsarenCameraExtendedData _alsarenCamraExtendedData;

        /// <summary>
        /// 当前帧索引
        /// </summary>
        private int _currentIndex;

        /// <summary>
        /// 播放计时器
        /// </summary>
        private readonly TeachingDisplayTimer _playTimer;

        /// <summary>
        /// One timer is created per view and tied to this view's buttons. The stepping and play
        /// buttons stay disabled until OnImageDownload has loaded a file.
        /// </summary>
        public TeachingDisplayView()
        {
            InitializeComponent();

            _playTimer = new TeachingDisplayTimer(this);
            _playTimer.Tick += PlayTimerOnTick;

            PlayButton.IsEnabled = false;
            NextButton.IsEnabled = false;
            PreviousButton.IsEnabled = false;

        }

        /// <summary>
        /// DataContext发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A path that is already known is loaded at once. Otherwise the view waits for
            // FileDownload, and any other DataContext type is ignored.
            if (DataContext is TeachingDisplayViewModel teachingDisplayViewModel)
            {
                if (!string.IsNullOrEmpty(teachingDisplayViewModel.ImagePath))
                {
                    OnImageDownload(this, teachingDisplayViewModel.ImagePath);
                }
                else
                {
                    //图片下载事件，下载之后播放
                    teachingDisplayViewModel.FileDownload += OnImageDownload;
                }
                
            }
        }

        /// <summary>
        /// 图片下载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="filePath"></param>
        private void OnImageDownload(object sender,string filePath)
        {
            // An empty path is ignored. Dispatcher.Invoke runs the body on this view's thread,
            // which the control updates need whichever thread raised FileDownload.
            if (!string.IsNullOrEmpty(filePath))
            {
                Dispatcher.Invoke(() =>
                {
                    // The previous file's objects are disposed before new ones are assigned, so
                    // each reload releases the earlier data.
                    _alsarenImageData?.Dispose();
                    _alsarenCamraExtendedData?.Dispose();
                    _alsarenImageData = new AlsarenImageData(filePath);

                    // Camera frames exist only when the file carries non-empty extended data.
                    // Without them, the camera image and its toggle are collapsed, and PlayCamra's
                    // visibility check then skips drawing.
                    if (_alsarenImageData.ExtendedData != null &&
                        _alsarenImageData.ExtendedData.Length > 0)
                    {
                        _alsarenCamraExtendedData =
                            AlsarenCameraExtendedData.FromBytes(
                                _alsarenImageData.ExtendedData,
                                filePath);
                        CameraImage.Visibility = Visibility.Visible;
                        CameraImageScale.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        CameraImage.Visibility = Visibility.Collapsed;
                        CameraImageScale.Visibility = Visibility.Collapsed;
                    }

                    // Playback stops before the interval is recalculated. At 25 frames per second
                    // the interval is 10,000,000 / 25 = 400,000 ticks, which is 40 ms.
                    _playTimer.Pause();
                    _playTimer.Interval = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond / _alsarenImageData.Probe.FrameRate));
                    // The slider covers frame indexes 0 to ImageCount - 1, for example 0 to 99 for
                    // 100 frames, and Max shows that last index.
                    PlaySlider.Minimum = 0;
                    PlaySlider.Maximum = (_alsarenImageData.ImageCount - 1);
                    Max.Text = ((_alsarenImageData.ImageCount - 1).ToString());
                    // Shows the first frame. A file with a single frame hides the play controls,
                    // because there is nothing to step through.
                    Play(0);
                    if (_alsarenImageData.ImageCount == 1)
                    {
                        PlayControlGrid.Visibility = Visibility.Collapsed;
                    }
                    PlayButton.IsEnabled = true;
                    NextButton.IsEnabled = true;
                    PreviousButton.IsEnabled = true;
                    
                });
            }
        }

        /// <summary>
        /// 转换位图
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap, int width, int height)
        {
            // The locked pixels are read as Bgr24 into a 96-DPI BitmapSource, which copies the
            // buffer, so the bits can be unlocked right after. The result is then scaled to the
            // requested size: a 640x480 bitmap requested at 1280x960 gets a scale of 2 by 2.
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
            BitmapSource bitmapSource = BitmapSource.Create(bitmapData.Width, bitmapData.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr24, null, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height, bitmapData.Stride);
            bitmap.UnlockBits(bitmapData);
            var scaleX = (double)width / bitmap.Width;
            var scaleY = (double)height / bitmap.Height;
            return new TransformedBitmap(bitmapSource, new System.Windows.Media.ScaleTransform(scaleX, scaleY));
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="index"></param>
        private void Play(int index)
        {
            // Does nothing until a file has been loaded.
            if (_alsarenImageData != null)
            {
                // An index past either end becomes frame 0 and stops the timer. Next from the last
                // frame of 100 calls Play(100), which shows frame 0 and pauses, and Previous from
                // frame 0 calls Play(-1), which also shows frame 0.
                if (index > _alsarenImageData.ImageCount - 1 || index < 0)
                {
                    index = 0;
                    _playTimer.Pause();
                }

                // Frames hold encoded image bytes that System.Drawing decodes. The stream and the
                // bitmap are disposed once the WPF copy exists.
                var teachingImage = _alsarenImageData.GetImage(index);
                using (MemoryStream memoryStream = new MemoryStream(teachingImage.ImageData))
                {
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(memoryStream))
                    {
                        DisplayImage.Source = BitmapToBitmapSource(bitmap, teachingImage.Width, teachingImage.Height);
                    }
                }
                // The camera frame with the same index is drawn before the new position is stored.
                PlayCamra(index);
                _currentIndex = index;
                PlaySlider.Value = _currentIndex;
                //每秒触发GC
                if (Math.Abs(_currentIndex % _alsarenImageData.Probe.FrameRate) < 0.001)
                {
                    GC.Collect();
                }
            }      
        }

        /// <summary>
        /// 同步播放相机图片
        /// </summary>
        /// <param name="index"></param>
        private void PlayCamra(int index)
        {
            // Skipped when there is no camera data, when the camera sequence has no frame at this
            // index, or when the camera image is hidden.
            if (_alsarenCamraExtendedData != null && _alsarenCamraExtendedData.ImageCount > index &&
                CameraImage.Visibility == Visibility.Visible)
                {
                    var teachingImage = _alsarenCamraExtendedData.GetImage(index);
                    using (MemoryStream memoryStream = new MemoryStream(teachingImage.ImageData))
                    {
                        using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(memoryStream))
                        {
                            CameraImage.Source =
                                BitmapToBitmapSource(bitmap, teachingImage.Width, teachingImage.Height);
                        }
                    }
                }
        }

        /// <summary>
        /// 下一帧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            // Stepping by hand pauses automatic playback first, and the next frame is counted from
            // the current position.
            _playTimer.Pause();
            Play(_currentIndex + 1);
        }

        /// <summary>
        /// 上一帧
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            // From frame 0, Play's range check turns -1 into 0, so the view stays on the first
            // frame.
            _playTimer.Pause();
            Play(_currentIndex - 1);
        }

        /// <summary>
        /// 计时器执行的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void PlayTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Each tick advances one frame. After the last frame, Play wraps to 0 and pauses,
            // which ends a playback run.
            Play(_currentIndex + 1);
        }

        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            if (_alsarenImageData != null)
            {
                // A running timer is paused. Otherwise the interval is recalculated from the frame
                // rate before starting, for example 1000 / 25 = 40 ms.
                if (_playTimer.IsEnabled)
                {
                    _playTimer.Pause();
                }
                else
                {
                    _playTimer.Interval = TimeSpan.FromMilliseconds(1000 /_alsarenImageData.Probe.FrameRate);
                    _playTimer.Play();
                }
            }
        }

        private void OnPlaySliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double value is truncated to a frame index, so 12.7 becomes 12.
            int targetValue = (int)e.NewValue;
            Play(targetValue);
        }

        private void CameraImageScale_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the camera image and the button's + or - label. Showing the image again
            // redraws the current camera frame, because PlayCamra skipped it while it was hidden.
            if (CameraImage.Visibility == Visibility.Visible)
            {
                CameraImage.Visibility = Visibility.Collapsed;
                CameraImageScale.Content = "+";
            }
            else
            {
                CameraImage.Visibility = Visibility.Visible;
                CameraImageScale.Content = "-";
                PlayCamra(_currentIndex);
            }
        }
    }
    
    /// <summary>
    /// A DispatcherTimer whose Play and Pause also keep the view's play and pause buttons in step
    /// with whether it is running. Calling Start or Stop directly leaves the buttons unchanged.
    /// </summary>
    internal class TeachingDisplayTimer:System.Windows.Threading.DispatcherTimer
    {
        private TeachingDisplayView _view;
        public TeachingDisplayTimer(TeachingDisplayView view)
        {
            _view = view;
        }

        public void Play()
        {
            Start();
            _view.PlayButton.Visibility = Visibility.Collapsed;
            _view.PauseButton.Visibility = Visibility.Visible;
        }

        public void Pause()
        {
            Stop();
            _view.PlayButton.Visibility = Visibility.Visible;
            _view.PauseButton.Visibility = Visibility.Collapsed;
        }
    }
}
