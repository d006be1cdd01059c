/*
 * Shows a live terminal video stream in a large player and a camera stream in a smaller resizable
 * overlay, and swaps which stream goes where as the terminal screen state and camera position
 * change. Frames come in through view-model events and are routed by the _isRevert flag and the
 * terminal's live-enabled flags. The routed frames go to HandleBigImageData or
 * HandleSmallImageData, which move to the dispatcher and copy the pixels into a Bgr32
 * WriteableBitmap, building a new bitmap whenever the frame size changes. Event subscriptions are
 * rewired when the data context, camera position or screen state changes, and they are removed on
 * unload and when the host window closes. The overlay's size follows the aspect ratio of the first
 * camera frame and a width fraction of the control that is updated when a resize drag finishes.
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
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using Alsaren.vCloud.Common.Client.Shared.Plugins;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Community.Rtc
{
    public partial class ChatLiveAppointmentBigTerminalVideoNewView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Obtained once in the constructor; supplies the current terminal screen state and its
        /// change event, both used from UserControl_Loaded.
        /// </summary>
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        /// <summary>
        /// Stays true until the first camera frame with nonzero width and height fixes
        /// _actualRatio; UserControl_SizeChanged picks its sizing branch from this flag.
        /// </summary>
        private bool _isFirst = true;

        //强制铺满的标志
        private bool _forceBigPlayerUniform;

        /// <summary>
        /// Flipped by the small player's stretch button; true means Uniform, false means None.
        /// </summary>
        private bool _forceSmallPlayerUniform;
        private bool _isSwitching;
        /// <summary>
        /// When true, camera frames go to the big player and terminal frames to the small one. It
        /// is set true only in the multi-screen branch of OnTerminalLiveScreenStateChanged, and
        /// cleared on Single state, on camera position true, and when both live flags are on.
        /// </summary>
        private bool _isRevert;
        /// <summary>
        /// Latches after the first big-player frame that fits inside the control, so the automatic
        /// switch to Uniform for a fitting frame happens only once per control.
        /// </summary>
        private bool _bigImageSizeInitialized;
        /// <summary>
        /// Cached from DataContext; the frame and state handlers are attached to this instance, so
        /// the code that detaches them must read this same reference.
        /// </summary>
        private ChatTerminalViewModel _viewModel;
        /// <summary>
        /// Fraction of the control's width given to the small player; with the default 0.3, a
        /// 1000-pixel-wide control gives a 300-pixel-wide small player. Thumb_DragCompleted
        /// replaces it with the user's chosen fraction.
        /// </summary>
        private double _strentchRatio = 0.3;
        /// <summary>
        /// Height divided by width for the small player. The default 0.75 (4:3) applies until the
        /// first camera frame, and GetHeight and GetWidth convert through it.
        /// </summary>
        private double _actualRatio = 0.75;

        public double SmallPlayerWidth
        {
            get { return (double)GetValue(SmallPlayerWidthProperty); }
            set { SetValue(SmallPlayerWidthProperty, value); }
        }

        public double SmallPlayerHeight
        {
            get { return (double)GetValue(SmallPlayerHeightProperty); }
            set { SetValue(SmallPlayerHeightProperty, value); }
        }

        /// <summary>
        /// The defaults 400 by 300 keep the same 0.75 ratio that _actualRatio starts with.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty =
            DependencyProperty.Register("SmallPlayerWidth", typeof(double), typeof(ChatLiveAppointmentBigTerminalVideoView),
                                        new PropertyMetadata(400d));

        public static readonly DependencyProperty SmallPlayerHeightProperty =
            DependencyProperty.Register("SmallPlayerHeight", typeof(double), typeof(ChatLiveAppointmentBigTerminalVideoView),
                                        new PropertyMetadata(300d));

        public ChatLiveAppointmentBigTerminalVideoNewView()
        {
            InitializeComponent();
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
        }

        /// <summary>
        /// Keeps the board overlay the same size as the rendered big player; attached in
        /// UserControl_Loaded and detached on unload or window closing.
        /// </summary>
        private void BigPlayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BigPlayerBoard.Width = BigPlayer.ActualWidth;
            BigPlayerBoard.Height = BigPlayer.ActualHeight;
        }

       

        /// <summary>
        /// Moves the small player to the opposite side and puts the exchange button on the other
        /// edge. Only the resize thumbs on the edge facing the big player stay visible. The view
        /// model is told true when the small player ends up on the left and false when it ends up
        /// on the right.
        /// </summary>
        private void ExchangeButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as ChatTerminalViewModel;
            if (SmallPlayerArea.HorizontalAlignment == HorizontalAlignment.Left)
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Right;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Right;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Left;

                thbLeft.Visibility = Visibility.Visible;
                thbLeftBottom.Visibility = Visibility.Visible;
                thbRight.Visibility = Visibility.Hidden;
                thbRightBottom.Visibility = Visibility.Hidden;
                viewModel?.OnSmallPlayerPositionChanged(false);
            }
            else
            {
                SmallPlayerArea.HorizontalAlignment = HorizontalAlignment.Left;
                ExpanderButton.HorizontalAlignment = HorizontalAlignment.Left;
                ExchangeButton.HorizontalAlignment = HorizontalAlignment.Right;
                viewModel?.OnSmallPlayerPositionChanged(true);
                thbLeft.Visibility = Visibility.Hidden;
                thbLeftBottom.Visibility = Visibility.Hidden;
                thbRight.Visibility = Visibility.Visible;
                thbRightBottom.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 调节视频显示框高度
        /// </summary>
        private void SetBorderHeight()
        {
            try
            {
                // Splits the position string on ':' for the stretch decision further down; a null
                // string makes formatStr null.
                var formatStr = _viewModel?.PositionOnCollection?.Split(':')?.ToArray();
                // Only the exact strings "1:2" and "2:2" shrink the border to 75% of the control's
                // height, for example 600 becomes 450; any other value, including null, gives full
                // height.
                if (_viewModel?.PositionOnCollection == "1:2" || _viewModel?.PositionOnCollection == "2:2")
                {
                    CombinationPlayerBorder.Height = ActualHeight * 0.75;
                }
                else
                {
                    CombinationPlayerBorder.Height = ActualHeight;
                }


                // With no position string the border height is still set, but the big player's
                // stretch mode is left as it was.
                if (formatStr == null || formatStr.Length == 0)
                {
                    return;
                }

                // FirstOrDefault returns null when no part is greater than 1, so a non-null result
                // means at least one part exceeds 1. "1:2" forces Uniform and "1:1" sets None and
                // clears the force flag, which lets HandleBigImageData choose the stretch per
                // frame again. A part that is not a number makes Convert.ToInt16 throw, and the
                // exception is logged by the catch below after the border height has already been
                // applied.
                if (formatStr.FirstOrDefault(v => Convert.ToInt16(v) > 1) != null)
                {
                    _forceBigPlayerUniform = true;
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = Stretch.Uniform;
                    }
                }
                else
                {
                    _forceBigPlayerUniform = false;
                    if (BigPlayer != null)
                    {
                        BigPlayer.Stretch = Stretch.None;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"AppointmentChatLiveBigTerminalVideoView set SetBorderHeight error: {ex}");
            }
        }
        private void OnCameraFrameDataReceived(object sender, VideoFrameData e)
        {


            if (_isFirst && e.Width > 0 && e.Height > 0)
            {
                  // Height over width of the first camera frame; every later small-player size
                  // keeps this ratio. Example: 640x480 gives 0.75. A frame with zero width or
                  // height is skipped here, and the ratio is taken from the next non-empty frame.
                  _actualRatio = e.Height*1.0/e.Width*1.0;
                // The dependency property has to be set on the control's thread; Invoke blocks the
                // frame thread until the new height is applied.
                Dispatcher.Invoke(() =>
                {
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                });
                // Clearing the flag also switches UserControl_SizeChanged to its clamped branch,
                // which uses the ratio just measured.
                _isFirst = false;

            }
          
            if (_isSwitching)
            {
                return;
            }
            // In reverted mode camera frames always fill the big player, whatever the live flags
            // say.
            if (_isRevert)
            {
                HandleBigImageData(e);
                return;
            }

            // Without a view model or terminal info the frame is dropped. When both terminal and
            // camera live are enabled, the camera goes to the small player. When only the camera
            // is enabled, it takes the big player. If camera live is disabled, nothing is drawn.
            if (_viewModel != null)
            {
                var terminalInfo = _viewModel?.TerminalInfo;
                if (terminalInfo == null)
                {
                    return;
                }
                if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                {
                    HandleSmallImageData(e);
                    return;
                }
                if (terminalInfo != null && (!terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled))
                {
                    HandleBigImageData(e);
                }

            }
        }


        /// <summary>
        /// Besides terminal frames, this handler is sometimes attached to CameraFrameDataReceived,
        /// in the split-screen and multi-screen paths, so that camera frames land in the big player
        /// through the same routing.
        /// </summary>
        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            if (_isSwitching)
            {
                return;
            }
            // Outside the IsFenPing mode every frame passing through here is also handed to
            // CaptureControl, before the reverted check and before any UI dispatch.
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
        /// Held only while both player sources are cleared in SetPlayerCanvasSoureToNull.
        /// </summary>
        private readonly object _playcanvas = new object();

        /// <summary>
        /// Runs synchronously on the UI thread. After it, the next frame for each player finds
        /// Source null and builds a new bitmap sized to that frame.
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lock (_playcanvas)
                {
                    BigPlayer.Source = null;
                    SmallPlayer.Source = null;
                }
            }));
        }

        private void HandleSmallImageData(VideoFrameData e)
        {
            // BeginInvoke queues the work without making the frame thread wait; the captured frame
            // object is read later on the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                lock (SmallPlayer)
                {
                    // Empty frames and frames with zero dimensions are logged and skipped, leaving
                    // the previous image on screen.
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                                              $"data width specific {e?.Width}," +
                                              $"data height specific {e?.Height}");
                        return;
                    }
                    var width = e.Width;
                    var height = e.Height;
                    var bytesPerPixel = 4;
                    // Bgr32 uses four bytes per pixel with no row padding, so a 640x480 frame
                    // needs 1,228,800 bytes. Larger buffers are rejected because they would
                    // overrun the back buffer. Smaller ones are copied, and the remaining
                    // back-buffer bytes keep whatever they held before.
                    var requireSize = width * height * bytesPerPixel;

                    if (requireSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{requireSize}");
                        return;
                    }

                    // At 96 DPI a bitmap's Width and Height equal its pixel size, so this compares
                    // directly against the frame's pixel dimensions and rebuilds only when the
                    // size changes or there is no bitmap yet.
                    if (SmallPlayer.Source == null || Math.Abs(SmallPlayer.Source.Width - width) > 0 || Math.Abs(SmallPlayer.Source.Height - height) > 0)
                    {
                        SmallPlayer.Source = null;
                        var player = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                        SmallPlayer.Source = player;
                        // CaptureControl gets the small bitmap only in reverted mode, when
                        // terminal frames are the ones routed here.
                        if (_isRevert)
                        {
                            CaptureControl.Init(player);
                        }
                    }

                    // If Source is not a WriteableBitmap, the frame is skipped.
                    if (SmallPlayer.Source is WriteableBitmap playerSource)
                    {
                        SmallPlayerLoading.Visibility = Visibility.Collapsed;
                        // The pixels are written into the locked back buffer, and the whole frame
                        // is marked dirty so WPF repaints it on Unlock. Unlock sits in finally so
                        // a failed copy cannot leave the bitmap locked.
                        playerSource.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, playerSource.BackBuffer, e.Data.Length);
                            playerSource.AddDirtyRect(new System.Windows.Int32Rect(0, 0, playerSource.PixelWidth, playerSource.PixelHeight));
                        }
                        catch (Exception exception)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {exception}");
                        }
                        finally
                        {
                            playerSource.Unlock();
                        }
                    }
                }
            }));
        }

        private void HandleBigImageData(VideoFrameData e)
        {
            // Same pipeline as HandleSmallImageData, with a stretch-mode decision added between
            // building the bitmap and copying the pixels.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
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
                    var width = e.Width;
                    var height = e.Height;
                    var bytesPerPixel = 4;
                    var requireSize = width * height * bytesPerPixel;

                    if (requireSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{requireSize}");
                        return;
                    }

                    if (BigPlayer.Source == null || Math.Abs(BigPlayer.Source.Width - width) > 0 || Math.Abs(BigPlayer.Source.Height - height) > 0)
                    {
                        BigPlayer.Source = null;
                        var player = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                        BigPlayer.Source = player;


                        // CaptureControl gets the big bitmap only when not reverted, that is, when
                        // this player is being fed by the terminal handler.
                        if (!_isRevert)
                        {
                            CaptureControl.Init(player);
                        }
                    }

                    // Unless Uniform is forced, a frame larger than the control in either
                    // dimension is scaled down with Uniform, for example 1920x1080 in a 1280x720
                    // control. A frame that fits is shown at native size with None, except that
                    // the first fitting frame switches to Uniform and latches the force flag.
                    // After SetBorderHeight clears the flag, fitting frames stay at native size
                    // because the latch is already set.
                    if (!_forceBigPlayerUniform)
                    {
                        //宽度高度超出显示范围
                        if (e.Width > ActualWidth || e.Height > ActualHeight)
                        {
                            BigPlayer.Stretch = Stretch.Uniform;
                        }
                        else
                        {
                            BigPlayer.Stretch = Stretch.None;

                            //第一次铺满可用空间
                            if (!_bigImageSizeInitialized)
                            {
                                _bigImageSizeInitialized = true;
                                _forceBigPlayerUniform = true;
                                BigPlayer.Stretch = Stretch.Uniform;
                            }
                        }
                    }


                    // Copies the frame into the back buffer exactly as the small player does and
                    // hides the big loading indicator.
                    if (BigPlayer.Source is WriteableBitmap playerSource)
                    {
                        BigPlayerLoading.Visibility = Visibility.Collapsed;
                        playerSource.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, playerSource.BackBuffer, e.Data.Length);
                            playerSource.AddDirtyRect(new System.Windows.Int32Rect(0, 0, playerSource.PixelWidth, playerSource.PixelHeight));
                        }
                        catch (Exception exception)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {exception}");
                        }
                        finally
                        {
                            playerSource.Unlock();
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// The icon and tooltip set after each toggle name the other mode, the one the next click
        /// will switch to.
        /// </summary>
        private void OnSmallPlayerUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceSmallPlayerUniform = !_forceSmallPlayerUniform;
            if (_forceSmallPlayerUniform)
            {
                SmallPlayer.Stretch = Stretch.Uniform;
                var image = new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute);
                ((Controls.ImageButton)sender).ImageSource = new BitmapImage(image);
                ((Controls.ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeNone");
                return;
            }
            SmallPlayer.Stretch = Stretch.None;
            var image1 = new Uri("pack://application:,,,/Resources/Images/ResizeUniform.png", UriKind.Absolute);
            ((Controls.ImageButton)sender).ImageSource = new BitmapImage(image1);
            ((Controls.ImageButton)sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
        }

        /// <summary>
        /// Before the first camera frame, the width is the stretch fraction of the control's width
        /// with a floor of 100, and the height uses the 0.75 default. After it, the height is also
        /// capped at the control's height minus 50. For example, with a 0.3 fraction and 0.75
        /// ratio, 1000x600 gives 300x225, 1000x200 gives 200x150, and a 300-wide control gives
        /// 100x75. The width floor is checked before the height cap. The border height and stretch
        /// are then recomputed on every resize.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var uc = sender as UserControl;
            if (!_isFirst)
            {

                var width = uc.ActualWidth * _strentchRatio;
                var height = width * _actualRatio;
                if (width < 100)
                {
                    SmallPlayerWidth = 100;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }
                else if (height > ActualHeight - 50)
                {
                    SmallPlayerHeight = ActualHeight - 50;
                    SmallPlayerWidth = SmallPlayerHeight / _actualRatio;
                }
                else
                {
                    SmallPlayerWidth = uc.ActualWidth * _strentchRatio;
                    SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
                }

            }
            else
            {
                SmallPlayerWidth = uc.ActualWidth * _strentchRatio < 100 ? 100 : uc.ActualWidth * _strentchRatio;
                SmallPlayerHeight = SmallPlayerWidth * _actualRatio;
            }
            SetBorderHeight();
        }

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            SmallPlayerArea.Visibility = Visibility.Collapsed;
            // This handler's own OnCameraPositionChanged does nothing for false, so any rewiring
            // is left to the view model.
            _viewModel.OnCameraPositionChanged(false);
            var src = sender as ToggleButton;
            if (src?.IsChecked == true)
            {
                // Unchecks the toggle so the button returns to its normal state after hiding the
                // overlay.
                src.IsChecked = false;
            }
        }

        /// <summary>
        /// The players are cleared, and every handler is detached from the old view model before
        /// the new one is taken. Only the position and live-info handlers are attached here; frame
        /// handlers are attached later by OnCameraPositionChanged and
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
            _viewModel = DataContext as ChatTerminalViewModel;
            if (_viewModel != null)
            {
                _viewModel.CameraPositionChanged += OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving += OnTerminalInfoChangedWhieLiving;
                ShowImageLoading(_viewModel.TerminalInfo);
            }
        }

        /// <summary>
        /// A false position does nothing at all. For true, each path removes a handler before
        /// adding it; removing a handler that is not attached does nothing, so this pattern leaves
        /// exactly one subscription.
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
                        // In IsFenPing mode with both streams live, camera frames are sent through
                        // OnTerminalFrameDataReceived. Since _isRevert is false and the terminal
                        // event is detached, they fill the big player and are not passed to
                        // CaptureControl. The overlay is hidden.
                        if (_viewModel.IsFenPing)
                        {
                            var terminalInfo = _viewModel.TerminalInfo;
                            if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
                            {
                                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                                _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                                SmallPlayerArea.Visibility = Visibility.Collapsed;
                            }
                        }
                        else
                        {
                            // Otherwise camera frames take their own route through
                            // OnCameraFrameDataReceived, and the overlay is shown only when both
                            // streams are live.
                            var terminalInfo = _viewModel.TerminalInfo;
                            if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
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
                        SmallPlayerArea.Visibility = Visibility.Collapsed;
                        if (_viewModel != null)
                        {
                            _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                            _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Exception happened while OnCameraPositionChanged {ex}, view model is null {_viewModel == null}");
            }


        }

        /// <summary>
        /// Clears both players so the next frames rebuild their bitmaps, then resets the loading
        /// indicators from the new terminal info.
        /// </summary>
        private void OnTerminalInfoChangedWhieLiving(object sender, TerminalInfo e)
        {
            SetPlayerCanvasSoureToNull();
            ShowImageLoading(e);
        }

        /// <summary>
        /// The screen-state handler is called immediately with the current state, so the layout and
        /// frame wiring are correct before any change event fires. The window's Closing event is
        /// attached so teardown also happens when the window closes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            BigPlayer.SizeChanged += BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged += OnTerminalLiveScreenStateChanged;
            OnTerminalLiveScreenStateChanged(this, _remoteDiagnosisManager.TerminalScreenState);
            Window.GetWindow(this).Closing += ChatLiveAppointmentBigTerminalVideoView_Closing;
        }

        /// <summary>
        /// Mirrors UserControl_Unloaded but also clears both player sources; CaptureControl is not
        /// released here.
        /// </summary>
        private void ChatLiveAppointmentBigTerminalVideoView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BigPlayer.SizeChanged -= BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;
            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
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
        }

        private void OnTerminalLiveScreenStateChanged(object sender, TerminalScreenState e)
        {
            // Any recording in progress is stopped before the layout and frame routing change.
            if (RemoteDiagnosisStoreManager.Instance.IsRecording)
            {
                RemoteDiagnosisStoreManager.Instance.StopRecord(true);
            }

            var allScreens = System.Windows.Forms.Screen.AllScreens;
            // In Single state the drawing controls return, the players are cleared and routing is
            // not reverted. An appointment view model is asked to reposition the camera, with true
            // in IsFenPing mode and false otherwise, while other view models just show the
            // overlay.
            if (e == TerminalScreenState.Single)
            {
                Dispatcher.Invoke(() =>
                {
                    ControlPanel.Visibility = Visibility.Visible;
                    BigPlayerBoard.Visibility = Visibility.Visible;
                });
                SetPlayerCanvasSoureToNull();
                _isRevert = false;
                var liveInfo = _viewModel.TerminalInfo;
                if (liveInfo != null && liveInfo.TerminalLiveEnabled && liveInfo.CameraLiveEnabled)
                {
                    Dispatcher.Invoke(() =>
                    {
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
                // The remove-then-add leaves exactly one terminal subscription and detaches the
                // camera from the terminal handler that the multi-screen path may have attached.
                Visibility = Visibility.Visible;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
            }
            else
            {
                Logger.WriteLineInfo($"ChatLiveAppointmentBigTerminalVideoView  AllScreenNumber{allScreens.Count()}");
                // With fewer than two screens a non-Single state changes nothing.
                if (allScreens.Count() >= 2)
                {
                    // Terminal frames are detached and routing is reverted before the view model
                    // is asked to move the camera, so camera frames arriving meanwhile go to the
                    // big player.
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                    _isRevert = true;
                    if ((DataContext as ChatTerminalViewModel)?.IsAppointment == true)
                    {
                        (DataContext as ChatTerminalViewModel)?.OnCameraPositionChanged(true);
                    }
                    Dispatcher.Invoke(() =>
                    {

            // When both streams are live, camera frames are routed through the terminal handler
            // unreverted, so they appear in the big player stretched Uniform. Otherwise the whole
            // control is hidden.
            var terminalInfoModel = _viewModel.TerminalInfo;
            if (terminalInfoModel != null && terminalInfoModel.TerminalLiveEnabled && terminalInfoModel.CameraLiveEnabled)
                        {
                            _isRevert = false;
                            _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                            _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                            _viewModel.CameraFrameDataReceived += OnTerminalFrameDataReceived;
                            BigPlayer.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Visibility = Visibility.Hidden;
                        }
                        BigPlayer.Source = null;
                        ControlPanel.Visibility = Visibility.Collapsed;
                        BigPlayerBoard.Visibility = Visibility.Collapsed;
                        BigPlayerLoading.Visibility = Visibility.Visible;
                        SmallPlayerLoading.Visibility = Visibility.Collapsed;

                        BigPlayer.Stretch = Stretch.Uniform;
                        _forceBigPlayerUniform = true;
                        SmallPlayerArea.Visibility = Visibility.Collapsed;
                    });
                }
            }
        }

        /// <summary>
        /// Detaches every handler attached by this control and releases CaptureControl; the player
        /// sources are not cleared here.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            BigPlayer.SizeChanged -= BigPlayer_SizeChanged;
            _remoteDiagnosisManager.TerminalLiveScreenStateChanged -= OnTerminalLiveScreenStateChanged;

            if (_viewModel != null)
            {
                _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnTerminalFrameDataReceived;
                _viewModel.CameraFrameDataReceived -= OnCameraFrameDataReceived;
                _viewModel.CameraPositionChanged -= OnCameraPositionChanged;
                _viewModel.TerminalInfoChangedWhileLiving -= OnTerminalInfoChangedWhieLiving;
            }
            CaptureControl.UnInit();
        }

        /// <summary>
        /// Each of these three tool buttons only sets MyBoard.EditType and keeps no state in this
        /// control.
        /// </summary>
        private void LineSegmentButton_Click(object sender, RoutedEventArgs e)
        {
            MyBoard.EditType = Controls.BoardEditType.Line;
        }

        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            MyBoard.EditType = Controls.BoardEditType.Ink;
        }

        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            MyBoard.EditType = Controls.BoardEditType.Erase;
        }

        /// <summary>
        /// 右边小窗口左下角改变窗口大小
        /// </summary>
        private void thbLeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // This thumb is visible while the overlay sits on the right, so dragging left, a
            // negative HorizontalChange, widens it. Here newSmallHeight holds the proposed width
            // and newSmallWidth the matching height. The limits are the grid's size minus 50 on
            // each side. If the height would reach its limit, whichever limit binds first sets the
            // size: with bounds 1000x600 and ratio 0.75, a proposed width of 900 becomes 800x600.
            // Otherwise the width is capped at its bound or raised to at least 100.
            try
            {
                if (sender is Thumb thumb)
                {
                    var modefWidth = 0.0;
                    var newSmallHeight = SmallPlayer.Width - e.HorizontalChange;
                    var newSmallWidth = GetHeight(newSmallHeight);
                    var topWidth = mTopLevelGrid.ActualWidth - 50;
                    var topHeight = mTopLevelGrid.ActualHeight - 50;

                    var isWidthMax = newSmallHeight >= topWidth;//小窗口宽度是否达到最大值
                    if (newSmallWidth >= topHeight)//如果小窗口的高度超出，则选择主窗口的高度最大值
                    {
                        if (GetWidth(topHeight) > topWidth)//如果这个移动中产生的高度(主窗口高度作为小窗口高度)比宽度大
                        {
                            SmallPlayerWidth = topWidth;//使用宽度做为小窗口的宽度
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);//设置小窗口的高度
                        }
                        else
                        {
                            SmallPlayerHeight = topHeight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }

                    if (isWidthMax)//如果小窗口的宽度超出，则选择主窗口宽度最大值
                    {
                        SmallPlayerWidth = topWidth;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        return;
                    }

                    if (newSmallHeight < 100)
                    {
                        modefWidth = 100;
                    }
                    else
                    {
                        modefWidth = newSmallHeight;
                    }

                    SmallPlayerWidth = modefWidth;
                    SmallPlayerHeight = GetHeight(modefWidth);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveAppointmentBigTerminalVideoView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// 右边小窗口底边改变窗口大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void thbBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging the bottom edge sizes by height. newSmallWidth holds the proposed height
            // and newSmallHeight the width derived from it; with ratio 0.75, a height of 300
            // dragged down 30 gives 330 high and 440 wide. The clamping then follows the same
            // order as the corner thumbs, with the 100 floor applied to the width.
            try
            {
                if (sender is Thumb thumb)
                {
                    var modefWidth = 0.0;
                    var newSmallWidth = SmallPlayer.Height + e.VerticalChange;
                    var newSmallHeight = GetWidth(newSmallWidth);
                    var topWidth = mTopLevelGrid.ActualWidth - 50;
                    var topHeight = mTopLevelGrid.ActualHeight - 50;

                    var isWidthMax = newSmallHeight >= topWidth;//小窗口宽度是否达到最大值
                    if (newSmallWidth >= topHeight)//如果小窗口的高度超出，则选择主窗口的高度最大值
                    {
                        if (GetWidth(topHeight) > topWidth)//如果这个移动中产生的高度(主窗口高度作为小窗口高度)比宽度大
                        {
                            SmallPlayerWidth = topWidth;//使用宽度做为小窗口的宽度
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);//设置小窗口的高度
                        }
                        else
                        {
                            SmallPlayerHeight = topHeight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }

                    if (isWidthMax)//如果小窗口的宽度超出，则选择主窗口宽度最大值
                    {
                        SmallPlayerWidth = topWidth;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        return;
                    }

                    if (newSmallHeight < 100)
                    {
                        modefWidth = 100;
                    }
                    else
                    {
                        modefWidth = newSmallHeight;
                    }

                    SmallPlayerWidth = modefWidth;
                    SmallPlayerHeight = GetHeight(modefWidth);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch ChatLiveAppointmentBigTerminalVideoView SmallPlayer Fail: " + ex);
            }
        }

        /// <summary>
        /// 根据ratio获取高度
        /// </summary>
        /// <param name="width">宽度值</param>
        /// <returns></returns>
        private double GetHeight(double width)
        {
            // Negative widths map to 0; with ratio 0.75, a width of 400 gives 300.
            return width < 0d ? 0 : width * _actualRatio;
        }

        /// <summary>
        /// 根据ratio获取宽度
        /// </summary>
        /// <param name="height">高度值</param>
        private double GetWidth(double height)
        {
            // Negative heights map to 0; with ratio 0.75, a height of 300 gives 400. The ratio is
            // never zero because it only comes from frames with nonzero height.
            return height < 0d ? 0 : height / _actualRatio;
        }


        private void HideThumb()
        {
            thbLeft.Visibility = Visibility.Hidden;
            thbLeftBottom.Visibility = Visibility.Hidden;
            thbBottom.Visibility = Visibility.Hidden;
        }
        private void ShowThumb()
        {
            thbLeft.Visibility = Visibility.Visible;
            thbLeftBottom.Visibility = Visibility.Visible;
            thbBottom.Visibility = Visibility.Visible;
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (sender is Thumb thumb)
            {
                // Stores the dragged width as a fraction of the control's width, for example 400
                // out of 1600 gives 0.25, so later resizes of the control keep the user's
                // proportion.
                _strentchRatio = SmallPlayerWidth / ActualWidth;
            }
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            SetPlayerCanvasSoureToNull();
            _viewModel = DataContext as ChatTerminalViewModel;
            if (_viewModel != null)
            {
                // The refresh call runs on a thread-pool task so the UI thread is not blocked;
                // ShowImageLoading moves its own work back onto the dispatcher.
                System.Threading.Tasks.Task.Run(() =>
                {
                    var terminalInfo = _viewModel.RefreshTerminalLive(true);
                    ShowImageLoading(terminalInfo);
                });
            }

        }

        /// <summary>
        /// With both streams live, both loading indicators are shown. With null info or either
        /// stream disabled, the overlay is collapsed and only the big indicator is shown.
        /// </summary>
        private void ShowImageLoading(TerminalInfo terminalInfo)
        {
            if (terminalInfo != null && terminalInfo.TerminalLiveEnabled && terminalInfo.CameraLiveEnabled)
            {
                Dispatcher.Invoke(() =>
                {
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
        /// 右边小窗口右下角改变窗口大小
        /// </summary>
        private void thbRightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // This thumb is visible while the overlay sits on the left, so dragging right widens
            // it. The proposed width and its derived height are clamped in the same order as the
            // other thumbs: the height limit first, then the width limit, then the 100-pixel
            // floor.
            try
            {
                if (sender is Thumb thumb)
                {
                    var modefWidth = 0.0;
                    var newSmallWidth = SmallPlayer.Width + e.HorizontalChange;
                    var newSmallHeight = GetHeight(newSmallWidth);
                    var topWidth = mTopLevelGrid.ActualWidth - 50;
                    var topHeight = mTopLevelGrid.ActualHeight - 50;

                    var isWidthMax = newSmallWidth >= topWidth;//小窗口宽度是否达到最大值
                    if (newSmallHeight >= topHeight)//如果小窗口的高度超出，则选择主窗口的高度最大值
                    {
                        if (GetWidth(topHeight) > topWidth)//如果这个移动中产生的高度(主窗口高度作为小窗口高度)比宽度大
                        {
                            SmallPlayerWidth = topWidth;//使用宽度做为小窗口的宽度
                            SmallPlayerHeight = GetHeight(SmallPlayerWidth);//设置小窗口的高度
                        }
                        else
                        {
                            SmallPlayerHeight = topHeight;
                            SmallPlayerWidth = GetWidth(SmallPlayerHeight);
                        }
                        return;
                    }

                    if (isWidthMax)//如果小窗口的宽度超出，则选择主窗口宽度最大值
                    {
                        SmallPlayerWidth = topWidth;
                        SmallPlayerHeight = GetHeight(SmallPlayerWidth);
                        return;
                    }

                    if (newSmallWidth < 100)
                    {
                        modefWidth = 100;
                    }
                    else
                    {
                        modefWidth = newSmallWidth;
                    }

                    SmallPlayerWidth = modefWidth;
                    SmallPlayerHeight = GetHeight(modefWidth);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Stretch UsDualChannelPlayerView SmallPlayer Fail: " + ex);
            }
        }
    }
}
