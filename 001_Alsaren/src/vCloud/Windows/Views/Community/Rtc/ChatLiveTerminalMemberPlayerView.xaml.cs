/*
 * Shows one terminal's live video in a large player, with the camera feed in a resizable inset,
 * inside a WPF user control. Setting IsLive to true takes the ChatTerminalViewModel from
 * DataContext and subscribes frame handlers, routed one way for appointments and another way
 * otherwise. Setting it false unsubscribes them, and both paths then clear the two images. Each
 * frame handler decides which player gets a frame and passes it to HandleBigImageData or
 * HandleSmallImageData, which copy the raw 32-bit pixels into a WriteableBitmap on the dispatcher.
 * The inset keeps the height-to-width ratio _actualRatio, which the first camera frame fixes;
 * SizeChanged and the thumb drags clamp its size, and SetBorderHeight picks the border height and
 * stretch mode from the view model's PositionOnCollection.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// User control
    /// </summary>
    public partial class ChatLiveTerminalMemberPlayerView
    {
        /// <summary>
        /// Changing this runs OnIsLivePropertyChangedCallback, which resubscribes or unsubscribes
        /// the frame handlers and then clears both players.
        /// </summary>
        public bool IsLive
        {
            get { return (bool)GetValue(IsLiveProperty); }
            set { SetValue(IsLiveProperty, value); }
        }

        /// <summary>
        /// Inset width, 400 by default; every code path that writes it also writes
        /// SmallPlayerHeight through _actualRatio.
        /// </summary>
        public double SmallPlayerWidth
        {
            get { return (double)GetValue(SmallPlayerWidthProperty); }
            set { SetValue(SmallPlayerWidthProperty, value); }
        }

        /// <summary>
        /// Inset height, 300 by default, which equals the 400 default width times the starting
        /// ratio of 0.75.
        /// </summary>
        public double SmallPlayerHeight
        {
            get { return (double)GetValue(SmallPlayerHeightProperty); }
            set { SetValue(SmallPlayerHeightProperty, value); }
        }

        /// <summary>
        /// 大画面是否强制保留比例
        /// </summary>
        private bool _forceBigPlayerUniform;

        /// <summary>
        /// 小画面是否强制保留比例
        /// </summary>
        private bool _forceSmallPlayerUniform;

        /// <summary>
        /// 是否正在主辅动态切换，用于增加用户体验
        /// </summary>
        private bool _isSwitching;

        /// <summary>
        /// 标志位是否复原，用于主辅动态切换
        /// </summary>
        private bool _isRevert;

        /// <summary>
        /// Stays true until the first camera frame with positive width and height; while it is
        /// true, UserControl_SizeChanged uses its simpler sizing branch.
        /// </summary>
        private bool _isFirst = true;

        /// <summary>
        /// Inset width as a fraction of the control's width; it starts at 0.3 and
        /// Thumb_DragCompleted replaces it after each drag.
        /// </summary>
        private double _strentchRatio = 0.3;

        /// <summary>
        /// Inset height divided by inset width; it stays 0.75 until the first camera frame replaces
        /// it.
        /// </summary>
        private double _actualRatio = 0.75;

        /// <summary>
        /// Lock object used only when SetPlayerCanvasSoureToNull clears both sources; the frame
        /// handlers lock on the Image controls themselves instead.
        /// </summary>
        private readonly object _playcanvas = new object();

        /// <summary>
        /// Set from DataContext by IsLiveChanged and RefreshButton_Click; the frame and expander
        /// handlers read it.
        /// </summary>
        ChatTerminalViewModel _viewModel;

        public ChatLiveTerminalMemberPlayerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置Border的高度
        /// </summary>
        private void SetBorderHeight()
        {
            try
            {
                // The "1:2" and "2:2" positions get a border at 75% of the control height, so 800
                // becomes 600; every other position uses the full height.
                if ((_viewModel?.PositionOnCollection == "1:2") || (_viewModel?.PositionOnCollection == "2:2"))
                {
                    CombinationPlayerBorder.Height = ActualHeight * 0.75;
                }
                else
                {
                    CombinationPlayerBorder.Height = ActualHeight;
                }

                // A value such as "2:2" splits into ["2", "2"]; a missing view model or position
                // gives null and ends here.
                var positions = _viewModel?.PositionOnCollection?.Split(':').ToArray();
                if (positions == null || positions.Length == 0)
                {
                    return;
                }

                // If any part is above 1, as in "1:2", the big player is pinned to Uniform and its
                // resize button is hidden; "1:1" falls through to Stretch.None with the resize
                // button shown and the refresh button hidden.
                if (positions.FirstOrDefault(v => Convert.ToInt16(v) > 1) != null)
                {
                    _forceBigPlayerUniform = true;
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = Stretch.Uniform;
                    }

                    BigPlayerResizeButton.Visibility = Visibility.Hidden;
                    return;
                }
                _forceBigPlayerUniform = false;
                if (BigPlayer != null)
                {
                    BigPlayer.Stretch = Stretch.None;
                }

                BigPlayerResizeButton.Visibility = Visibility.Visible;
                RefreshButton.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                // A part that Convert.ToInt16 cannot parse throws and ends up here, leaving
                // whatever the earlier steps had already set.
                Logger.WriteLineError(string.Format("ChatLiveTerminalMemberPlayerView set SetBorderHeight error: {0}", ex));
            }
        }
        // Using a DependencyProperty as the backing store for IsLive. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsLiveProperty =
            DependencyProperty.Register("IsLive", typeof(bool), typeof(ChatLiveTerminalMemberPlayerView), new PropertyMetadata(false, OnIsLivePropertyChangedCallback));

        /// <summary>
        /// Neither size property has a change callback, so no code in this class reacts when they
        /// change.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty =
            DependencyProperty.Register("SmallPlayerWidth", typeof(double), typeof(ChatLiveTerminalMemberPlayerView), new PropertyMetadata(400d, null));

        public static readonly DependencyProperty SmallPlayerHeightProperty =
            DependencyProperty.Register("SmallPlayerHeight", typeof(double), typeof(ChatLiveTerminalMemberPlayerView), new PropertyMetadata(300d, null));

        /// <summary>
        /// Static forwarder required by the DependencyProperty API; it hands the change to the
        /// instance's IsLiveChanged.
        /// </summary>
        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is ChatLiveTerminalMemberPlayerView view)
            {
                view.IsLiveChanged();
            }
        }

        /// <summary>
        /// Public, so it can also be called directly; it reads DataContext again each time instead
        /// of relying on an earlier _viewModel.
        /// </summary>
        public void IsLiveChanged()
        {
            if (IsLive)
            {
                _viewModel = DataContext as ChatTerminalViewModel;
                if (_viewModel != null)
                {
                    // For an appointment, camera frames go to OnTerminalFrameDataReceived, which
                    // puts them in the big player, and terminal frames are not subscribed.
                    // Removing each handler before adding it keeps a single subscription when
                    // IsLive toggles repeatedly.
                    if (_viewModel.IsAppointment)
                    {
                        _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                        _viewModel.CameraPositionChanged += OnCameraPositionChanged;
                        _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                    }
                    else
                    {
                        // Otherwise terminal frames feed the big player, and camera frames go
                        // through OnCameraFrameDataReceived, which chooses a player from the live
                        // flags.
                        _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                        _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                        _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;
                        _viewModel.CameraPositionChanged += OnCameraPositionChanged;
                    }
                    var terminal = _viewModel.TerminalInfo;
                    // Only when both the terminal and the camera are live do the inset, both
                    // loading indicators and the resize thumbs appear, with the expander reset to
                    // unchecked.
                    if (terminal != null && terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                    {
                        // Invoke runs the block synchronously on the UI thread before the method
                        // continues.
                        Dispatcher.Invoke(() =>
                        {
                            //加上呼叫预约报道的隐藏摄像头的判断
                            //如果不是报道，则正常处理
                            if (_viewModel.IsAppointment)
                            {
                                SmallPlayerArea.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                SmallPlayerArea.Visibility = Visibility.Visible;
                            }
                            BigPlayerLoading.Visibility = Visibility.Visible;
                            SmallPlayerLoading.Visibility = Visibility.Visible;
                            SmallPlayerArea.Visibility = _viewModel.IsAppointment ? Visibility.Collapsed : Visibility.Visible;
                            ExpanderButton.IsChecked = false;
                            ShowThumb();
                        });
                    }
                    else
                    {
                        // With only one live source, just the big player is used; an appointment
                        // also collapses the whole control until OnCameraPositionChanged makes it
                        // visible again.
                        Dispatcher.Invoke(() =>
                        {
                            if (_viewModel.IsAppointment)
                            {
                                Visibility = Visibility.Collapsed;
                            }
                            SmallPlayerArea.Visibility = Visibility.Collapsed;
                            BigPlayerLoading.Visibility = Visibility.Visible;
                            SmallPlayerLoading.Visibility = Visibility.Collapsed;
                        });
                    }
                }
            }
            else
            {
                // Leaving live removes every handler combination that either subscription mode
                // could have attached.
                _viewModel = DataContext as ChatTerminalViewModel;
                if (_viewModel != null)
                {
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                    _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                    _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                    _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                }
            }

            // Runs on both the enter and the leave path; clearing the sources also forces the next
            // frame to create a fresh bitmap.
            SetPlayerCanvasSoureToNull();
        }

        /// <summary>
        /// When e is true, terminal frames go to the big player and camera frames go through
        /// OnCameraFrameDataReceived; when it is false, only camera frames are kept and they go
        /// straight to the big player, with the inset collapsed.
        /// </summary>
        private void OnCameraPositionChanged(object sender, bool e)
        {
            try
            {
                // Undoes the collapse that IsLiveChanged applies to an appointment with a single
                // live source.
                Visibility = Visibility.Visible;
                if (_viewModel != null)
                {
                    if (e)
                    {
                        _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                        _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;
                        var terminal = _viewModel.TerminalInfo;
                        if (terminal != null && terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                        {
                            SmallPlayerArea.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                        _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                        SmallPlayerArea.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                // The log records only whether the view model was null, not the exception itself.
                Logger.WriteLineError($"Error happens while OnCameraPositionChanged, view model is null {_viewModel == null}");
            }
        }
        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isFirst && e.Width > 0 && e.Height > 0)
            {
                // The first non-empty camera frame fixes the inset's aspect ratio as height over width, so a
                // 640x480 camera gives 0.75. Every later inset size is derived from this ratio,
                // and it is not measured again.
                _actualRatio = (double)e.Height * 1 / e.Width * 1;
                // Invoke updates the height on the UI thread from the current width; for example,
                // a 1280x720 camera gives a ratio of 0.5625, so a width of 400 becomes a height of
                // 225.
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                });
                // From now on, resizes go through the clamped branch of UserControl_SizeChanged.
                _isFirst = false;
            }
            //如果切换进行中，什么都不做保存住图片
            if (_isSwitching)
            {
                return;
            }
            //如果复原，相当于全屏展示摄像头，直接到大屏
            if (_isRevert)
            {
                // In revert mode the camera and terminal swap places: camera frames go to the big
                // player here, and terminal frames go to the inset in OnTerminalFrameDataReceived.
                HandleBigImageData(e);
                return;
            }

            //如果会诊者只有摄像头，则全屏展示
            //如果摄像头直播未开启并且终端直播未开启，则处理大屏画面，承载报道显示
            if (_viewModel != null)
            {
                // When both sources are live, the camera goes to the inset; when only the camera
                // is live, it goes to the big player. Frames with only the terminal live, with
                // neither live, or with no view model or terminal info are dropped.
                var terminal = _viewModel.TerminalInfo;
                if (terminal != null)
                {
                    //如果在会诊，则显示小屏摄像头和视频
                    if (terminal != null && terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                    {
                        HandleSmallImageData(e);
                    }
                    //做了一次会诊关闭摄像头直播再开启的操作，把小屏上画面投送到大屏
                    else if (terminal != null && !terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                    {
                        HandleBigImageData(e);
                    }
                }
            }
        }

        /// <summary>
        /// In appointment mode this handler also receives camera frames, because IsLiveChanged and
        /// OnCameraPositionChanged attach it to CameraFrameDataReceived.
        /// </summary>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            //如果切换进行中，什么都不做保存住图片
            if (_isSwitching)
            {
                return;
            }

            //如果复原，相当于全屏展示摄像头，直接到小屏，老逻辑是全屏摄像头，此时终端屏有数据，不过不显示，这样写代码改动小
            if (_isRevert)
            {
                HandleSmallImageData(e);
                return;
            }
            HandleBigImageData(e);
        }

        /// <summary>
        /// Invoke blocks until the UI thread has cleared both images.
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    BigPlayer.Source = null;
                    SmallPlayer.Source = null;
                }
            });
        }

        /// <summary>
        /// BeginInvoke queues the copy without making the event thread wait, so e.Data is read only
        /// when the queued action runs on the UI thread.
        /// </summary>
        private void HandleSmallImageData(VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                try
                {
                    lock (SmallPlayer)
                    {
                        // A frame with no data or a zero dimension is logged and skipped, leaving
                        // the last picture on screen.
                        if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                        {
                            Logger.WriteLineError($@"Video data is empty: data size {e?.Data?.Length},data width specific {e?.Width},"
                                                    + $@"data height specific {e?.Height}");
                            return;
                        }

                        // At 4 bytes per pixel, a 640x480 frame allows at most 1,228,800 bytes; a
                        // larger buffer is rejected, and a smaller one fills only the top of the
                        // bitmap.
                        var size = e.Width * e.Height * 4;
                        if (size < e.Data.Length)
                        {
                            Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{size}");
                            return;
                        }

                        // Source.Width and Height are in device-independent units, which equal
                        // pixels for a bitmap created at 96 DPI, so this recreates the bitmap only
                        // when it is missing or the frame size changes.
                        if (SmallPlayer.Source == null || Math.Abs(SmallPlayer.Source.Width - e.Width) > 0 || Math.Abs(SmallPlayer.Source.Height - e.Height) > 0)
                        {
                            SmallPlayer.Source = null;
                            var bmp = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            SmallPlayer.Source = bmp;
                        }
                        // The update follows the WriteableBitmap protocol: Lock, write the back
                        // buffer, mark the whole area dirty, then Unlock in finally so the bitmap
                        // is never left locked after a failed copy.
                        if (SmallPlayer.Source is WriteableBitmap writeableImage)
                        {
                            SmallPlayerLoading.Visibility = Visibility.Collapsed;
                            writeableImage.Lock();
                            try
                            {
                                try
                                {
                                    // The copy assumes rows packed at 4 bytes per pixel, which
                                    // matches the stride of a Bgr32 back buffer.
                                    Marshal.Copy(e.Data, 0, writeableImage.BackBuffer, e.Data.Length);
                                    writeableImage.AddDirtyRect(new Int32Rect(0, 0, writeableImage.PixelWidth, writeableImage.PixelHeight));
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLineError(string.Format("Play Video View FrameReceived error: {0}", ex));
                                }
                            }
                            finally
                            {
                                writeableImage.Unlock();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("ChatLiveTerminalMemberPlayerView FrameReceived error: {0}", ex));
                }
            }));

        }

        /// <summary>
        /// Same pipeline as the inset, except it checks only for null data; an empty frame with
        /// zero size passes the size check and fails when the bitmap is created, which the outer
        /// catch logs.
        /// </summary>
        private void HandleBigImageData(VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                try
                {
                    lock (BigPlayer)
                    {
                        if (e.Data == null)
                        {
                            return;
                        }

                        // Same upper bound as the inset: width times height times 4 bytes.
                        var size = e.Width * e.Height * 4;
                        if (size < e.Data.Length)
                        {
                            Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{size}");
                            return;
                        }

                        if (BigPlayer.Source == null || Math.Abs(BigPlayer.Source.Width - e.Width) > 0 || Math.Abs(BigPlayer.Source.Height - e.Height) > 0)
                        {
                            BigPlayer.Source = null;
                            var bmp = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            BigPlayer.Source = bmp;
                        }

                        // Unless the user has forced Uniform, the stretch mode is chosen for every
                        // frame. A 1920x1080 frame in a 1280x720 control is larger, so it shrinks
                        // to fit and the resize button hides; a 640x480 frame is drawn at native
                        // size with the button shown.
                        if (!_forceBigPlayerUniform)
                        {
                            if (e.Width > ActualWidth || e.Height > ActualHeight)
                            {
                                BigPlayer.Stretch = Stretch.Uniform;
                                BigPlayerResizeButton.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                BigPlayer.Stretch = Stretch.None;
                                BigPlayerResizeButton.Visibility = Visibility.Visible;
                                RefreshButton.Visibility = Visibility.Hidden;
                            }
                        }
                        if (BigPlayer.Source is WriteableBitmap writeableImage)
                        {
                            BigPlayerLoading.Visibility = Visibility.Collapsed;
                            writeableImage.Lock();
                            try
                            {
                                try
                                {
                                    Marshal.Copy(e.Data, 0, writeableImage.BackBuffer, e.Data.Length);
                                    writeableImage.AddDirtyRect(new Int32Rect(0, 0, writeableImage.PixelWidth, writeableImage.PixelHeight));
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLineError(string.Format("Play Video View FrameReceived error: {0}", ex));
                                }
                            }
                            finally
                            {
                                writeableImage.Unlock();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("ChatLiveTerminalMemberPlayerView FrameReceived error: {0}", ex));
                }
            }));
        }

        /// <summary>
        /// Turning the force flag off does not change Stretch here; the next big frame sets it
        /// through the automatic branch in HandleBigImageData.
        /// </summary>
        private void OnBigPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceBigPlayerUniform = !_forceBigPlayerUniform;
            if (_forceBigPlayerUniform)
            {
                BigPlayer.Stretch = Stretch.Uniform;
                // While Uniform is forced, the button shows the ResizeNone image and tooltip;
                // otherwise it shows ResizeUniform.
                var i = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(i);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                var i = new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(i);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }

        /// <summary>
        /// Unlike the big player, the inset's Stretch is set in both directions right away, and no
        /// frame code changes it afterwards.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                SmallPlayer.Stretch = Stretch.Uniform;
                var i = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(i);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                SmallPlayer.Stretch = Stretch.None;
                var i = new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(i);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }

        /// <summary>
        /// 页面大小变更时，小屏幕也要调整大小
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Before the first camera frame, a 1000-wide control gives an inset of 300x225 at the
            // 0.75 ratio, and a 200-wide control gives 60, which is raised to 100x75.
            UserControl c = sender as UserControl;
            if (!_isFirst)
            {
                // After the first frame, width is limited below to 100 and height is limited above
                // to ActualHeight - 50. For example, width 300 and height 225 in a control 250
                // high becomes a height of 200 and a width of about 266.7.
                var p = c.ActualWidth * _strentchRatio;
                var h = p * _actualRatio;
                if (p < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else if (h > ActualHeight - 50)
                {
                    SmallPlayerHeight = ActualHeight - 50;
                    SmallPlayerWidth = SmallPlayerHeight / _actualRatio;
                }
                else
                {
                    SmallPlayerWidth = c.ActualWidth * _strentchRatio;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
            }
            else
            {
                SmallPlayerWidth = c.ActualWidth * _strentchRatio < 100 ? 100 : c.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }
            // The border height is a fraction of ActualHeight, so it must be recomputed on every
            // resize.
            SetBorderHeight();
        }

        /// <summary>
        /// Checking the expander hides the thumbs and the inset's loading indicator; unchecking it
        /// restores the inset, indicators and thumbs, but only if both sources are live.
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton t = sender as ToggleButton;
            if (t?.IsChecked != null && t.IsChecked.Value)
            {
                SmallPlayerLoading.Visibility = Visibility.Collapsed;
                HideThumb();
            }
            else
            {
                var terminal = _viewModel.TerminalInfo;
                if (terminal != null && terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                {
                    Dispatcher.Invoke(() =>
                    {
                        SmallPlayerArea.Visibility = Visibility.Visible;
                        BigPlayerLoading.Visibility = Visibility.Visible;
                        SmallPlayerLoading.Visibility = Visibility.Visible;
                        ShowThumb();
                    });
                }
            }
        }

        /// <summary>
        /// 刷新按钮
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel = this.DataContext as ChatTerminalViewModel;
            // RefreshTerminalLive runs on a thread-pool task, so the click returns without waiting
            // for it.
            System.Threading.Tasks.Task.Run(() => { _viewModel.RefreshTerminalLive(isRefresh: true); });
        }

        /// <summary>
        /// Dragging left gives a negative HorizontalChange, which widens the inset, and the height
        /// follows the ratio. Both sizes are capped at GridBig minus 50: in an 800x600 grid at
        /// 0.75, a width of 800 makes the height 600, which is over 550, so the inset becomes
        /// 733.3x550.
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.Primitives.Thumb)
                {
                    double greaterWidth = 0;
                    //以左侧拉动为例，左侧拉动时通过left运算宽度和高度
                    var width = SmallPlayer.Width - e.HorizontalChange;
                    var height = GetHeight(width);
                    var maxWidth = GridBig.ActualWidth - 50;
                    var maxheight = GridBig.ActualHeight - 50;

                    //根据宽高得出大小
                    var widthgreater = width >= maxWidth;

                    // When the height would overflow, whichever cap binds first wins, so the inset
                    // stays inside the grid in both directions while keeping its ratio.
                    if (height >= maxheight)
                    {
                        if (GetWidth(maxheight) > maxWidth)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxheight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }
                    else
                    {
                        if (widthgreater)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                            return;
                        }
                    }

                    // Width never goes below 100, the same minimum used by
                    // UserControl_SizeChanged.
                    if (width < 100)
                    {
                        greaterWidth = 100;
                    }
                    else
                    {
                        greaterWidth = width;
                    }
                    SmallPlayerWidth = greaterWidth;
                    SmallPlayerHeight = GetHeight(greaterWidth);
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveTerminalMemberPlayerView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// The bottom thumb is driven by height: dragging down gives a positive VerticalChange, and
        /// the width comes from GetWidth. It uses the same caps and the same 100 minimum width as
        /// the left-bottom thumb.
        /// </summary>
        private void thbBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.Primitives.Thumb)
                {
                    double greaterWidth = 0;
                    //以左侧拉动为例，左侧拉动时通过left运算宽度和高度  
                    var height = SmallPlayer.Height + e.VerticalChange;
                    var width = GetWidth(height);
                    var maxWidth = GridBig.ActualWidth - 50;
                    var maxheight = GridBig.ActualHeight - 50;

                    //根据宽高得出大小  
                    var widthgreater = width >= maxWidth;

                    if (height >= maxheight)
                    {
                        if (GetWidth(maxheight) > maxWidth)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxheight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }
                    else
                    {
                        if (widthgreater)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                            return;
                        }
                    }

                    if (width < 100)
                    {
                        greaterWidth = 100;
                    }
                    else
                    {
                        greaterWidth = width;
                    }
                    SmallPlayerWidth = greaterWidth;
                    SmallPlayerHeight = GetHeight(greaterWidth);
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveTerminalMemberPlayerView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// A negative width returns 0 instead of a negative height.
        /// </summary>
        private double GetHeight(double width)
        {
            if (width < 0)
            {
                return 0;
            }
            return width * _actualRatio;
        }
        /// <summary>
        /// The ratio is always positive here, because it is only ever set from a frame with
        /// positive width and height.
        /// </summary>
        private double GetWidth(double height)
        {
            if (height < 0)
            {
                return 0;
            }
            return height / _actualRatio;
        }

        /// <summary>
        /// Collapsing the thumbs stops the inset from being resized while the expander is checked.
        /// </summary>
        private void HideThumb()
        {
            thbLeft.Visibility = Visibility.Collapsed;
            thbLeftBottom.Visibility = Visibility.Collapsed;
            thbBottom.Visibility = Visibility.Collapsed;   
        }

        private void ShowThumb()
        {
            thbLeft.Visibility = Visibility.Visible;
            thbLeftBottom.Visibility = Visibility.Visible;
            thbBottom.Visibility = Visibility.Visible;
            

        }

        /// <summary>
        /// Stores the dragged width as a fraction of the control width, so 400 in 1000 gives 0.4;
        /// later resizes scale the inset from this value.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Thumb)
            {
                _strentchRatio = SmallPlayerWidth / ActualWidth;
            }

        }

        /// <summary>
        /// Sets the view model's IsBlockSelectedItemPreviewMouseDown flag while the pointer is over
        /// the expander button; ExpanderButton_MouseLeave clears it.
        /// </summary>
        private void ExpanderButton_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.DataContext is ChatTerminalViewModel viewModel)
            {
                viewModel.IsBlockSelectedItemPreviewMouseDown = true;
            }
        }

        private void ExpanderButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (this.DataContext is ChatTerminalViewModel viewModel)
            {
                viewModel.IsBlockSelectedItemPreviewMouseDown = false;
            }

        }
    }
}
