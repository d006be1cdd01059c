/*
 * Shows a technician's live terminal video full size in a window, with a drawing board laid over
 * it. Frames arrive through the current view model's TerminalFrameDataReceived event, which is
 * hooked after each view model change and unhooked before the next. Each frame goes to
 * CaptureControl and is then queued to the UI thread, where it is copied into the WriteableBitmap
 * shown by TerminalVideoPlay. That bitmap is rebuilt and handed to CaptureControl whenever the
 * frame size changes, and CaptureControl is released after the window closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using vCloud.Windows.Views.Controls;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
//using Alsaren.vCloud.Common.Client.ViewModels.Interfaces.Pacs;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// ChatLiveBigTerminalVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChatLiveBigTerminalVideoWindow : BaseWindow
    {
        private UsDualChannelPlayerViewModel _viewModel;
        private readonly object _playcanvas = new object();
        private readonly IClientConfigurationManager _configManager;

        public ChatLiveBigTerminalVideoWindow()
        {
            InitializeComponent();
            _configManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;
            // Keeps the drawing board the same size as the rendered video, so the board covers
            // exactly the area the video occupies.
            TerminalVideoPlay.SizeChanged += TerminalVideoPlay_SizeChanged;
        }

        private void TerminalVideoPlay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BigPlayerBoard.Width = TerminalVideoPlay.ActualWidth;
            BigPlayerBoard.Height = TerminalVideoPlay.ActualHeight;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Only a ChatTableUltrasoundVideoViewModel context is closed here; any other
            // DataContext is left alone.
            if (DataContext is ChatTableUltrasoundVideoViewModel vm)
            {
                vm.Close();
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Pairs with the CaptureControl.Init call made whenever a new bitmap is created for
            // the video.
            CaptureControl.UnInit();
            base.OnClosed(e);
        }

        #region 技师大画面显示-设置在第二屏幕显示

        /// <summary>
        /// Positions and shows the window only when more than one screen exists: it takes the
        /// primary screen, moves to the top of its working area's left edge and calls Show. With a
        /// single screen, nothing here shows the window.
        /// </summary>
        protected override void DoShow()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            var targetScreen = screens.FirstOrDefault();
            if (screens.Length > 1)
            {
                targetScreen = screens.Where(r => r.Primary == true).OrderBy(r => r.Bounds.X).ToList()[0];
                Top = 0;
                Left = targetScreen.WorkingArea.Left;
                Show();
            }
        }

        #region 技师大窗口视频显示（实时视频、滤镜使用不同的图片刷新方式）

        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            // The capture control gets every frame on the raising thread, before the frame is
            // queued for display.
            CaptureControl.AddFrameData(e);
            HandleBigImageData(e);
        }

        private void HandleBigImageData(VideoFrameData e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    // Frames with no bytes or a zero dimension are logged and skipped.
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length},data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }

                    // Bgr32 uses 4 bytes per pixel, so a 640x480 frame allows at most 1,228,800
                    // bytes. Longer data would overrun the back buffer and is rejected, while
                    // shorter data is copied only as far as it goes.
                    var pexelLenth = e.Width * e.Height * 4;
                    if (pexelLenth < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{pexelLenth}");
                        return;
                    }

                    // A new bitmap is made when there is none yet or the frame size differs from
                    // the current source. Otherwise the same bitmap is reused for each frame.
                    if (TerminalVideoPlay.Source == null || Math.Abs(TerminalVideoPlay.Source.Width - e.Width) > Double.Epsilon ||
                        Math.Abs(TerminalVideoPlay.Source.Height - e.Height) > Double.Epsilon)
                    {
                        TerminalVideoPlay.Source = null;
                        var wb = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                        TerminalVideoPlay.Source = wb;
                        CaptureControl.Init(wb); //截帧功能
                    }

                    var playingImg = TerminalVideoPlay.Source as WriteableBitmap;
                    if (playingImg != null)
                    {
                        // The loading indicator, shown on each view model change, is hidden by the
                        // first frame that gets this far.
                        BigPlayerLoading.Visibility = Visibility.Collapsed;
                        // Lock gives access to the back buffer, and the finally block unlocks even
                        // after a failed copy. The whole-image dirty rect makes WPF redraw the
                        // full frame.
                        playingImg.Lock();
                        try
                        {
                            System.Runtime.InteropServices.Marshal.Copy(e.Data, 0, playingImg.BackBuffer, e.Data.Length);
                            playingImg.AddDirtyRect(new Int32Rect(0, 0, playingImg.PixelWidth, playingImg.PixelHeight));
                        }
                        catch (Exception exception)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {exception}");
                        }
                        finally
                        {
                            playingImg.Unlock();
                        }
                    }
                }
            }));
        }

        #endregion 技师大窗口视频显示（实时视频、滤镜使用不同的图片刷新方式）

        #endregion 技师大画面显示-设置在第二屏幕显示

        #region 事件处理

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();

            if (DataContext is ChatTableUltrasoundVideoViewModel vm)
            {
                BigPlayerLoading.Visibility = Visibility.Visible;
                // Paired with the removal in OnViewModelChanging, so handlers do not pile up
                // across view model swaps.
                vm.CurrentViewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
            }
        }

        protected override void OnViewModelChanging()
        {
            base.OnViewModelChanging();

            if (DataContext is ChatTableUltrasoundVideoViewModel vm)
            {
                vm.CurrentViewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
            }
        }

        private void LineSegmentButton_Click(object sender, RoutedEventArgs e)
        {
            // The toolbar buttons only set the board's edit mode: straight lines, freehand ink or
            // erasing.
            MyBoard.EditType = BoardEditType.Line;
        }

        private void BrushButton_Click(object sender, RoutedEventArgs e)
        {
            MyBoard.EditType = BoardEditType.Ink;
        }

        private void EraserButton_Click(object sender, RoutedEventArgs e)
        {
            MyBoard.EditType = BoardEditType.Erase;
        }

        #endregion 事件处理
    }
}
