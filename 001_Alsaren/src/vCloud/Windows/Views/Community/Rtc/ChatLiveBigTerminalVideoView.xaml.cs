/*
 * Shows two live video streams, one from a terminal and one from a camera, in a WPF user control
 * with a large image (BigPlayer) and an overlaid, resizable small image (SmallPlayer). Frames
 * arrive through the view model's TerminalFrameDataReceived and CameraFrameDataReceived events.
 * The handlers route each frame to HandleBigImageData or HandleSmallImageData, which queue work on
 * the UI dispatcher, take the _playcanvas lock and copy raw Bgr32 pixels into a WriteableBitmap
 * that is rebuilt whenever the frame size changes. The small player keeps a camera-derived
 * height/width ratio (_actualRatio) through SizeChanged and three thumb drag handlers, which clamp
 * it to at least 100 wide and 50 pixels inside the grid. DataContextChanged moves the event
 * subscriptions from the old view model to the new one, and the window's Closing event removes
 * them.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
// using vCloud.Windows.ViewModels; (declared by no version; nothing used from it)
using WPF = System.Windows.Controls;
using Alsaren.IUS.Common.Utilities;
using System.Windows.Threading;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// ChatLiveBigTerminalVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatLiveBigTerminalVideoView : UserControl
    {
        /// <summary>
        /// Default 400 by 300 matches the 0.75 default of _actualRatio. Every sizing path below
        /// writes these two properties as a pair, so the ratio holds.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty = DependencyProperty.Register(nameof(SmallPlayerWidth), typeof(double), typeof(ChatLiveBigTerminalVideoView),
            new PropertyMetadata(400.0));
        public static readonly DependencyProperty SmallPlayerHeightProperty = DependencyProperty.Register(nameof(SmallPlayerHeight), typeof(double), typeof(ChatLiveBigTerminalVideoView),
            new PropertyMetadata(300.0));
        /// <summary>
        /// Stays true until the first camera frame with a nonzero size arrives. SizeChanged also
        /// uses it to pick between its startup branch and its clamped branch.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Fraction of the control's width given to the small player. At 0.3 on a 1000-wide control
        /// the small player is 300 wide. Thumb_DragCompleted replaces it with the width the user
        /// dragged to.
        /// </summary>
        private double _strentchRatio = 0.3;
        /// <summary>
        /// Height divided by width of the camera image, used by GetHeight and GetWidth. It is 0.75
        /// until the first camera frame overwrites it.
        /// </summary>
        private double _actualRatio = 0.75;
        /// <summary>
        /// While true, HandleBigImageData leaves BigPlayer.Stretch alone. SetBorderHeight sets or
        /// clears it, and the first big frame that fits the control sets it.
        /// </summary>
        private bool _forceBigPlayerUniform;
        /// <summary>
        /// Toggled by the small player's stretch button; true means Uniform and false means None.
        /// </summary>
        private bool _forceSmallPlayerUniform;
        /// <summary>
        /// While true, both frame handlers drop incoming frames.
        /// </summary>
        private bool _isSwitching = false;
        /// <summary>
        /// When true, camera frames go to the big image and terminal frames go to the small one.
        /// </summary>
        private bool _isRevert = false;  //判断大小图像颠倒
        /// <summary>
        /// Makes the first-fit branch in HandleBigImageData run only once per control instance.
        /// </summary>
        private bool _bigImageSizeInitialized;
        /// <summary>
        /// Lock object that serializes replacing an image source and writing bitmap pixels. All its
        /// uses run inside dispatcher callbacks.
        /// </summary>
        private readonly object _playcanvas = new object();
        /// <summary>
        /// 小画面宽度
        /// </summary>
        public double SmallPlayerWidth
        {
            get { return (double)GetValue(SmallPlayerWidthProperty); }
            set { SetValue(SmallPlayerWidthProperty, value); }
        }
        /// <summary>
        /// 小画面高度
        /// </summary>
        public double SmallPlayerHeight
        {
            get { return (double)GetValue(SmallPlayerHeightProperty); }
            set { SetValue(SmallPlayerHeightProperty, value); }
        }
        /// <summary>
        /// View model whose three events this control is subscribed to. DataContextChanged
        /// unsubscribes from the old one before this field is replaced.
        /// </summary>
        private ChatTerminalViewModel _viewModel;
        public ChatLiveBigTerminalVideoView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///设置BigImage高度
        /// </summary>
        private void SetBorderHeight()
        {
            // Convert.ToInt16 throws on a non-numeric part. The catch logs it, and the border
            // height already set stays in place.
            try
            {
                // Only these two positions shrink the border to three quarters of the control's
                // height. With a null view model or position the border gets the full height.
                if (_viewModel?.PositionOnCollection == "1:2" || _viewModel?.PositionOnCollection == "2:2")
                {
                    CombinationPlayerBorder.Height = ActualHeight * 0.75f;
                }
                else
                {
                    CombinationPlayerBorder.Height = ActualHeight;
                }

                // A null view model or position gives null here. The method then returns with the
                // border height set and Stretch unchanged.
                var splits = _viewModel?.PositionOnCollection?.Split(':')?.ToArray();
                if (splits == null || splits.Length == 0)
                {
                    return;
                }

                // Any part above 1 forces Uniform: "1:2" contains "2", so BigPlayer scales to fit;
                // "1:1" has none, so Stretch becomes None and the flag is cleared.
                var column = splits.FirstOrDefault(v => Convert.ToInt16(v) > 1);
                if (column != null)
                {
                    _forceBigPlayerUniform = true;
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = System.Windows.Media.Stretch.Uniform;
                    }
                }
                else
                {
                    _forceBigPlayerUniform = false;
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = System.Windows.Media.Stretch.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ChatLiveBigTerminalVideoView set SetBorderHeight error: {ex}");
            }
        }
        /// <summary>
        /// 摄像头作为双窗显示时，该函数负责显示 画面 到小画面区域
        /// 同步异步 关系
        /// </summary>
        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {
            // The first non-empty camera frame fixes the height/width ratio used for all later small-player
            // sizing; for a 640x480 frame it is 480/640 = 0.75. Until it arrives, SizeChanged uses
            // the 0.75 default.
            if (_isFirst && e.Width > 0 && e.Height > 0)
            {
                _actualRatio = e.Height * 1.0 / e.Width * 1.0;
                // Invoke is synchronous, so SmallPlayerHeight is updated on the UI thread before
                // _isFirst is cleared. A dependency property may only be set on the thread that
                // owns the control.
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                });   
                _isFirst = false;
            }
            // The ratio above is captured even while switching; only the pixel data is dropped.
            if (_isSwitching)
                return;
            if (_isRevert)
            {
                HandleBigImageData(e);
                return;
            }

            // With both streams live, camera frames go to the small image. With only the camera
            // live they go to the big image. With the terminal live and the camera off, or with no
            // terminal info, the camera frame is dropped.
            if (_viewModel is not null
                && _viewModel.TerminalInfo is not null)
            {
                var terminalInfo = _viewModel.TerminalInfo;
                if (terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                {
                    HandleSmallImageData(e);
                    return;
                }
                if (!terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                {
                    HandleBigImageData(e);
                }
            }
        }

        /// <summary>
        /// 终端设备作为双窗显示时，该函数负责显示 画面 到大画面区域
        /// </summary>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            // Terminal frames always go to the big image unless the images are swapped.
            if (_isSwitching)
                return;
            if (_isRevert)
            {
                HandleSmallImageData(e);
                return;
            }
            HandleBigImageData(e);
        }
        /// <summary>
        /// 设置CanvasSouceNull
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            // Invoke blocks until both sources are cleared, so callers continue only after the
            // images are blank. A null Source makes the next frame build a fresh bitmap.
            Dispatcher.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    BigPlayer.Source = null;
                    SmallPlayer.Source = null;
                }
            });
        }
        private void HandleSmallImageData(VideoFrameData e)
        {
            // BeginInvoke queues the work and returns at once, so the thread raising the frame
            // event never waits on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    // Empty or zero-sized frames are logged and skipped without touching the
                    // current image.
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length},data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }
                    // The first valid small frame reveals the small area even if ShowImageLoading
                    // had collapsed it.
                    if (SmallPlayerArea.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        SmallPlayerArea.Visibility = Visibility.Visible;
                    }

                    // Bgr32 uses 4 bytes per pixel, so 640x480 allows 1,228,800 bytes. Larger data
                    // is rejected to keep the copy inside the back buffer. Shorter data passes and
                    // overwrites only the start of the buffer.
                    var totalSize = e.Width * e.Height * 4;
                    if (totalSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{totalSize}");
                        return;
                    }

                    // At 96 dpi, Source.Width and Source.Height in device-independent units equal
                    // the pixel size. The bitmap is therefore rebuilt only when the incoming frame
                    // size differs.
                    if (SmallPlayer.Source == null
                        || Math.Abs(SmallPlayer.Source.Width - e.Width) > 0
                        || Math.Abs(SmallPlayer.Source.Height - e.Height) > 0) //尺寸改变，重新创建
                    {
                        SmallPlayer.Source = null;

                        var bitmapSource = new WriteableBitmap(e.Width, e.Height, 96, 96,
                            System.Windows.Media.PixelFormats.Bgr32, null);

                        SmallPlayer.Source = bitmapSource;
                    }

                    // The first frame written hides the small player's loading indicator.
                    if (SmallPlayer.Source is WriteableBitmap bitmap)
                    {
                        SmallPlayerLoading.Visibility = Visibility.Collapsed;
                        bitmap.Lock();
                        try
                        {
                            // Rows are copied as one contiguous block, so Data must be tightly
                            // packed at Width*4 bytes per row. Lock gives write access to
                            // BackBuffer, AddDirtyRect marks the whole frame for redraw, and
                            // Unlock in finally releases the bitmap even if the copy throws.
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
        /// <summary>
        /// Follows the same validation, rebuild and copy steps as HandleSmallImageData, plus the
        /// stretch choice for the big image.
        /// </summary>
        private void HandleBigImageData(VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length},data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }
                    var totalSize = e.Width * e.Height * 4;
                    if (totalSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{totalSize}");
                        return;
                    }

                    if (BigPlayer.Source == null
                        || Math.Abs(BigPlayer.Source.Width - e.Width) > 0
                        || Math.Abs(BigPlayer.Source.Height - e.Height) > 0) //尺寸改变，重新创建
                    {
                        BigPlayer.Source = null;

                        var bitmapSource = new WriteableBitmap(e.Width, e.Height, 96, 96,
                            System.Windows.Media.PixelFormats.Bgr32, null);

                        BigPlayer.Source = bitmapSource;
                    }

                    // A frame larger than the control is scaled with Uniform on every such frame
                    // without setting the flag. For example, 1920x1080 on a 1280x720 control is
                    // scaled but not locked. The first frame that fits also switches to Uniform
                    // and locks it in. No branch here sets None; only SetBorderHeight does, and
                    // after the first fit a None from it stays for frames that fit.
                    if (!_forceBigPlayerUniform)
                    {
                        //判断画面大小是否适合显示控件大小,采用双保险
                        if (e.Width > ActualWidth || e.Height > ActualHeight)
                        {
                            //容器显示不下，适应显示
                            BigPlayer.Stretch = System.Windows.Media.Stretch.Uniform;
                        }
                        else
                        {
                            if (!_bigImageSizeInitialized)
                            {
                                _bigImageSizeInitialized = true;
                                _forceBigPlayerUniform = true;
                                BigPlayer.Stretch = System.Windows.Media.Stretch.Uniform;
                            }
                        }
                    }

                    if (BigPlayer.Source is WriteableBitmap bitmap)
                    {
                        // The big loading indicator is hidden only once a frame is actually
                        // written.
                        BigPlayerLoading.Visibility = Visibility.Collapsed;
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

        /// <summary>
        /// The sender is expected to be the ImageButton. Its icon and tooltip show the mode the
        /// next click switches to: ResizeNone while Uniform is active, ResizeUniform while None is
        /// active.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                SmallPlayer.Stretch = System.Windows.Media.Stretch.Uniform;
                var uri = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png");
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri);
                (sender as Controls.ImageButton).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                SmallPlayer.Stretch = System.Windows.Media.Stretch.None;
                var uri = new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png");
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri);
                (sender as Controls.ImageButton).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }


        /// <summary>
        /// Before the first camera frame the small player is _strentchRatio of the width, at least
        /// 100, with no height limit. Afterwards the height is also capped at ActualHeight minus
        /// 50. For example, on a 1000x260 control at ratio 0.75, width 300 gives height 225, above
        /// 210, so the result is 280x210.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var userControl = sender as UserControl;
            if (!_isFirst)
            {
                var width = userControl.ActualWidth * _strentchRatio;
                var height = width * _actualRatio;

                if (width < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else
                if (height > ActualHeight - 50)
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
            else
            {
                SmallPlayerWidth = userControl.ActualWidth * _strentchRatio < 100 ? 100 : userControl.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }
            // Border height depends on ActualHeight, so it is recomputed on every resize.
            SetBorderHeight();
        }

        /// <summary>
        /// Dragging the right-bottom thumb right adds HorizontalChange to the width, and the height
        /// follows the ratio. The result is limited to the grid minus 50 on each side and to a
        /// minimum width of 100.
        /// </summary>
        private void thbRightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    var width = 0.0;
                    var w = SmallPlayer.Width + e.HorizontalChange;
                    var h = GetHeight(w);
                    var panelwidth = mTopLevelGrid.ActualWidth - 50;
                    var panelheight = mTopLevelGrid.ActualHeight - 50;
                    var isWidthBiger = w >= panelwidth;
                    // When the height overflows, the side that hits its limit first wins. On a
                    // 950x550 panel at 0.75, width 800 gives height 600; GetWidth(550) is about
                    // 733, which fits 950, so the result is 733x550.
                    if (h >= panelheight)
                    {
                        if (GetWidth(panelheight) > panelwidth)
                        {
                            this.SmallPlayerWidth = panelwidth;
                            this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                            return;
                        }
                        else
                        {
                            this.SmallPlayerHeight = panelheight;
                            this.SmallPlayerWidth = GetWidth(this.SmallPlayerHeight);
                            return;
                        }
                    }
                    else if (isWidthBiger)
                    {
                        this.SmallPlayerWidth = panelwidth;
                        this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                        return;
                    }
                    // Widths below 100 are raised to 100, and the height is derived from that
                    // width.
                    if (w < 100)
                    {
                        width = 100;
                    }
                    else
                        width = w;
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch UsDualChannelPlayerView SmallPlayer Fail: " + ex?.ToString());
            }
        }

        /// <summary>
        /// Checked collapses the small area to a 24-pixel strip and hides the exchange button and
        /// the left and bottom thumbs. Unchecked restores a 480 maximum height and, with both
        /// streams live, shows the area with loading indicators until frames arrive.
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton != null && toggleButton.IsChecked == true)
            {
                SmallPlayerLoading.Visibility = Visibility.Collapsed;
                ExchangeButton.Visibility = Visibility.Collapsed;
                HideThumb();
                SmallPlayerArea.MaxHeight = 24;
            }
            else
            {
                var terminal = _viewModel.TerminalInfo;
                ExchangeButton.Visibility = Visibility.Visible;
                SmallPlayerArea.MaxHeight = 480;
                if (terminal.TerminalLiveEnabled && terminal.CameraLiveEnabled)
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
        /// The old view model is fully unsubscribed and both images cleared before the new one is
        /// attached, so frames from the previous context cannot draw into this view. A DataContext
        /// that is not a ChatTerminalViewModel leaves _viewModel null and no frames arrive.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetPlayerCanvasSoureToNull();
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhileLiving;
                if (BigPlayer != null)
                {
                    BigPlayer.Source = null;
                }

                if (SmallPlayer != null)
                {
                    SmallPlayer.Source = null;
                }
            }

            _viewModel = DataContext as ChatTerminalViewModel;
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;
                _viewModel.TerminalInfoChangedWhileLiving += OnTerminalInfoChangedWhileLiving;

                var terminalInfo = _viewModel.TerminalInfo;
                // Sets the small area and loading indicators to match which streams are live.
                ShowImageLoading(terminalInfo);
            }
        }

        /// <summary>
        /// Clearing both sources makes the next frames rebuild their bitmaps, and the loading state
        /// is reset to the new terminal info.
        /// </summary>
        private void OnTerminalInfoChangedWhileLiving(object sender, TerminalInfo e)
        {
            SetPlayerCanvasSoureToNull();
            ShowImageLoading(e);
        }

        /// <summary>
        /// Mirrors thbRightBottom_DragDelta, but subtracts HorizontalChange because dragging this
        /// thumb left makes the small player wider.
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    var width = 0.0;
                    var w = SmallPlayer.Width - e.HorizontalChange;
                    var h = GetHeight(w);
                    var panelwidth = mTopLevelGrid.ActualWidth - 50;
                    var panelheight = mTopLevelGrid.ActualHeight - 50;
                    var isWidthBiger = w >= panelwidth;
                    if (h >= panelheight)
                    {
                        if (GetWidth(panelheight) > panelwidth)
                        {
                            this.SmallPlayerWidth = panelwidth;
                            this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                            return;
                        }
                        else
                        {
                            this.SmallPlayerHeight = panelheight;
                            this.SmallPlayerWidth = GetWidth(this.SmallPlayerHeight);
                            return;
                        }
                    }
                    else if (isWidthBiger)
                    {
                        this.SmallPlayerWidth = panelwidth;
                        this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                        return;
                    }
                    if (w < 100)
                    {
                        width = 100;
                    }
                    else
                        width = w;
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveBigTerminalVideoView SmallPlayer Fail: " + ex?.ToString());
            }
        }

        /// <summary>
        /// Works from the height: here w holds the dragged height and h the width derived from it.
        /// The same panel limits and 100 minimum apply to that width.
        /// </summary>
        private void thbBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    var width = 0.0;
                    var w = SmallPlayer.Height + e.VerticalChange;
                    var h = GetWidth(w);
                    var panelwidth = mTopLevelGrid.ActualWidth - 50;
                    var panelheight = mTopLevelGrid.ActualHeight - 50;
                    var isWidthBiger = h >= panelwidth;
                    if (w >= panelheight)
                    {
                        if (GetWidth(panelheight) > panelwidth)
                        {
                            this.SmallPlayerWidth = panelwidth;
                            this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                            return;
                        }
                        else
                        {
                            this.SmallPlayerHeight = panelheight;
                            this.SmallPlayerWidth = GetWidth(this.SmallPlayerHeight);
                            return;
                        }
                    }
                    else if (isWidthBiger)
                    {
                        this.SmallPlayerWidth = panelwidth;
                        this.SmallPlayerHeight = GetHeight(this.SmallPlayerWidth);
                        return;
                    }
                    if (h < 100)
                    {
                        width = 100;
                    }
                    else
                        width = h;
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveBigTerminalVideoView SmallPlayer Fail: " + ex?.ToString());
            }
        }

        /// <summary>
        /// Negative widths give 0; otherwise the height follows the current ratio, for example 400
        /// wide at 0.75 gives 300.
        /// </summary>
        private double GetHeight(double width)
        {
            if (width < 0)
                return 0;
            return width * _actualRatio;
        }
        /// <summary>
        /// Divides by _actualRatio, which is 0.75 by default and only replaced from a frame with a
        /// nonzero width and height.
        /// </summary>
        private double GetWidth(double height)
        {
            if (height < 0)
                return 0;
            return height / _actualRatio;
        }
        /// <summary>
        /// Only the left, left-bottom and bottom thumbs are hidden; the right-side thumbs keep
        /// their state.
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
        /// Stores the dragged width as a fraction so later resizes keep it. For example, 400 of
        /// 1000 gives 0.4, and a resize to 1500 then yields 600.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (sender is Thumb)
            {
                _strentchRatio = SmallPlayerWidth / ActualWidth;
            }
        }

        /// <summary>
        /// The refresh runs on a worker thread so RefreshTerminalLive does not block the UI.
        /// ShowImageLoading marshals its UI changes through Dispatcher.Invoke, so it can be called
        /// from that thread.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            SetPlayerCanvasSoureToNull();
            _viewModel = DataContext as ChatTerminalViewModel;
            Task.Run(() =>
            {
                var terminalInfo = _viewModel.RefreshTerminalLive(true);
                ShowImageLoading(terminalInfo);
            });
        }

        /// <summary>
        /// A null terminal info falls into the second branch: the small area is collapsed and only
        /// the big loading indicator shows. Loading indicators disappear when the first frame is
        /// written.
        /// </summary>
        private void ShowImageLoading(TerminalInfo terminalInfo)
        {
            if (terminalInfo is not null
                && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
            {
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerArea.Visibility = Visibility.Visible;
                    BigPlayerLoading.Visibility = Visibility.Visible;
                    SmallPlayerLoading.Visibility = Visibility.Visible;
                });
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerArea.Visibility = Visibility.Collapsed;
                    BigPlayerLoading.Visibility = Visibility.Visible;
                    SmallPlayerLoading.Visibility = Visibility.Collapsed;
                });
            }
        }
        /// <summary>
        /// Moves the small area to the other side and shows only the resize thumbs on its inner
        /// edge. The view model is told true when the area moves to the left and false when it
        /// moves to the right.
        /// </summary>
        private void ExchangeButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ChatTerminalViewModel;
            if (SmallPlayerArea.HorizontalAlignment == HorizontalAlignment.Left)
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Right;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Right;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Left;
                this.thbLeft.Visibility = Visibility.Visible;
                this.thbLeftBottom.Visibility = Visibility.Visible;
                this.thbRight.Visibility = Visibility.Collapsed;
                this.thbRightBottom.Visibility = Visibility.Collapsed;
                if (vm != null)
                    vm.OnSmallPlayerPositionChanged(false);
            }
            else
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Left;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Left;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Right;
                vm?.OnSmallPlayerPositionChanged(true);
                this.thbLeft.Visibility = Visibility.Collapsed;
                this.thbLeftBottom.Visibility = Visibility.Collapsed;
                this.thbRight.Visibility = Visibility.Visible;
                this.thbRightBottom.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Ties the handler cleanup to the hosting window's Closing event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Closing += ChatLiveBigTerminalVideoView_Closing;
        }

        /// <summary>
        /// Removes the same three subscriptions and clears both sources, as DataContextChanged does
        /// for an outgoing view model.
        /// </summary>
        private void ChatLiveBigTerminalVideoView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhileLiving;
                if (BigPlayer != null)
                {
                    BigPlayer.Source = null;
                }

                if (SmallPlayer != null)
                {
                    SmallPlayer.Source = null;
                }
            }
        }
    }
}
