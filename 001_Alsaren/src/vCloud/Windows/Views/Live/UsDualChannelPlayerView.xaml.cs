/*
 * Shows two live video streams, one from the terminal and one from the camera, in a large
 * background image and a small floating image that can be resized. When IsLive turns on, the view
 * model is taken from DataContext and its two frame events are subscribed. Each frame handler
 * picks the big or small image from _isRevert and the terminal's live flags, then queues a pixel
 * copy onto the UI thread into a WriteableBitmap that is reused while the frame size stays the
 * same. The floating size lives in SmallPlayerWidth/SmallPlayerHeight and is derived from
 * _strentchRatio (its share of the control width) and _actualRatio (camera height over width).
 * Those values are recomputed on reset, control resize and thumb drags.
 */
using Accord.Video.DirectShow;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using vCloud.Windows.Views.Controls;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
using Application = System.Windows.Application;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using TerminalInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.TerminalInfo;
using TranslateHelper = Alsaren.IUS.Common.Utilities.TranslateHelper;
using UserControl = System.Windows.Controls.UserControl;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// 视频画面
    /// </summary>
    public partial class UsDualChannelPlayerView : UserControl
    {
        /// <summary>
        /// IsLive
        /// </summary>
        public static readonly DependencyProperty IsLiveProperty = DependencyProperty.Register(nameof(IsLive), typeof(bool), typeof(UsDualChannelPlayerView), new PropertyMetadata(false, OnIsLivePropertyChangedCallback));
        /// <summary>
        /// 是否是实时监护
        /// </summary>
        public bool IsLive
        {
            get => (bool)GetValue(IsLiveProperty);
            set => SetValue(IsLiveProperty, value);
        }

        #region 悬浮画面窗口大小

        /// <summary>
        /// Size of the floating image, 400 by 300 until first set. The resize paths below usually
        /// write both together, with height taken as width times _actualRatio.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty = DependencyProperty.Register(
            nameof(SmallPlayerWidth), typeof(double), typeof(UsDualChannelPlayerView), new PropertyMetadata(400d, null));

        public static readonly DependencyProperty SmallPlayerHeightProperty = DependencyProperty.Register(
            nameof(SmallPlayerHeight), typeof(double), typeof(UsDualChannelPlayerView), new PropertyMetadata(300d, null));

        public double SmallPlayerWidth
        {
            get => (double)GetValue(SmallPlayerWidthProperty);
            set => SetValue(SmallPlayerWidthProperty, value);
        }

        public double SmallPlayerHeight
        {
            get => (double)GetValue(SmallPlayerHeightProperty);
            set => SetValue(SmallPlayerHeightProperty, value);
        }

        #endregion

        /// <summary>
        /// Flipped by each click of the small-image fit button. While true, SmallPlayer is held at
        /// Uniform and _smallPlayerDefaultStretch keeps the mode to restore.
        /// </summary>
        private bool _forceSmallPlayerUniform;        

        /// <summary>
        /// 是否切换显示画面
        /// </summary>
        private bool _isSwitching;
        /// <summary>
        /// 调换悬浮画面和背景画面是否显示
        /// </summary>
        private bool _isRevert;

        /// <summary>
        /// 是否为第一次放大使用
        /// </summary>
        private bool _isFirst = true;
        //固定比例
        private double _strentchRatio = 0.3;

        /// <summary>
        /// 实际播放比例
        /// </summary>
        private double _actualRatio = 0.75;

        /// <summary>
        /// 2通道视频
        /// </summary>
        private UsDualChannelPlayerViewModel _viewModel;

        /// <summary>
        /// 锁对象
        /// </summary>
        private readonly object _playcanvas = new object();
        /// <summary>
        /// 构造画面
        /// </summary>
        public UsDualChannelPlayerView()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// 画面的高度设置
        /// </summary>
        private void SetBorderHeight()
        {
            try
            {
                // Positions "1:2" and "2:2" get three quarters of the control height for the
                // border. Any other value, including null, gets the full height.
                if (_viewModel?.PositionOnCollection == "1:2" || _viewModel?.PositionOnCollection == "2:2")
                {
                    CombinationPlayerBorder.Height = ActualHeight * 0.75;
                }
                else
                {
                    CombinationPlayerBorder.Height = ActualHeight;
                }

                // A null PositionOnCollection ends the method here, after the full-height branch
                // above has already run.
                var positionOnCollection = _viewModel?.PositionOnCollection?.Split(':')?.ToArray();
                if (positionOnCollection == null || positionOnCollection.Length == 0)
                {
                    return;
                }
                // Any part above 1 selects Uniform, otherwise None. For example "1:2" gives
                // "1","2" and 2 > 1, so Uniform; "1:1" gives None. A part that is not a number
                // makes Convert.ToInt16 throw, and the catch below logs it.
                if (positionOnCollection.FirstOrDefault(v => Convert.ToInt16(v) > 1) != null)
                {
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = Stretch.Uniform;
                    }
                }
                else
                {
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = Stretch.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"UsDualChannelPlayerView set SetBorderHeight error: {ex}");
            }
        }

        /// <summary>
        /// 采集终端
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="dependencyPropertyChangedEventArgs"></param>
        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as UsDualChannelPlayerView)?.IsLiveChanged();

        }
        /// <summary>
        /// 是否是实时监护
        /// </summary>
        public void IsLiveChanged()
        {
            //清空源
            SetPlayerCanvasSoureToNull();

            //重置
            ResetCameraPosition();

            //是实时监护
            if (IsLive)
            {

                //视频显示到背景中
                _viewModel = DataContext as UsDualChannelPlayerViewModel;

                // The view model is read again from DataContext on every IsLive change. If it is
                // not a UsDualChannelPlayerViewModel, nothing is subscribed and the images stay
                // cleared.
                if (_viewModel != null)
                {
                    // These two subscriptions are the only route by which frames reach the images.
                    // The property callback fires only when the value changes, so a
                    // true-false-true sequence unsubscribes in between.
                    _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                    _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;

                    var terminal = _viewModel.Terminal;

                    // 开启
                    // 开启终端和相机或只开启终端
                    if (terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                    {
                        // Dispatcher.Invoke runs the block synchronously on the UI thread. When
                        // both streams are enabled, the floating area and both loading indicators
                        // are shown. IsExchangeShow is set only while the view model reports
                        // IsInTerminalLive.
                        Dispatcher.Invoke(() =>
                        {
                            SmallPlayerArea.Visibility = Visibility.Visible;
                            BigPlayerLoading.Visibility = Visibility.Visible;
                            SmallPlayerLoading.Visibility = Visibility.Visible;
                            if (_viewModel.IsInTerminalLive)
                                _viewModel.IsExchangeShow = true;
                        });
                        // 开启相机
                    }
                    else
                    {
                        // With only one stream enabled, or neither, the floating area and its
                        // loading indicator are hidden and only the big loading indicator is
                        // shown.
                        Dispatcher.Invoke(() =>
                        {
                            SmallPlayerArea.Visibility = Visibility.Hidden;
                            BigPlayerLoading.Visibility = Visibility.Visible;
                            SmallPlayerLoading.Visibility = Visibility.Hidden;
                            if (_viewModel.IsInTerminalLive)
                                _viewModel.IsExchangeShow = false;
                        });
                    }
                }
            }
            else
            {
                // Turning live off removes both handlers, so frames already in flight are the last
                // ones drawn. Both images were already cleared at the top of the method.
                _viewModel = DataContext as UsDualChannelPlayerViewModel;

                if (_viewModel != null)
                {
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;

                    _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                }
            }
        }

        /// <summary>
        /// 重置相机的属性
        /// </summary>
        private void ResetCameraPosition()
        {
            // Setting _isFirst makes the next SizeChanged take the simple sizing branch, which has
            // no height cap.
            _isFirst = true;
            _strentchRatio = 0.3d;
            _actualRatio = 0.75; //3:4 初始假设

            //初始宽度
            Dispatcher.Invoke(() =>
            {
                // The floating width is 30% of the control width, but at least 100. For example,
                // width 800 gives 240 by 180. Width 300 gives 90, which is raised to 100, so 100
                // by 75.
                SmallPlayerWidth = ActualWidth * _strentchRatio < 100 ? 100 : ActualWidth * _strentchRatio;

                //初始高度
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            });
        }

        /// <summary>
        /// 背景相机数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {
            // Only camera frames update the aspect ratio. Terminal frames never change
            // _actualRatio, so the floating window follows the camera's shape even when it shows
            // the terminal. For example, a 640x480 frame gives 0.75.
            var ratio = (e.Height * 1d) / (e.Width * 1d);

            if (_actualRatio != ratio)
            {
                _actualRatio = ratio;
                // Invoke blocks the thread raising the frame until the UI thread has applied the
                // new height. This happens only on frames whose ratio differs from the stored one.
                Dispatcher.Invoke(() =>
                {
                    //初始高度
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                });
            }

            // 切换过程中不进行任何响应
            if (_isSwitching)
            {
                // The ratio update above still runs during a switch. Only drawing is skipped.
                return;
            }

            // 互相调换时，相机在背景，背景为相机的数据
            // 未互相调换时，相机为悬浮窗，背景为终端的数据
            if (_isRevert)
            {
                // When reversed, the camera fills the background and terminal frames go to the
                // floating image.
                HandleBigImageData(e);
            }
            else
            {

                // 如果终端是否开启实时并且相机开启实时，则相机将视频投射到悬浮窗上
                // 如果终端未开启实时并且相机开启，则投射到背景上
                if (_viewModel != null)
                {
                    // Routing when not reversed: both streams enabled sends the camera to the
                    // floating image; only the camera enabled sends it to the background; camera
                    // disabled drops the frame.
                    var terminal = _viewModel.Terminal;
                    if (terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                    {
                        HandleSmallImageData(e);
                    }
                    else
                    {
                        if (!terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
                        {
                            HandleBigImageData(e);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 终端数据处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            // 切换过程中不进行任何响应
            if (_isSwitching)
            {
                // Terminal frames are routed only by _isRevert. The terminal's live flags are not
                // checked here.
                return;
            }

            // 互相调换时，相机在背景，背景为相机的数据
            // 未互相调换时，相机为悬浮窗，背景为终端的数据
            if (_isRevert)
            {
                HandleSmallImageData(e);
            }
            else
            {
                HandleBigImageData(e);
            }
        }

        /// <summary>
        /// 清空PlayerCanvas.Source
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            // Clears both images on the UI thread, the same thread the frame copies are queued to.
            // The frame handlers lock on the Image controls themselves, not on _playcanvas.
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
        /// 处理小画面数据
        /// </summary>
        /// <param name="e"></param>
        private void HandleSmallImageData(VideoFrameData e)
        {
            // BeginInvoke queues the draw without blocking the sender. The frame object is read
            // when the queued action runs, not when it is queued.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
           {
               try
               {
                   lock (SmallPlayer)
                   {
                       // Frames with no data or a zero dimension are logged and skipped, and the
                       // previous picture stays on screen.
                       if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                       {
                           Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                                                 $"data width specific {e?.Width}," +
                                                 $"data height specific {e?.Height}");
                           return;
                       }

                       // Bgr32 uses 4 bytes per pixel, so W*H*4 is the largest buffer the bitmap
                       // can take. For example, 640x480 gives 1,228,800 bytes. A shorter buffer
                       // passes this check and fills only the start of the back buffer.
                       var maxSize = e.Width * e.Height * 4;
                       if (maxSize < e.Data.Length)
                       {
                           Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{maxSize}");
                           return;
                       }


                       // The bitmap is rebuilt only when the frame size changes; otherwise it is
                       // reused. Source.Width is in device-independent units, which match pixels
                       // because the bitmap is created at 96 DPI.
                       if (SmallPlayer.Source == null ||
                           Math.Abs(SmallPlayer.Source.Width - e.Width) > 0 ||
                           Math.Abs(SmallPlayer.Source.Height - e.Height) > 0)
                       {
                           SmallPlayer.Source = null;
                           var writableBitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                           SmallPlayer.Source = writableBitmap;
                       }

                       // The loading indicator is hidden on the first frame that passes the
                       // checks.
                       if (SmallPlayer.Source is WriteableBitmap bitmap)
                       {
                           SmallPlayerLoading.Visibility = Visibility.Hidden;
                           // Lock and Unlock bracket writes to BackBuffer. The dirty rect covers
                           // the whole frame, so WPF redraws all of it when Unlock is called.
                           bitmap.Lock();
                           try
                           {
                               // Copies the bytes in one block from offset 0. This assumes the
                               // frame rows are packed at Width*4 bytes with no padding.
                               Marshal.Copy(e.Data, 0, bitmap.BackBuffer, e.Data.Length);
                               bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
                           }
                           catch (Exception ex)
                           {
                               Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                           }
                           finally
                           {
                               bitmap.Unlock();
                           }
                       }
                   }
               }
               catch (Exception ex)
               {
                   // Catches failures in validation or bitmap creation inside the queued action,
                   // so a bad frame is logged rather than thrown on the dispatcher.
                   Logger.WriteLineError($"UsDualChannelPlayerView FrameReceived error: {ex}");
               }
           }));
        }

        /// <summary>
        /// 处理大画面数据
        /// </summary>
        /// <param name="e"></param>
        private void HandleBigImageData(VideoFrameData e)
        {
            // Same pipeline as HandleSmallImageData, but for the background image. Here the try
            // wraps the queuing call, and inside the queued action only the copy has its own
            // catch.
            try
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                lock (BigPlayer)
                {
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                                              $"data width specific {e?.Width}," +
                                              $"data height specific {e?.Height}");
                        return;
                    }

                    var maxSize = e.Width * e.Height * 4;
                    if (maxSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{maxSize}");
                        return;
                    }


                    if (BigPlayer.Source == null ||
                        Math.Abs(BigPlayer.Source.Width - e.Width) > 0 ||
                        Math.Abs(BigPlayer.Source.Height - e.Height) > 0)
                    {
                        BigPlayer.Source = null;
                        var writableBitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                        BigPlayer.Source = writableBitmap;
                    }
                    // Every valid frame forces the background to Uniform, replacing the None that
                    // SetBorderHeight may have set for single-position layouts.
                    if (BigPlayer.Stretch != Stretch.Uniform)
                    {
                        BigPlayer.Stretch = Stretch.Uniform;
                    }
                    if (BigPlayer.Source is WriteableBitmap bitmap)
                    {
                        //有帧数据隐藏Loading效果
                        BigPlayerLoading.Visibility = Visibility.Hidden;
                        bitmap.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, bitmap.BackBuffer, e.Data.Length);
                            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                        }
                        finally
                        {
                            bitmap.Unlock();
                        }
                    }
                }
            }));
            }
            catch (Exception e1)
            {
                Logger.WriteLineError($"UsDualChannelPlayerView FrameReceived error: {e1}");
            }
        }

        /// <summary>
        /// Captured only when forcing Uniform, so the restore branch returns to whatever stretch
        /// was in effect before the toggle.
        /// </summary>
        private Stretch _smallPlayerDefaultStretch;

        /// <summary>
        /// The button's icon and tooltip are set to the mode the next click will apply.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                _smallPlayerDefaultStretch = SmallPlayer.Stretch;
                SmallPlayer.Stretch = Stretch.Uniform;
                var uriSource = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(uriSource);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                // The flag starts false, so the first click always takes the other branch and
                // saves a value before this restore can run.
                SmallPlayer.Stretch = _smallPlayerDefaultStretch;
                var uriSource = new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                ((ImageButton)sender).ImageSource = new BitmapImage(uriSource);
                ((ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }

        //第一次进行判断是否合法
        //默认的宽度和高度
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var userControl = sender as UserControl;

            // When the flag is false, the height is kept 50 below the control height and the width
            // follows from the aspect. The first resize after a reset uses the simple branch and
            // clears the flag.
            if (_isFirst == false)
            {
                // For example, control width 1000 with ratio 0.3 gives width 300 and height 225.
                // If the control height is 250, the cap of 200 applies and the width becomes 200 /
                // 0.75 = 266.7.
                var width = userControl.ActualWidth * _strentchRatio;
                var height = width * _actualRatio;

                // The 100 minimum wins over the height cap, so a very short control can still get
                // a floating image taller than it.
                if (width < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else
                {
                    //高度大于最大可拉伸的高度，那么调整
                    if (height > (ActualHeight - 50))
                    {
                        SmallPlayerHeight = ActualHeight - 50;
                        SmallPlayerWidth = SmallPlayerHeight / _actualRatio;
                    }
                    else
                    {
                        SmallPlayerWidth = userControl.ActualWidth * _strentchRatio;
                        SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                    }
                }

            }
            else
            {
                // The first resize after a reset skips the height cap and only applies the 100
                // minimum.
                _isFirst = false;
                SmallPlayerWidth = userControl.ActualWidth * _strentchRatio < 100 ? 100 : userControl.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }
            // Border height and background stretch are recomputed after every resize, in both
            // branches.
            SetBorderHeight();
        }

        /// <summary>
        /// A checked toggle collapses the floating window. An unchecked toggle reopens it, but only
        /// when both streams are enabled.
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            //关闭悬浮窗
            if ((sender as ToggleButton) != null && (sender as ToggleButton).IsChecked == true)
            {
                // Collapsing hides the loading indicator and the resize thumbs, and clears
                // IsExchangeShow while terminal live is active.
                SmallPlayerLoading.Visibility = Visibility.Hidden;

                if (_viewModel != null && _viewModel.IsInTerminalLive)
                {
                    _viewModel.IsExchangeShow = false;
                }

                HideThumb();
                return;
            }
            // If either stream is disabled, unchecking leaves the view as it is.
            var terminal = _viewModel.Terminal;
            //打开悬浮窗
            // 开启终端和相机或只开启终端
            if (terminal != null && terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
            {
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerArea.Visibility = Visibility.Visible;
                    BigPlayerLoading.Visibility = Visibility.Visible;
                    SmallPlayerLoading.Visibility = Visibility.Visible;
                    if (_viewModel != null && _viewModel.IsInTerminalLive)
                        _viewModel.IsExchangeShow = true;
                    ShowThumb();
                });
            }
        }

        /// <summary>
        /// Hides all five resize handles, whichever side the floating window is on.
        /// </summary>
        private void HideThumb()
        {
            thbLeft.Visibility = Visibility.Hidden;
            thbLeftBottom.Visibility = Visibility.Hidden;
            thbRight.Visibility = Visibility.Hidden;
            thbRightBottom.Visibility = Visibility.Hidden;
            thbBottom.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Side handles go on the edge away from the anchored side: anchored Left shows the right
        /// handles, otherwise the left ones. The bottom handle is always shown.
        /// </summary>
        private void ShowThumb()
        {
            if (SmallPlayerArea.HorizontalAlignment == HorizontalAlignment.Left)
            {
                thbRight.Visibility = Visibility.Visible;
                thbRightBottom.Visibility = Visibility.Visible;
            }
            else
            {
                thbLeft.Visibility = Visibility.Visible;
                thbLeftBottom.Visibility = Visibility.Visible;
            }
            thbBottom.Visibility = Visibility.Visible;
        }

        #region 悬浮窗拉伸拖动

        /// <summary>
        /// The window is anchored on the right here, so dragging left (negative HorizontalChange)
        /// makes it wider. Despite their names, maxYSize is the width limit and maxXSize is the
        /// height limit, each 50 below GridBig.
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb _thumb)
                {
                    double tempWidth = 0;
                    double preWidth = SmallPlayer.Width - e.HorizontalChange;

                    double preHeight = GetHeight(preWidth);

                    double maxYSize = GridBig.ActualWidth - 50;
                    double maxXSize = GridBig.ActualHeight - 50;

                    // For example, GridBig 1050x650 gives limits of 1000 wide and 600 high. At
                    // ratio 0.75, a width of 900 gives height 675, which is at least 600.
                    // GetWidth(600) = 800 fits within 1000, so the result is 800 by 600.
                    bool gotoWXRight = preWidth >= maxYSize;

                    if (preHeight >= maxXSize)
                    {
                        if (GetWidth(maxXSize) > maxYSize)
                        {
                            SmallPlayerWidth = maxYSize;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxXSize;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                    }
                    else if (gotoWXRight)
                    {
                        SmallPlayerWidth = maxYSize;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                    }
                    else
                    {
                        // The 100 minimum is applied only when neither limit is reached.
                        if (preWidth < 100)
                        {
                            tempWidth = 100;
                        }
                        else
                        {
                            tempWidth = preWidth;
                        }

                        SmallPlayerWidth = tempWidth;
                        SmallPlayerHeight = GetHeight(tempWidth);
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.WriteLineError($"Stretch UsDualChannelPlayerView SmallPlayer Fail: {ee}");
            }
        }

        /// <summary>
        /// The bottom handle drives the height, and the width follows from the aspect. The same two
        /// limits and the 100 width minimum then apply as for the side handles.
        /// </summary>
        private void thbBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb _thumb)
                {
                    double tempWidth = 0;
                    double preHeight = SmallPlayer.Height + e.VerticalChange;

                    double preWidth = GetWidth(preHeight);
                    double maxYSize = GridBig.ActualWidth - 50;
                    double maxXSize = GridBig.ActualHeight - 50;
                    bool gotoWXRight = preWidth >= maxYSize;

                    // For example, with limits 1000 and 600 and ratio 0.75, dragging the height to
                    // 620 gives 800 by 600, because GetWidth(600) = 800 stays within the width
                    // limit.
                    if (preHeight >= maxXSize)
                    {
                        if (GetWidth(maxXSize) > maxYSize)
                        {
                            SmallPlayerWidth = maxYSize;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxXSize;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                    }
                    else if (gotoWXRight)
                    {
                        SmallPlayerWidth = maxYSize;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                    }
                    else
                    {
                        if (preWidth < 100)
                        {
                            tempWidth = 100;
                        }
                        else
                        {
                            tempWidth = preWidth;
                        }

                        SmallPlayerWidth = tempWidth;
                        SmallPlayerHeight = GetHeight(tempWidth);
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.WriteLineError($"Stretch UsDualChannelPlayerView SmallPlayer Fail: {ee}");
            }
        }

        /// <summary>
        /// Same as the left-bottom handle, but for a window anchored on the left, so a positive
        /// HorizontalChange makes it wider.
        /// </summary>
        private void thbRightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb _thumb)
                {
                    double tempWidth = 0;
                    double preWidth = SmallPlayer.Width + e.HorizontalChange;

                    double preHeight = GetHeight(preWidth);

                    double maxYSize = GridBig.ActualWidth - 50;
                    double maxXSize = GridBig.ActualHeight - 50;

                    bool gotoWXRight = preWidth >= maxYSize;

                    if (preHeight >= maxXSize)
                    {
                        if (GetWidth(maxXSize) > maxYSize)
                        {
                            SmallPlayerWidth = maxYSize;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxXSize;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                    }
                    else if (gotoWXRight)
                    {
                        SmallPlayerWidth = maxYSize;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                    }
                    else
                    {
                        if (preWidth < 100)
                        {
                            tempWidth = 100;
                        }
                        else
                        {
                            tempWidth = preWidth;
                        }

                        SmallPlayerWidth = tempWidth;
                        SmallPlayerHeight = GetHeight(tempWidth);
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.WriteLineError($"Stretch UsDualChannelPlayerView SmallPlayer Fail: {ee}");
            }
        }

        /// <summary>
        /// 根据宽度获得高度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        private double GetHeight(double width)
        {
            // Negative sizes are clamped to 0 so that a long drag past the origin cannot give a
            // negative height.
            if (width < 0)
            {
                return 0;
            }
            return width * _actualRatio;
        }

        /// <summary>
        /// 根据高度获得宽度
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        private double GetWidth(double height)
        {
            // Divides by _actualRatio, which stays positive as long as camera frames have nonzero
            // dimensions.
            if (height < 0)
            {
                return 0;
            }
            return height / _actualRatio;
        }

        #endregion

        /// <summary>
        /// Moves the floating window to the other side. The expander button follows it, the
        /// exchange button goes to the opposite side, and the side resize handles swap.
        /// </summary>
        private void ExchangeButton_Click(object sender, RoutedEventArgs e)
        {
            if (SmallPlayerArea.HorizontalAlignment == HorizontalAlignment.Left)
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Right;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Right;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Left;
                thbLeft.Visibility = Visibility.Visible;
                thbLeftBottom.Visibility = Visibility.Visible;
                thbRight.Visibility = Visibility.Hidden;
                thbRightBottom.Visibility = Visibility.Hidden;
            }
            else
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Left;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Left;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Right;
                thbLeft.Visibility = Visibility.Hidden;
                thbLeftBottom.Visibility = Visibility.Hidden;
                thbRight.Visibility = Visibility.Visible;
                thbRightBottom.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Saves the dragged width as a share of the control, so later control resizes keep the
        /// user's size. For example, 400 / 1000 gives 0.4. ResetCameraPosition sets it back to 0.3.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (sender is Thumb _thumb)
            {
                _strentchRatio = SmallPlayerWidth / ActualWidth;
            }
        }
    }
}
