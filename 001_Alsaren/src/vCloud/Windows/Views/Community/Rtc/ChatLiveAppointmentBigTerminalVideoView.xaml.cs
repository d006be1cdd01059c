/*
 * Shows two live video streams in a WPF control: a terminal stream and a camera stream, in a large
 * player and a resizable small overlay player. The MeetingTerminalViewModel taken from DataContext
 * raises the frame events. For each frame, the handlers use _isSwitching, _isRevert and the
 * terminal's live flags to choose a player, then copy the raw Bgr32 buffer into that player's
 * WriteableBitmap on the UI thread. The remote diagnosis manager's screen-state event rewires the
 * frame subscriptions: in Extended state terminal frames feed the big player, and otherwise, with
 * two or more screens, camera frames are routed into OnTerminalFrameDataReceived. The small player
 * keeps the camera aspect ratio through the size-changed and thumb-drag handlers, which bound it
 * by the grid size minus 50 and a 100-pixel minimum width. Handlers are attached in
 * DataContextChanged, Loaded and the screen/position handlers, and detached on DataContextChanged,
 * window Closing and Unloaded.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Utilities;
using System.Windows.Controls.Primitives;
using System.IO;
using Alsaren.vCloud.Push.Configuration;
using Image = System.Windows.Controls.Image;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// ChatLiveAppointmentBigTerminalVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatLiveAppointmentBigTerminalVideoView : UserControl
    {
        /// <summary>
        /// Resolved in the constructor; UserControl_Loaded subscribes to its
        /// TerminalLiveScreenStateChanged event and reads TerminalScreenState once to set the
        /// initial layout.
        /// </summary>
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        protected readonly IPlatformManager _platformManager;
        protected readonly ISystemManager SystemManager;
        /// <summary>
        /// While true, HandleBigImageData leaves BigPlayer.Stretch alone. It is set by
        /// SetBorderHeight when a PositionOnCollection part exceeds 1, by the first big frame that
        /// fits the control, and in the non-extended multi-screen branch.
        /// </summary>
        bool _forceBigPlayerUniform = false;
        /// <summary>
        /// Flipped on every click of the small-player resize button; true means the small player
        /// uses Stretch.Uniform.
        /// </summary>
        bool _forceSmallPlayerUniform = false;
        /// <summary>
        /// While true, both frame handlers return before touching either player, so every incoming
        /// frame is dropped.
        /// </summary>
        bool _isSwitching = false;
        /// <summary>
        /// Swaps roles when true: camera frames go to the big player and terminal frames to the
        /// small one, and CaptureControl is bound to the small player's bitmap instead of the big
        /// one.
        /// </summary>
        bool _isRevert = false;
        /// <summary>
        /// Lets the one-time switch to Uniform in HandleBigImageData happen only on the first big
        /// frame that fits inside the control.
        /// </summary>
        bool _bigImageSizeInitialized = false;

        /// <summary>
        /// Current DataContext cast; replaced in UserControl_DataContextChanged and
        /// RefreshButton_Click, and every frame/event subscription in this class is made on
        /// whichever instance is stored here.
        /// </summary>
        MeetingTerminalViewModel _viewModel = null;
        string _recordFolderCachePath;
        int _maxSize;
        /// <summary>
        /// Every resize path in this class sets this together with SmallPlayerHeight, so the pair
        /// keeps the camera ratio _actualRatio.
        /// </summary>
        public double SmallPlayerWidth
        {
            get
            {
                return (double)GetValue(SmallPlayerWidthProperty);
            }
            set
            {
                SetValue(SmallPlayerWidthProperty, value);
            }
        }

        public double SmallPlayerHeight
        {
            get
            {
                return (double)GetValue(SmallPlayerHeightProperty);
            }
            set
            {
                SetValue(SmallPlayerHeightProperty, value);
            }
        }
        
        /// <summary>
        /// The defaults 400 and 300 give a height/width of 0.75, which matches the initial
        /// _actualRatio before any camera frame arrives.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty =
            DependencyProperty.Register(nameof(SmallPlayerWidth), typeof(double),
            typeof(ChatLiveAppointmentBigTerminalVideoView), new PropertyMetadata(400d));

        public static readonly DependencyProperty SmallPlayerHeightProperty =
            DependencyProperty.Register(nameof(SmallPlayerHeight), typeof(double),
            typeof(ChatLiveAppointmentBigTerminalVideoView), new PropertyMetadata(300d));

        /// <summary>
        /// True until the first camera frame with positive width and height sets _actualRatio;
        /// while true, UserControl_SizeChanged uses only the 100-pixel minimum rule.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Fraction of the control's width given to the small player; e.g. 0.3 on a 1000-wide
        /// control gives 300. Thumb_DragCompleted recomputes it after each drag.
        /// </summary>
        private double _strentchRatio = 0.3;
        /// <summary>
        /// Camera height divided by width, used by GetHeight/GetWidth and all small-player sizing;
        /// 0.75 corresponds to 4:3 video.
        /// </summary>
        private double _actualRatio = 0.75;


        // 共享对象，协调视频数据与 WriteableBitmap 的操作，避免冲突。
        private readonly object _playcanvas = new object();
        private ILivePusher _liveRecorde;

        /// <summary>
        /// Managers come from the AppManager singleton, so they must be registered before this
        /// control is constructed.
        /// </summary>
        public ChatLiveAppointmentBigTerminalVideoView()
        {
            InitializeComponent();

            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            SystemManager = AppManager.Instance.GetManager<ISystemManager>();
            //文件保存路径
            _recordFolderCachePath = System.IO.Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecorder");
            _maxSize = 1024 * 800;
            
           
        }

        /// <summary>
        /// Keeps the drawing board overlay the same size as the rendered big player, so strokes
        /// line up with the video underneath.
        /// </summary>
        private void BigPlayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BigPlayerBoard.Width = BigPlayer.ActualWidth;
            BigPlayerBoard.Height = BigPlayer.ActualHeight;
        }

        /// <summary>
        /// Moves the small player to the opposite side and puts the expander and exchange buttons
        /// in matching corners. Only the thumbs on the edge facing the control's centre are shown,
        /// so dragging resizes toward the free space. The view model is told false when the player
        /// moves right and true when it moves left.
        /// </summary>
        private void ExchangeButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as MeetingTerminalViewModel;
            if (SmallPlayerArea.HorizontalAlignment == HorizontalAlignment.Left)
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Right;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Right;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Left;
                thbLeft.Visibility = Visibility.Visible;
                thbLeftBottom.Visibility = Visibility.Visible;
                thbRight.Visibility = Visibility.Collapsed;
                thbRightBottom.Visibility = Visibility.Collapsed;
                if(viewModel != null)
                {
                    viewModel.OnSmallPlayerPositionChanged(false);
                }
            }
            else
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Left;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Left;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Right;
                viewModel?.OnSmallPlayerPositionChanged(true);
                thbLeft.Visibility = Visibility.Collapsed;
                thbLeftBottom.Visibility = Visibility.Collapsed;
                thbRight.Visibility = Visibility.Visible;
                thbRightBottom.Visibility = Visibility.Visible;

            }
        }

        /// <summary>
        /// Called after every control resize. For PositionOnCollection "1:2" or "2:2" the
        /// combination border gets 75% of the control height (e.g. 800 → 600), otherwise the full
        /// height. It then decides whether the big player is forced to Uniform.
        /// </summary>
        private void SetBorderHeight()
        {
            try
            {

                if (this._viewModel?.PositionOnCollection == "1:2"||
                    this._viewModel?.PositionOnCollection == "2:2") {
                    this.CombinationPlayerBorder.Height = (this.ActualHeight)*0.75;
                } else {
                    this.CombinationPlayerBorder.Height = this.ActualHeight;
                }

                // A null PositionOnCollection leaves ratio null, so the method returns with
                // _forceBigPlayerUniform and Stretch unchanged.
                var ratio = this._viewModel?.PositionOnCollection?.Split(':')?.ToArray();
                if (ratio == null || ratio.Length == 0)
                {
                    return;
                }
                // Forces Uniform if any part exceeds 1: "1:2" has part 2, so it forces Uniform;
                // "1:1" clears the force and sets None. A non-numeric part makes Convert.ToInt16
                // throw, which the catch logs.
                if (ratio.FirstOrDefault(v => Convert.ToInt16(v) > 1) != null)
                {
                    _forceBigPlayerUniform = true;
                    if(BigPlayer != null)
                    {
                        this.BigPlayer.Stretch = Stretch.Uniform;
                    }
                }
                else
                {
                    _forceBigPlayerUniform = false;
                    if (BigPlayer != null)
                    {
                        this.BigPlayer.Stretch = Stretch.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("AppointmentChatLiveBigTerminalVideoView set SetBorderHeight error: {0}", ex));
            }
        }

        /// <summary>
        /// Camera frame handler. The first valid frame fixes the aspect ratio. Later frames are
        /// dropped while switching, go to the big player in revert mode, and otherwise go to the
        /// small player when both terminal and camera live are enabled, or to the big player when
        /// only camera live is. Any other flag combination drops the frame.
        /// </summary>
        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isFirst && e.Width > 0 && e.Height > 0)
            {
                // The camera aspect ratio is taken from the first non-empty frame only, e.g. 640x480 gives
                // 0.75; all later overlay sizing and the GetHeight/GetWidth pair use this value.
                _actualRatio = ((double)e.Height/(double)e.Width);

                // SmallPlayerHeight is a dependency property and may only be set on the UI thread;
                // Invoke waits until it is set before _isFirst is cleared.
                Dispatcher.Invoke(new Action(() =>
                {
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }));
                _isFirst = false;
            }
            if (_isSwitching)
            {
                return;
            }
            if (_isRevert)
            {
                HandleBigImageData(e);
                return;
            }
            // With no view model the frame is discarded, and the ratio captured above still
            // stands.
            if (_viewModel != null)
            {
                var terminfo = _viewModel.TerminalInfo;
                if (terminfo == null)
                {
                    return;                
                }
                if (terminfo != null && terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                {
                    HandleSmallImageData(e);
                    return;
                }
                if (terminfo != null && !terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                {
                    HandleBigImageData(e);
                    return;
                }
            }
        }

        /// <summary>
        /// Receives terminal frames, and also camera frames whenever it is subscribed to
        /// CameraFrameDataReceived (the IsFenPing and multi-screen paths). Each frame is passed to
        /// CaptureControl unless IsFenPing, before the revert check, so capture sees frames even
        /// when they render in the small player.
        /// </summary>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isSwitching)
            {
                return;
            }
            if (!_viewModel.IsFenPing)
            {
                CaptureControl.AddFrameData(e);
            }
            if (_isRevert)
            {
                HandleSmallImageData(e);
                return;
            }
            HandleBigImageData(e);
        }
        /// <summary>
        /// Clears both players synchronously on the UI thread under _playcanvas; the next frame for
        /// each player then allocates a fresh bitmap, and for the bound player re-initialises
        /// CaptureControl.
        /// </summary>
        private void SetPlayerCanvasSoureToNull() {
            this.Dispatcher.Invoke(new Action(() => {
                lock (this._playcanvas) {
                    this.BigPlayer.Source = null;
                    this.SmallPlayer.Source = null;
                }
            } ));
        }
        /// <summary>
        /// Queues the copy with BeginInvoke, so this returns at once and e.Data is read only when
        /// the queued action runs on the UI thread.
        /// </summary>
        private void HandleSmallImageData(VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (SmallPlayer)
                {
                    // Empty or zero-sized frames are logged and skipped; the player keeps its last
                    // image.
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                            $"data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }
                    // Bgr32 uses 4 bytes per pixel, so 640x480 expects 1,228,800 bytes. Longer
                    // data is rejected because the copy would run past the back buffer; shorter
                    // data is accepted and fills only the start of it.
                    var expectLength = e.Width * e.Height * 4;
                    if (expectLength < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{expectLength}");
                        return;
                    }
                    // A new bitmap is made on the first frame or when the resolution changes; at
                    // 96 DPI the Source's Width/Height in device-independent units equal its pixel
                    // size, so they compare directly with the frame size.
                    if (this.SmallPlayer.Source == null || Math.Abs(this.SmallPlayer.Source.Width - e.Width) > 0 || Math.Abs(this.SmallPlayer.Source.Height - e.Height) > 0)
                    {
                        this.SmallPlayer.Source = null;
                        this.SmallPlayer.Source = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                        // In revert mode the small player shows terminal frames, so CaptureControl
                        // is bound to this bitmap.
                        if (_isRevert)
                        {
                            CaptureControl.Init((WriteableBitmap)this.SmallPlayer.Source);
                        }
                    }
                    if (this.SmallPlayer.Source is WriteableBitmap wb)
                    {
                        // The first successfully copied frame hides the loading indicator.
                        this.SmallPlayerLoading.Visibility = Visibility.Collapsed;
                        // Lock exposes the back buffer for writing, the dirty rectangle over the
                        // whole bitmap makes WPF redraw it, and Unlock in finally keeps a failed
                        // copy from leaving the bitmap locked.
                        wb.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, wb.BackBuffer, e.Data.Length);
                            wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                        }
                        finally
                        {
                            wb.Unlock();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Same validation, bitmap allocation and copy as HandleSmallImageData, plus automatic
        /// Stretch selection for the big player.
        /// </summary>
        private void HandleBigImageData(VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (this.BigPlayer)
                {
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                            $"data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }
                    var expectLength = e.Width * e.Height * 4;
                    if (expectLength < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{expectLength}");
                        return;
                    }
                    if (this.BigPlayer.Source == null || Math.Abs(this.BigPlayer.Source.Width - e.Width) > 0 || Math.Abs(this.BigPlayer.Source.Height - e.Height) > 0)
                    {
                        this.BigPlayer.Source = null;
                        this.BigPlayer.Source = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                        // Outside revert mode the big player shows terminal frames, so
                        // CaptureControl is bound to its bitmap.
                        if (!_isRevert)
                        {
                            CaptureControl.Init((WriteableBitmap)this.BigPlayer.Source);
                        }
                    }
                    // A frame larger than the control in either dimension is shown Uniform (e.g.
                    // 1920x1080 in a 1280x720 control). The first frame that fits also switches to
                    // Uniform and sets the force flag, so Stretch stays Uniform until
                    // SetBorderHeight clears the flag.
                    if (!_forceBigPlayerUniform)
                    {
                        if (e.Width > ActualWidth || e.Height > ActualHeight)
                        {
                            BigPlayer.Stretch = Stretch.Uniform;
                        }
                        else
                        {
                            BigPlayer.Stretch = Stretch.None;
                            if (!_bigImageSizeInitialized)
                            {
                                _bigImageSizeInitialized = true;
                                _forceBigPlayerUniform = true;
                                BigPlayer.Stretch = Stretch.Uniform;
                            }
                        }
                    }
                    if (this.BigPlayer.Source is WriteableBitmap wb)
                    {
                        this.BigPlayerLoading.Visibility = Visibility.Collapsed;
                        wb.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, wb.BackBuffer, e.Data.Length);
                            wb.AddDirtyRect(new Int32Rect(0, 0, wb.PixelWidth, wb.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                        }
                        finally
                        {
                            wb.Unlock();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Toggles the small player between Uniform and None; the button then shows the icon and
        /// tooltip of the mode the next click will switch to.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                SmallPlayer.Stretch = Stretch.Uniform;
                 var resizeNone = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                ((Views.Controls.ImageButton)sender).ImageSource = new System.Windows.Media.Imaging.BitmapImage(resizeNone);
                ((Views.Controls.ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                SmallPlayer.Stretch = Stretch.None;
                var resizeNone =
                    new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                ((Views.Controls.ImageButton)sender).ImageSource = new System.Windows.Media.Imaging.BitmapImage(resizeNone);
                ((Views.Controls.ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }

        /// <summary>
        /// After the first camera frame, the width is the control width times _strentchRatio, kept
        /// at least 100 and limited so the height fits in the control height minus 50. Example:
        /// 1000x800 at 0.3 and 0.75 gives 300x225, while a 1000x200 control gives height 150 and
        /// width 200. The 100 minimum is checked first, so it wins over the height limit.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var size = sender as UserControl;
            if (!_isFirst)
            {
                var width1 = size.ActualWidth * _strentchRatio;
                var height1 = width1 * _actualRatio;
                if (width1 < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else if (height1 > ActualHeight - 50)
                {
                    SmallPlayerHeight = ActualHeight - 50;
                    SmallPlayerWidth = SmallPlayerHeight / _actualRatio;
                }
                else
                {
                    SmallPlayerWidth = size.ActualWidth * _strentchRatio;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
            }
            else
            {
                SmallPlayerWidth = size.ActualWidth * _strentchRatio < 100 ? 100 : size.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }

            SetBorderHeight();
        }

        /// <summary>
        /// Hides the small player, tells the view model false, and unchecks a checked toggle
        /// button.
        /// </summary>
        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            SmallPlayerArea.Visibility = Visibility.Collapsed;
            _viewModel.OnCameraPositionChanged(false);
            var button = sender as ToggleButton;
            if (button != null)
            {
                if (button?.IsChecked == true)
                {
                    button.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Clears both players and detaches every handler from the old view model, including
        /// OnTerminalFrameDataReceived from the camera event, because other paths route camera
        /// frames there. Only the position and terminal-info events are attached to the new one;
        /// the frame handlers are attached later by OnCameraPositionChanged and
        /// OnTerminalLiveScreenStateChanged.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetPlayerCanvasSoureToNull();
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhieLiving;
                if (BigPlayer != null)
                {
                    BigPlayer.Source = null;
                }
                if (SmallPlayer != null)
                {
                    SmallPlayer.Source = null;
                }
            }
            _viewModel = this.DataContext as MeetingTerminalViewModel;
            if (_viewModel != null)
            {
                _viewModel.CameraPositionChanged += OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving += OnTerminalInfoChangedWhieLiving;
                ShowImageLoading(_viewModel.TerminalInfo);
            }
        }

        /// <summary>
        /// Only acts when e is true. With IsFenPing and both streams live, camera frames are routed
        /// into OnTerminalFrameDataReceived and terminal frames are detached, so the camera fills
        /// the big player; the small player is hidden. Without IsFenPing, camera frames go to
        /// OnCameraFrameDataReceived, and the small player is shown when both streams are live.
        /// </summary>
        private void OnCameraPositionChanged(object sender, bool e)
        {
            try
            {
                if (e)
                {
                    _isRevert = false;
                    if (_viewModel != null)
                    {
                        if (_viewModel.IsFenPing)
                        {
                            var terminfo = _viewModel.TerminalInfo;
                            if (terminfo != null && terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                            {
                                // Every -= before the += here and below keeps at most one
                                // subscription of each handler on each event, however often this
                                // runs.
                                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                                _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                                SmallPlayerArea.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            var terminfo = _viewModel.TerminalInfo;
                            if (terminfo != null && terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                            {
                                SmallPlayerArea.Visibility = Visibility.Visible;
                            }
                            _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                            _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                            _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;
                        }
                    }
                    else
                    {
                        // Without a view model the small player is hidden and no frame handler
                        // stays attached.
                        SmallPlayerArea.Visibility = Visibility.Collapsed;
                        if (_viewModel != null)
                        {
                            _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                            _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        }
                    }
                }
            }
            catch (Exception ex) {
                Logger.WriteLineError(string.Format("Exception happened while OnCameraPositionChanged {0}, view model is null {1}", ex, this._viewModel == null));
            }
        }

        /// <summary>
        /// A terminal change during live view clears both players so the next frames allocate
        /// bitmaps at their own size, and resets the loading indicators to the new live flags.
        /// </summary>
        private void OnTerminalInfoChangedWhieLiving(object sender, TerminalInfo e)
        {
            SetPlayerCanvasSoureToNull();
            ShowImageLoading(e);
        }

        /// <summary>
        /// Applies the current screen state right away so the layout is correct before any change
        /// event, and hooks the host window's Closing so handlers are also detached when the window
        /// closes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BigPlayer.SizeChanged += BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged += OnTerminalLiveScreenStateChanged;
            OnTerminalLiveScreenStateChanged(this, _remoteDiagnosisManager.TerminalScreenState);
            Window.GetWindow(this).Closing += ChatLiveAppointmentBigTerminalVideoView_Closing;
        }

        /// <summary>
        /// Detaches the same handlers as UserControl_Unloaded and also clears both player sources,
        /// but does not release CaptureControl.
        /// </summary>
        private void ChatLiveAppointmentBigTerminalVideoView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BigPlayer.SizeChanged -= BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhieLiving;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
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

        /// <summary>
        /// Any running recording is stopped first. Extended state: the board and big player overlay
        /// are shown, the players are cleared, revert is cleared, loading indicators are set by the
        /// live flags, and terminal frames are attached to OnTerminalFrameDataReceived. Any other
        /// state only acts when two or more screens exist.
        /// </summary>
        private void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {
            if (RemoteDiagnosisStoreManager.Instance.IsRecording)
            {
                RemoteDiagnosisStoreManager.Instance.StopRecord(true);
            }
            var allScreens = System.Windows.Forms.Screen.AllScreens;
            var screenCount = allScreens.Count();
            if (e == TerminalScreenState.Extended)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    // The interactive board and its control panel are shown only when the view
                    // model asks for the user's board.
                    if (_viewModel.IsShowMyInteractiveBoard)
                    {
                        ControlPanel.Visibility = Visibility.Visible;
                        MyBoard.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MyBoard.Visibility = Visibility.Collapsed;
                    }
                    BigPlayerBoard.Visibility = Visibility.Visible;
                }));
                SetPlayerCanvasSoureToNull();
                // Revert is cleared after the players are emptied, so the next terminal frame
                // rebuilds the big bitmap and re-binds CaptureControl to it.
                _isRevert = false;
                var terminfo = _viewModel.TerminalInfo;
                if (terminfo != null && terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        // For appointments, the camera position event decides the small player's
                        // layout, depending on IsFenPing; otherwise the small player is shown
                        // directly.
                        if (_viewModel.IsAppointment)
                        {
                            if (_viewModel.IsFenPing)
                            {
                                _viewModel.OnCameraPositionChanged(true);
                            }
                            else
                            {
                                _viewModel.OnCameraPositionChanged(false);
                            }
                        }
                        else
                        {
                            SmallPlayerArea.Visibility = Visibility.Visible;
                            Logger.WriteLineInfo($"ChatLiveAppointmentBigTerminalVideoView  SmallPlayerArea.Visibility:{SmallPlayerArea.Visibility}");
                        }
                        BigPlayerLoading.Visibility = Visibility.Visible;
                        SmallPlayerLoading.Visibility = Visibility.Visible;
                    }));
                }
                else
                {
                    Dispatcher.Invoke(new Action(() =>
                    {
                        SmallPlayerArea.Visibility = Visibility.Collapsed;
                        BigPlayerLoading.Visibility = Visibility.Visible;
                        SmallPlayerLoading.Visibility = Visibility.Collapsed;
                    }));
                }
                Visibility = Visibility.Visible;
                // Removes the camera-to-terminal route set by the other branch or by
                // OnCameraPositionChanged before attaching terminal frames, so the big player gets
                // only terminal frames.
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
            }
            else
            {
                Logger.WriteLineInfo($"ChatLiveAppointmentBigTerminalVideoView  AllScreenNumber{allScreens.Count()}");
                // With a single screen the non-extended state changes nothing beyond stopping the
                // recording.
                if (screenCount >= 2)
                {
                    // Terminal frames stop feeding this control, and revert mode is set until the
                    // check below decides whether camera frames take over the big player.
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                    _isRevert = true;
                    var viewModel = this.DataContext as MeetingTerminalViewModel;
                    if (viewModel != null && viewModel.IsAppointment)
                    {
                        viewModel.OnCameraPositionChanged(true);
                    }
                    Dispatcher.Invoke(new Action(() =>
                    {
                        var terminfo = _viewModel.TerminalInfo;
                        // With both streams live, camera frames are routed into the big player
                        // through OnTerminalFrameDataReceived with revert cleared; otherwise the
                        // whole control is collapsed.
                        if (terminfo != null && terminfo.TerminalLiveEnabled && terminfo.CameraLiveEnabled)
                        {
                            _isRevert = false;
                            _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                            _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                            _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                            BigPlayer.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Visibility = Visibility.Collapsed;
                        }
                        BigPlayer.Source = null;
                        ControlPanel.Visibility = Visibility.Collapsed;
                        BigPlayerBoard.Visibility = Visibility.Collapsed;
                        BigPlayerLoading.Visibility = Visibility.Visible;
                        SmallPlayerLoading.Visibility = Visibility.Collapsed;
                        // The big player is forced to Uniform and the board, panel and small
                        // player are hidden, so only the single video remains.
                        BigPlayer.Stretch = Stretch.Uniform;
                        _forceBigPlayerUniform = true;
                        SmallPlayerArea.Visibility = Visibility.Collapsed;

                    }));
                }
            }
        }

        /// <summary>
        /// Detaches every handler from the manager and the view model and releases CaptureControl;
        /// the player sources are left as they are.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            BigPlayer.SizeChanged -= BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhieLiving;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
            }
            CaptureControl.UnInit();
        }

        /// <summary>
        /// Line, brush and eraser buttons only switch the board's edit mode.
        /// </summary>
        private void LineSegmentButton_Click(object sender, RoutedEventArgs e)
        {
            this.MyBoard.EditType = Views.Controls.BoardEditType.Line;
        }

        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            this.MyBoard.EditType = Views.Controls.BoardEditType.Ink;
        }

        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            this.MyBoard.EditType = Views.Controls.BoardEditType.Erase;
        }

        /// <summary>
        /// This thumb sits on the small player's left edge, so dragging left (negative
        /// HorizontalChange) widens it. The height follows from the width, and the limits are the
        /// grid size minus 50. Example: on a 1050x650 grid (max 1000x600) at 0.75, a target width
        /// of 900 gives height 675, which is at least 600. Since 600/0.75 = 800 ≤ 1000, the result
        /// is 800x600.
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    double width = 0;
                    double desWidth = SmallPlayer.Width - e.HorizontalChange;
                    double desHeight = this.GetHeight(desWidth);
                    double MaxWidth = this.mTopLevelGrid.ActualWidth - 50;
                    double MaxHeight = this.mTopLevelGrid.ActualHeight - 50;
                    bool heightOver = desWidth >= MaxWidth;
                    if (desHeight >= MaxHeight)
                    {
                        // When the height limit is reached, the size is fitted to whichever limit
                        // is tighter, and the aspect ratio is kept.
                        if(GetWidth(MaxHeight) > MaxWidth)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight = this.GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = MaxHeight;
                            SmallPlayerWidth = this.GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }
                    else
                    {
                        if (heightOver)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight =this.GetHeight(SmallPlayerWidth);
                            return;
                        }
                    }
                    // Below both limits, the width is kept at least 100 and the height is
                    // recomputed from the final width.
                    if (desWidth < 100)
                    {
                        width = 100;
                    }
                    else
                    {
                        width = desWidth;
                    }
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = this.GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveAppointmentBigTerminalVideoView SmallPlayer Fail: " + ex?.ToString());
            }
        }
        /// <summary>
        /// Bottom-edge thumb: the vertical change sets a target height and the width is derived
        /// from it. The same max-height, max-width and 100-minimum rules then apply, ending with
        /// the height recomputed from the final width.
        /// </summary>
        private void thbBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    double width = 0;
                    double desHeight = SmallPlayer.Height + e.VerticalChange;
                    double desWidth = this.GetWidth(desHeight);
                    double MaxWidth = this.mTopLevelGrid.ActualWidth - 50;
                    double MaxHeight = this.mTopLevelGrid.ActualHeight - 50;
                    bool widthOver = desWidth >= MaxWidth;
                    if (desHeight >= MaxHeight)
                    {
                        if (GetWidth(MaxHeight) > MaxWidth)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight = this.GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = MaxHeight;
                            SmallPlayerWidth = this.GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }
                    else
                    {
                        if (widthOver)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight = this.GetHeight(SmallPlayerWidth);
                            return;
                        }
                    }
                    if (desWidth < 100)
                    {
                        width = 100;
                    }
                    else
                    {
                        width = desWidth;
                    }
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = this.GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveAppointmentBigTerminalVideoView SmallPlayer Fail: " + ex?.ToString());
            }
        }

        /// <summary>
        /// 通过宽度获取高度
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        private double GetHeight(double width)
        {
            // A negative width gives 0; otherwise e.g. 400 at 0.75 gives 300.
            if (width < 0)
            {
                return 0;
            }
            return width * _actualRatio;
        }
        /// <summary>
        /// 通过高度
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        private double GetWidth(double height)
        {
            // A negative height gives 0; _actualRatio is only set from frames with positive width
            // and height, so it is never zero here. Example: 300 / 0.75 = 400.
            if(height < 0)
            {
                return 0;
            }
            return height / _actualRatio;
        }

        /// <summary>
        /// Only the left-side and bottom thumbs are touched here; the right-side thumbs are
        /// switched in ExchangeButton_Click.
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
        /// Stores the dragged size as a fraction of the control width, e.g. 400 / 1000 = 0.4, so
        /// later control resizes keep the user's chosen proportion.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (sender is Thumb)
            {
                this._strentchRatio = this.SmallPlayerWidth / this.ActualWidth;
            }
        }

        /// <summary>
        /// Clears the players and re-reads the view model first, then runs RefreshTerminalLive on a
        /// pool thread so the UI is not blocked. Any exception there is logged at info level.
        /// </summary>
        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetPlayerCanvasSoureToNull();
            _viewModel = this.DataContext as MeetingTerminalViewModel;
            await Task.Run(() =>
            {
                try
                {
                    var terminfo = this._viewModel.RefreshTerminalLive(true);
                    // ShowImageLoading sends its UI changes through Dispatcher.Invoke, so it can
                    // be called from this pool thread.
                    this.ShowImageLoading(terminfo, this._viewModel.IsCameraInBigTerminalPlayer);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineInfo($"ChatLiveAppointmentBigTerminalVideoView RefreshButton_Click ex:{ex}");
                }
            });
        }

        /// <summary>
        /// With both streams live, both loading indicators are shown and the small player is
        /// optionally revealed. Otherwise the small player is hidden and only the big indicator is
        /// shown. The frame handlers hide each indicator again when their first frame is copied.
        /// </summary>
        private void ShowImageLoading(TerminalInfo terminalInfo, bool showSmallArea = false)
        {
            if(terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    BigPlayerLoading.Visibility = Visibility.Visible;
                    SmallPlayerLoading.Visibility = Visibility.Visible;
                    if (showSmallArea)
                    {
                        SmallPlayerArea.Visibility = Visibility.Visible;
                    }

                }));
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    SmallPlayerArea.Visibility = Visibility.Collapsed;
                    BigPlayerLoading.Visibility = Visibility.Visible;
                    SmallPlayerLoading.Visibility = Visibility.Collapsed;

                }));
            }
        }

        /// <summary>
        /// Right-edge thumb: dragging right (positive HorizontalChange) widens the player;
        /// otherwise it follows the same limits as the left-bottom thumb, e.g. on a 1050x650 grid a
        /// target width of 1100 gives height 825, so the size is fitted to 800x600.
        /// </summary>
        private void thbRightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (sender is Thumb)
                {
                    double width = 0;
                    double desWidth = SmallPlayer.Width + e.HorizontalChange;
                    double desHeight = this.GetHeight(desWidth);
                    double MaxWidth = this.mTopLevelGrid.ActualWidth - 50;
                    double MaxHeight = this.mTopLevelGrid.ActualHeight - 50;
                    bool heightOver = desWidth >= MaxWidth;
                    if (desHeight >= MaxHeight)
                    {
                        if (GetWidth(MaxHeight) > MaxWidth)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight = this.GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = MaxHeight;
                            SmallPlayerWidth = this.GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }
                    else
                    {
                        if (heightOver)
                        {
                            SmallPlayerWidth = MaxWidth;
                            SmallPlayerHeight = this.GetHeight(SmallPlayerWidth);
                            return;
                        }
                    }
                    if (desWidth < 100)
                    {
                        width = 100;
                    }
                    else
                    {
                        width = desWidth;
                    }
                    SmallPlayerWidth = width;
                    SmallPlayerHeight = this.GetHeight(width);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch UsDualChannelPlayerView SmallPlayer Fail: " + ex?.ToString());
            }
        }
    }
}
