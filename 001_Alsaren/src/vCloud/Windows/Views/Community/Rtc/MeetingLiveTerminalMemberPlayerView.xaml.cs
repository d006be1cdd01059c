/*
 * Shows a consultation terminal's live video in a large image and a resizable picture-in-picture
 * inset, painting raw frames from the view model into WPF bitmaps. Turning IsLive on takes a
 * MeetingTerminalViewModel from DataContext and subscribes to its events. Camera position and live
 * status events then reroute which frame event feeds which image. Each frame handler queues work
 * on the dispatcher, which checks the frame, rebuilds a Bgr32 WriteableBitmap when the size
 * changes and copies the pixels into its back buffer. Resizing the control or dragging the thumbs
 * recomputes the inset from two shared fields, _actualRatio and _strentchRatio. Every rerouting
 * ends by clearing both image sources, so the next frame builds a fresh bitmap at its own size.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.ConsultationViewModel;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
using System;
using System.Runtime.InteropServices;
using System.Windows;
// using Alsaren.vCloud.Protocol.Drawing; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Configurations; (declared by no version; nothing used from it)
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Threading.Tasks;
using vCloud.Windows.Views.Controls;
using System.Windows.Input;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// MeetingLiveTerminalMemberPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingLiveTerminalMemberPlayerView : UserControl
    {
        #region properties

        /// <summary>
        /// Defaults to false. Any change in value runs IsLiveChanged through the static callback,
        /// which is where the view model subscriptions are added or removed.
        /// </summary>
        public static readonly DependencyProperty IsLiveProperty =
        DependencyProperty.Register("IsLive", typeof(bool), typeof(MeetingLiveTerminalMemberPlayerView), new PropertyMetadata(false, OnIsLivePropertyChangedCallback));

        public bool IsLive
        {
            get { return (bool)this.GetValue(IsLiveProperty); }
            set { this.SetValue(IsLiveProperty, value); }
        }

        /// <summary>
        /// The default width of 400 matches the 300 default height below at the default 0.75 ratio.
        /// Both values are rewritten by the first camera frame, by control resizes and by thumb
        /// drags.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty =
            DependencyProperty.Register("SmallPlayerWidth", typeof(double), typeof(MeetingLiveTerminalMemberPlayerView), new PropertyMetadata(400d));

        public double SmallPlayerWidth
        {
            get { return (double)this.GetValue(SmallPlayerWidthProperty); }
            set { this.SetValue(SmallPlayerWidthProperty, value); }
        }

        public static readonly DependencyProperty SmallPlayerHeightProperty =
            DependencyProperty.Register("SmallPlayerHeight", typeof(double), typeof(MeetingLiveTerminalMemberPlayerView), new PropertyMetadata(300d));

        public double SmallPlayerHeight
        {
            get { return (double)this.GetValue(SmallPlayerHeightProperty); }
            set { this.SetValue(SmallPlayerHeightProperty, value); }
        }

        #endregion

        /// <summary>
        /// While true, BigPlayer keeps Stretch.Uniform and HandleBigImageData stops choosing the
        /// stretch per frame. SetBorderHeight sets this flag, and the big resize button toggles it.
        /// </summary>
        private bool _forceBigPlayerUniform;
        /// <summary>
        /// Toggled only by the small resize button and read only by that handler.
        /// </summary>
        private bool _forceSmallPlayerUniform;

        /// <summary>
        /// Stays true until a camera frame with non-zero size sets _actualRatio.
        /// UserControl_SizeChanged uses it to choose between the first-layout rule and the clamped
        /// rule.
        /// </summary>
        private bool _isFirst = true;
        private bool _isSwitching = false;
        private bool _isRevert = false;
        /// <summary>
        /// Counts down consecutive empty frames that still get logged. After 10 empty frames in a
        /// row, logging stops. A valid frame or IsLive turning on sets it back to 10, and _bigCount
        /// works the same way for the big player.
        /// </summary>
        private int _smallCount = 10;
        private int _bigCount = 10;
        /// <summary>
        /// Decremented each time a player's bitmap is recreated for a new frame size, with a log
        /// line when it reaches zero, and set back to 10 in that same step.
        /// </summary>
        private int _smallNullCount = 10;
        private int _bigNullCount = 10;
        /// <summary>
        /// Fraction of the control's width given to the inset: 0.3 of a 1000-wide control is 300.
        /// Thumb_DragCompleted replaces it with the dragged proportion, so later resizes keep the
        /// user's size.
        /// </summary>
        private double _strentchRatio = 0.3;
        /// <summary>
        /// Height divided by width for camera video. It starts at 0.75 until the first camera frame
        /// replaces it. GetHeight multiplies by it and GetWidth divides by it.
        /// </summary>
        private double _actualRatio = 0.75;

        /// <summary>
        /// Held while both sources are cleared. The frame handlers lock on the Image controls
        /// instead, and every one of these locks is taken inside a dispatcher callback.
        /// </summary>
        private readonly object _playcanvas = new object();

        private MeetingTerminalViewModel _viewModel;
        private readonly IMeetingLiveManager _meetingLiveManager;

        public MeetingLiveTerminalMemberPlayerView()
        {
            InitializeComponent();
            // Fetched once. The frame handlers compare its ConsultationInfo.TerminalInfo.Id with
            // each frame's Key.
            _meetingLiveManager = AppManager.Instance.GetManager<IMeetingLiveManager>();
        }

        #region private methods

        /// <summary>
        /// Sets CombinationPlayerBorder's height and the big player's stretch from
        /// PositionOnCollection, a colon-separated string of numbers. Exceptions are logged and
        /// swallowed, so a bad position never breaks a resize.
        /// </summary>
        private void SetBorderHeight()
        {
            try
            {
                // "1:2" and "2:2" get 75% of the height: at ActualHeight 400 the border is 300.
                // Any other value, including null, gets the full height.
                if (_viewModel?.PositionOnCollection == "1:2" || _viewModel?.PositionOnCollection == "2:2")
                {
                    CombinationPlayerBorder.Height = ActualHeight * 0.75;
                }
                else
                {
                    CombinationPlayerBorder.Height = ActualHeight;
                }
                var positionCol = _viewModel?.PositionOnCollection?.Split(':').ToArray();
                // String.Split always yields at least one part, so this returns early only when
                // the position is null. In that case the stretch and buttons are left as they
                // were.
                if (positionCol == null || positionCol.Length == 0)
                {
                    return;
                }
                // Any part above 1 forces Uniform and shows the resize button: "1:2" contains 2,
                // while "1:1" gives None and shows the refresh button. A non-numeric part makes
                // Convert.ToInt16 throw, and the catch below logs it.
                if (positionCol.FirstOrDefault(v => Convert.ToInt16(v) > 1) != null)
                {
                    // Setting the flag stops HandleBigImageData from overriding this stretch on
                    // later frames.
                    _forceBigPlayerUniform = true;
                    if (BigPlayer != null)
                        BigPlayer.Stretch = Stretch.Uniform;
                    BigPlayerResizeButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _forceBigPlayerUniform = false;
                    if (BigPlayer != null)
                        BigPlayer.Stretch = Stretch.None;
                    BigPlayerResizeButton.Visibility = Visibility.Collapsed;
                    RefreshButton.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView set SetBorderHeight error: {ex}");
            }
        }

        /// <summary>
        /// The static signature is required by PropertyMetadata. This forwards to the instance and
        /// ignores other object types.
        /// </summary>
        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as MeetingLiveTerminalMemberPlayerView)?.IsLiveChanged();
        }

        /// <summary>
        /// Public, so it can also be called directly. When true, it resets the empty-frame counters
        /// and subscribes to position, status and camera frames. Camera frames feed the big-player
        /// path until OnCameraPositionChanged(true) moves them to the inset. The visibility of the
        /// inset and loading indicators is then set from the terminal's live flags. When false, it
        /// detaches every handler pairing. Both branches end by blanking the players.
        /// </summary>
        public void IsLiveChanged()
        {
            if (IsLive)
            {
                _smallCount = 10;
                _bigCount = 10;
                _viewModel = DataContext as MeetingTerminalViewModel;
                if (_viewModel != null)
                {
                    // Removing before adding keeps exactly one subscription of each handler when
                    // IsLive toggles repeatedly. Removing a handler that is not attached has no
                    // effect.
                    _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                    _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                    _viewModel.CameraLiveStatusChanged -= OnCameraLiveStatusChanged;
                    _viewModel.CameraPositionChanged += OnCameraPositionChanged;
                    _viewModel.CameraLiveStatusChanged += OnCameraLiveStatusChanged;
                    _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                    var terminalInfo = _viewModel.TerminalInfo;
                    if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                    {
                        // When both terminal and camera live are enabled, the inset is prepared
                        // with its loading indicator, an unchecked expander and visible thumbs.
                        // For an appointment, the inset area is collapsed instead.
                        Dispatcher.Invoke(() =>
                        {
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
                            ExpanderButton.IsChecked = false;
                            ShowThumb();
                        });
                    }
                    else
                    {
                        // Without both live flags there is no inset. In appointment mode the whole
                        // control is collapsed until OnCameraPositionChanged makes it visible
                        // again.
                        Dispatcher.Invoke(() =>
                        {
                            if (_viewModel.IsAppointment)
                            {
                                this.Visibility = Visibility.Collapsed;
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
                _viewModel = DataContext as MeetingTerminalViewModel;
                if (_viewModel != null)
                {
                    // Every combination that IsLiveChanged or OnCameraPositionChanged may have
                    // attached is removed, because the active routing is not tracked.
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                    _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                    _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                    _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                    _viewModel.CameraLiveStatusChanged -= OnCameraLiveStatusChanged;
                }
            }

            // Nulling both sources makes the next frame in each handler create a bitmap sized to
            // that frame.
            SetPlayerCanvasSoureToNull();
            Logger.WriteLineInfo("MeetingLiveTerminalMemberPlayerView IsLiveChanged call SetPlayerCanvasSoureToNull");
        }

        /// <summary>
        /// Any status other than Publishing or Ready blanks both players. They refill on the next
        /// valid frame, because a null Source triggers bitmap creation.
        /// </summary>
        private void OnCameraLiveStatusChanged(object sender, LiveStatusData e)
        {
            if (e.Status != LiveStatus.Publishing && e.Status != LiveStatus.Ready)
            {
                SetPlayerCanvasSoureToNull();
            }
        }

        /// <summary>
        /// Reroutes the frame events. When true, terminal frames go to the big player and camera
        /// frames to OnCameraFrameDataReceived, which feeds the inset while both live flags are on.
        /// When false, only camera frames are handled, and they fill the big player while the inset
        /// is hidden.
        /// </summary>
        private void OnCameraPositionChanged(object sender, bool e)
        {
            try
            {
                // Undoes the collapse that IsLiveChanged applies in appointment mode.
                this.Visibility = Visibility.Visible;
                if (_viewModel != null)
                {
                    if (e)
                    {
                        // All three possible pairings are removed first, so switching back and
                        // forth never stacks duplicate handlers.
                        _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                        _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;

                        _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                        _viewModel.CameraFrameDataReceived += OnCameraFrameDataReceived;
                        var terminalInfo = _viewModel.TerminalInfo;
                        bool terminalCameraLive = terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled;
                        if (terminalCameraLive)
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
                Logger.WriteLineError($"Error happens while OnCameraPositionChanged, view model is null {_viewModel == null}");
            }
            finally
            {
                // Runs in finally, so the players are cleared even when rewiring throws.
                SetPlayerCanvasSoureToNull();
                Logger.WriteLineInfo("MeetingLiveTerminalMemberPlayerView OnCameraPositionChanged call SetPlayerCanvasSoureToNull");
            }
        }

        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isFirst && e.Width > 0 && e.Height > 0)
            {
                // The camera's aspect ratio is height over width, taken from the first non-zero-sized
                // camera frame only: 640x480 gives 0.75. Every later overlay size and the drag handlers
                // scale by this value.
                _actualRatio = (e.Height * 1.0) / (e.Width * 1.0);
                // Invoke is synchronous, so the inset height already matches the camera ratio
                // before this frame is drawn. The width is kept: 400 wide at 0.75 gives a height
                // of 300.
                Dispatcher.Invoke(() =>
                        {
                            SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                        });
                _isFirst = false;
            }
            // Frames arriving while _isSwitching is set are dropped without drawing.
            if (_isSwitching)
            {
                return;
            }
            // When _isRevert is set, the roles swap: camera frames fill the big player, and
            // OnTerminalFrameDataReceived sends terminal frames to the inset.
            if (_isRevert)
            {
                HandleBigImageData(e);
                return;
            }
            if (_viewModel != null)
            {
                var terminalInfo = _viewModel.TerminalInfo;
                if (terminalInfo != null)
                {
                    // Both flags on makes the camera the inset. Camera-only makes it the big
                    // player. Any other combination drops the frame.
                    if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                    {
                        HandleSmallImageData(e);
                    }
                    else if (terminalInfo != null && terminalInfo.TerminalLiveEnabled == false && terminalInfo.CameraLiveEnabled == true)
                    {
                        HandleBigImageData(e);
                    }
                }
            }
        }

        /// <summary>
        /// Terminal frames fill the big player unless the roles are reversed or a switch is in
        /// progress.
        /// </summary>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isSwitching)
            {
                return;
            }
            if (_isRevert)
            {
                HandleSmallImageData(e);
                return;
            }
            HandleBigImageData(e);
        }

        private void SetPlayerCanvasSoureToNull()
        {
            // Invoke rather than BeginInvoke, so both sources are already null when the caller
            // continues.
            this.Dispatcher.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    BigPlayer.Source = null;
                    SmallPlayer.Source = null;
                }
            });
        }

        /// <summary>
        /// Queues the drawing on the UI thread at Normal priority and returns at once, so the
        /// thread raising the event is not held. Queued frames are drawn in arrival order.
        /// </summary>
        private void HandleSmallImageData(VideoFrameData e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                try
                {
                    lock (SmallPlayer)
                    {
                        // An empty or zero-sized frame is logged for at most 10 in a row, tracked
                        // by _smallCount, and is then dropped silently.
                        if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                        {
                            if (_smallCount > 0)
                            {
                                Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleSmallImageData Video data is empty: data size {e?.Data?.Length}," +
                                                      $"data width specific {e?.Width}," +
                                                      $"data height specific {e?.Height}");
                                _smallCount--;
                                if (_smallCount == 0)
                                {
                                    Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleSmallImageData _smallCount:{_smallCount}");
                                }
                            }
                            return;
                        }

                        // When the manager knows the consultation's terminal, frames whose Key
                        // differs from its Id are ignored. Without terminal info, every frame is
                        // accepted.
                        if (_meetingLiveManager.ConsultationInfo?.TerminalInfo != null)
                        {
                            if (_meetingLiveManager.ConsultationInfo?.TerminalInfo?.Id != e.Key)
                            {
                                Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleSmallImageData _meetingLiveManager.ConsultationInfo?.TerminalInfo.Id:{_meetingLiveManager.ConsultationInfo?.TerminalInfo?.Id},e.Key:{e.Key}");
                                return;
                            }
                        }

                        _smallCount = 10;
                        // The buffer size expected for Bgr32 is 4 bytes per pixel: 640x480 gives
                        // 1,228,800 bytes. Larger data would run past the back buffer and is
                        // rejected. Shorter data is copied as it is.
                        int length = (e.Width * e.Height) * 4;
                        if (length < e.Data.Length)
                        {
                            Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{length}");
                            return;
                        }
                        // The bitmap is rebuilt only when it is missing or its size changes. At 96
                        // DPI a bitmap's Width and Height in device-independent units equal its
                        // pixel size, so they can be compared with the frame's pixels.
                        if (SmallPlayer.Source == null
                            || Math.Abs(SmallPlayer.Source.Width - e.Width) > 0
                            || Math.Abs(SmallPlayer.Source.Height - e.Height) > 0)
                        {
                            if (_smallNullCount > 0)
                            {
                                _smallNullCount--;
                                if (_smallNullCount == 0)
                                {
                                    Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleSmallImageData _smallNullCount:{_smallNullCount}");
                                }
                            }
                            _smallNullCount = 10;
                            SmallPlayer.Source = null;
                            var image = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            SmallPlayer.Source = image;
                        }

                        var bitmap = SmallPlayer.Source as WriteableBitmap;
                        if (bitmap != null)
                        {
                            // Hidden rather than Collapsed, so the indicator keeps its layout
                            // slot.
                            SmallPlayerLoading.Visibility = Visibility.Hidden;
                            // WriteableBitmap needs Lock before writing its BackBuffer and
                            // AddDirtyRect to show the change. The whole frame is marked dirty
                            // because the copy starts at offset zero. Unlock runs in finally so a
                            // failed copy never leaves the bitmap locked.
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
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleSmallImageData FrameReceived error: {exception}");
                }
            }));
        }

        /// <summary>
        /// Follows the same path as HandleSmallImageData for the big player, and also chooses the
        /// stretch per frame. Here _bigCount is reset before the terminal key check, so a frame
        /// rejected by key still counts as valid.
        /// </summary>
        private void HandleBigImageData(VideoFrameData e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => {
                try
                {
                    lock (BigPlayer)
                    {
                        if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                        {
                            if (_bigCount > 0)
                            {
                                Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleBigImageData Video data is empty: data size {e?.Data?.Length}," +
                                                      $"data width specific {e?.Width}," +
                                                      $"data height specific {e?.Height}");
                                _bigCount--;
                                if (_bigCount == 0)
                                {
                                    Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleBigImageData _bigCount:{_bigCount}");
                                }
                            }
                            return;
                        }
                        _bigCount = 10;

                        if (_meetingLiveManager.ConsultationInfo?.TerminalInfo != null)
                        {
                            if (_meetingLiveManager.ConsultationInfo?.TerminalInfo?.Id != e.Key)
                            {
                                Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleBigImageData _meetingLiveManager.ConsultationInfo?.TerminalInfo.Id:{_meetingLiveManager.ConsultationInfo?.TerminalInfo?.Id},e.Key:{e.Key}");
                                return;
                            }
                        }
                        int length = (e.Width * e.Height) * 4;
                        if (length < e.Data.Length)
                        {
                            Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{length}");
                            return;
                        }
                        if (BigPlayer.Source == null
                            || Math.Abs(BigPlayer.Source.Width - e.Width) > 0
                            || Math.Abs(BigPlayer.Source.Height - e.Height) > 0)
                        {
                            if (_bigNullCount > 0)
                            {
                                _bigNullCount--;
                                if (_bigNullCount == 0)
                                {
                                    Logger.WriteLineInfo($"MeetingLiveTerminalMemberPlayerView HandleBigImageData _smallNullCount:{_bigNullCount}");
                                }
                            }
                            _bigNullCount = 10;
                            BigPlayer.Source = null;
                            var image = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            if (image == null)
                            {
                                Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleBigImageData image==null");
                            }
                            else if (image.Width != e.Width || image.Height != e.Height)
                            {
                                Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleBigImageData image.width:{image.Width},image.height:{image.Height}");
                            }
                            BigPlayer.Source = image;
                        }
                        // Unless forced, the stretch follows frame size against control size. A
                        // 1920x1080 frame in a 1280x720 control gets Uniform and the resize
                        // button. A 640x480 frame is shown at native size with the refresh button.
                        if (!_forceBigPlayerUniform)
                        {
                            if (e.Width > ActualWidth || e.Height > ActualHeight)
                            {
                                BigPlayer.Stretch = Stretch.Uniform;
                                BigPlayerResizeButton.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                BigPlayer.Stretch = Stretch.None;
                                BigPlayerResizeButton.Visibility = Visibility.Collapsed;
                                RefreshButton.Visibility = Visibility.Visible;
                            }
                        }

                        var bitmap = BigPlayer.Source as WriteableBitmap;
                        if (bitmap != null)
                        {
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
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"MeetingLiveTerminalMemberPlayerView HandleBigImageData FrameReceived error: {exception}");
                }
            }));
        }

        /// <summary>
        /// Flips the forced-uniform state of the big player and switches the icon and tooltip to
        /// the action the next click will perform. Turning it off does not reset Stretch here; the
        /// next frame in HandleBigImageData recomputes it.
        /// </summary>
        private void OnBigPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceBigPlayerUniform = !_forceBigPlayerUniform;
            if (_forceBigPlayerUniform)
            {
                BigPlayer.Stretch = Stretch.Uniform;
                var uri2 = new Uri(@"pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri2);
                (sender as Controls.ImageButton).ToolTip = (TranslateHelper.Translate("ResizeNone"));
            }
            else
            {
                var uri2 = new Uri(@"pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri2);
                (sender as Controls.ImageButton).ToolTip = (TranslateHelper.Translate("ResizeUniform"));
            }
        }

        /// <summary>
        /// Same toggle for the inset. Nothing else in this class sets SmallPlayer.Stretch, so
        /// turning the flag off leaves the current stretch in place.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                SmallPlayer.Stretch = Stretch.Uniform;
                var uri2 = new Uri(@"pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri2);
                (sender as Controls.ImageButton).ToolTip = (TranslateHelper.Translate("ResizeNone"));
            }
            else
            {
                var uri2 = new Uri(@"pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
                (sender as Controls.ImageButton).ImageSource = new BitmapImage(uri2);
                (sender as Controls.ImageButton).ToolTip = (TranslateHelper.Translate("ResizeUniform"));
            }
        }
        #endregion

        /// <summary>
        /// Until the first camera frame, the inset is max(100, control width × _strentchRatio)
        /// wide, with its height taken from the ratio. After that, a height that would pass
        /// ActualHeight−50 is capped and the width is derived from it. At 1000x300 and ratio 0.75
        /// the inset is 300x225. At 1000x250 it becomes 266.7x200.
        /// </summary>
        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            UserControl l = sender as UserControl;
            if (!_isFirst)
            {
                var sw = l.ActualWidth * _strentchRatio;
                var sh = sw * _actualRatio;
                if (sw < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else if (sh > ActualHeight - 50)
                {
                    SmallPlayerHeight = ActualHeight - 50;
                    SmallPlayerWidth = SmallPlayerHeight / _actualRatio;
                }
                else
                {
                    SmallPlayerWidth = l.ActualWidth * _strentchRatio;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
            }
            else
            {
                SmallPlayerWidth = l.ActualWidth * _strentchRatio < 100 ? 100 : l.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }
            // Called on every resize because the border height is a share of ActualHeight.
            SetBorderHeight();
        }

        /// <summary>
        /// Checked hides the inset's loading indicator and the resize thumbs. Unchecked restores
        /// the area, the indicators and the thumbs, but only while both the terminal and camera
        /// live flags are on.
        /// </summary>
        private void ExpanderButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var tg = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (tg?.IsChecked != null && (bool)tg.IsChecked)
            {
                SmallPlayerLoading.Visibility = Visibility.Collapsed;
                HideThumb();
            }
            else
            {
                var terminalInfo = _viewModel.TerminalInfo;
                if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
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
        /// async void because it is an event handler. RefreshTerminalLive(true) runs on the thread
        /// pool so the UI thread stays responsive, after the view model is read again from
        /// DataContext.
        /// </summary>
        private async void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as MeetingTerminalViewModel;
            await Task.Run(() =>
            {
                _viewModel.RefreshTerminalLive(true);
            });
        }

        /// <summary>
        /// The thumb sits on the inset's left edge, so dragging left, a negative HorizontalChange,
        /// grows it: width 300 dragged by −40 becomes 340, with a height of 255 at 0.75. The size
        /// is kept within GridBig minus 50 on each axis, with the ratio preserved and a minimum
        /// width of 100.
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.Primitives.Thumb)
                {
                    double width = 0;
                    double newWidth = SmallPlayer.Width - e.HorizontalChange;
                    double newHeight = GetHeight(newWidth);
                    double maxWidth = GridBig.ActualWidth - 50;
                    double maxHeight = GridBig.ActualHeight - 50;
                    bool is3 = newWidth >= maxWidth;
                    // When the height limit is hit, whichever axis limit binds first wins. With
                    // maxHeight 400 at ratio 0.75 the width would be 533, so with maxWidth 500 the
                    // inset becomes 500x375.
                    if (newHeight >= maxHeight)
                    {
                        if (GetWidth(maxHeight) > maxWidth)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxHeight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                    }
                    else if (is3)
                    {
                        SmallPlayerWidth = maxWidth;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                    }
                    else
                    {
                        if (newWidth < 100)
                        {
                            width = 100;
                        }
                        else
                        {
                            width = newWidth;
                        }
                        SmallPlayerWidth = width;
                        SmallPlayerHeight = GetHeight(width);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch MeetingLiveTerminalMemberPlayerView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// Dragging down, a positive VerticalChange, grows the height, and the matching width is
        /// derived from it. The same clamps as the left-bottom thumb apply. Otherwise, that derived
        /// width with a floor of 100 becomes SmallPlayerWidth, and the height follows from the
        /// ratio.
        /// </summary>
        private void thbBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.Primitives.Thumb)
                {
                    double height = 0;
                    double newHeight = SmallPlayer.Height + e.VerticalChange;
                    double newWidth = GetWidth(newHeight);
                    double maxWidth = GridBig.ActualWidth - 50;
                    double maxHeight = GridBig.ActualHeight - 50;
                    bool is3 = newWidth >= maxWidth;
                    if (newHeight >= maxHeight)
                    {
                        if (GetWidth(maxHeight) > maxWidth)
                        {
                            SmallPlayerWidth = maxWidth;
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        }
                        else
                        {
                            SmallPlayerHeight = maxHeight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                    }
                    else if (is3)
                    {
                        SmallPlayerWidth = maxWidth;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                    }
                    else
                    {
                        if (newWidth < 100)
                        {
                            height = 100;
                        }
                        else
                        {
                            height = newWidth;
                        }
                        SmallPlayerWidth = height;
                        SmallPlayerHeight = GetHeight(height);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch MeetingLiveTerminalMemberPlayerView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// Negative inputs give 0. _actualRatio is set only from frames with positive height, or
        /// left at 0.75, so GetWidth never divides by zero.
        /// </summary>
        private double GetHeight(double width)
        {
            if (width < 0) { return 0; }
            return width * _actualRatio;
        }

        private double GetWidth(double height)
        {
            if (height < 0) { return 0; }
            return height / _actualRatio;
        }

        /// <summary>
        /// Used when the expander collapses the inset, so it cannot be resized while hidden.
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
        /// Stores the dragged width as a share of the control: 340 in a 1000-wide control gives
        /// 0.34, which UserControl_SizeChanged then keeps on later resizes.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (sender is System.Windows.Controls.Primitives.Thumb)
            {
                _strentchRatio = SmallPlayerWidth / ActualWidth;
            }
        }

        /// <summary>
        /// Sets IsBlockSelectedItemPreviewMouseDown on the view model only while the pointer is
        /// over the expander button; MouseLeave clears it again.
        /// </summary>
        private void ExpanderButton_MouseEnter(object sender, MouseEventArgs e)
        {
            var model = DataContext as MeetingTerminalViewModel;
            if (model != null)
            {
                model.IsBlockSelectedItemPreviewMouseDown = true;
            }
        }

        private void ExpanderButton_MouseLeave(object sender, MouseEventArgs e)
        {
            var model = DataContext as MeetingTerminalViewModel;
            if (model != null)
            {
                model.IsBlockSelectedItemPreviewMouseDown = false;
            }
        }
    }
}
