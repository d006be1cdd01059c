/*
 * Shows live video frames from the view model's PreviewImageReceived event in PlayerCanvas. The
 * IsLive dependency property controls whether this view is subscribed to that event, and every
 * change of IsLive clears the picture. Each frame is passed to the UI dispatcher and drawn under
 * the _playcanvas lock into a Bgr32 WriteableBitmap. The bitmap is rebuilt only when the frame
 * size changes. ClearLiveImage takes the same lock, so clearing and drawing never overlap.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Community.Rtc
{
    /// <summary>
    /// 添加聊天成员窗口
    /// </summary>
    public partial class AddChatMemberView
    {
        /// <summary>
        /// 数据上下文
        /// </summary>
        private ChatTalkingMemberViewModel _viewModel;

        /// <summary>
        /// 脏区域
        /// </summary>
        private Int32Rect _dirtyRect;

        /// <summary>
        /// 添加聊天成员窗口
        /// </summary>
        public AddChatMemberView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 实时通讯返回标志
        /// </summary>
        public static readonly DependencyProperty IsLiveProperty = DependencyProperty.Register("IsLive", typeof(bool), typeof(AddChatMemberView), new PropertyMetadata(false, OnIsLivePropertyChangedCallback));

        /// <summary>
        /// 实时通讯返回标志
        /// </summary>
        public bool IsLive
        {
            get => (bool)GetValue(IsLiveProperty);
            set => SetValue(IsLiveProperty, value);
        }

        /// <summary>
        /// 清除帧图像数据
        /// </summary>
        private void ClearLiveImage()
        {
            Dispatcher?.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    PlayerCanvas.Source = null;
                }
            });
        }

        /// <summary>
        /// The view model is read from DataContext only when IsLive turns true. If DataContext is
        /// not a ChatTalkingMemberViewModel at that moment, nothing is subscribed and no frames are
        /// drawn.
        /// </summary>
        public void IsLiveChanged()
        {
            if (IsLive)
            {
                _viewModel = DataContext as ChatTalkingMemberViewModel;

                if (_viewModel != null)
                {
                    // Removing the handler before adding it keeps a repeated true value from
                    // attaching it twice, which would draw each frame twice.
                    _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
                    _viewModel.PreviewImageReceived += OnPreviewImageReceived;
                }
            }
            else
            {
                // Detaches from the view model captured earlier. _viewModel keeps that reference
                // after detaching.
                if (_viewModel != null)
                {
                    _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
                }
            }
            // Runs for both true and false, so a stale last frame is never left on screen.
            ClearLiveImage();
        }

        /// <summary>
        /// Dependency property callbacks are static, so this passes the change to the owning
        /// instance.
        /// </summary>
        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as AddChatMemberView)?.IsLiveChanged();
        }

        private readonly object _playcanvas = new object();

        /// <summary>
        /// 视频数据显示
        /// </summary>
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            // The event may be raised off the UI thread, so drawing is queued on the dispatcher
            // without blocking the sender.
            Dispatcher?.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                lock (_playcanvas)
                {
                    try
                    {
                        // Checked again inside the queued work because frames queued before IsLive
                        // went false can still run.
                        if (_viewModel != null && IsLive)
                        {
                            if (e.Data == null)
                            {
                                return;
                            }

                            // Despite its name, this is the full frame size in bytes at 4 bytes
                            // per Bgr32 pixel. For example, 640×480 gives 1,228,800. Data longer
                            // than this is rejected, and shorter data is copied as is.
                            int cbStride = (e.Width * e.Height) << 2;
                            if (cbStride < e.Data.Length)
                            {
                                Logger.WriteLineError($"Chat video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{cbStride}");
                                return;
                            }

                            // At 96 DPI, Source.Width and Height equal the pixel size, so any
                            // change in frame dimensions rebuilds the bitmap.
                            if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0 ||
                                Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                            {
                                PlayerCanvas.Source = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32,
                                    null);
                                // The dirty rectangle covers the whole frame and is reused until
                                // the size changes.
                                _dirtyRect = new Int32Rect(0, 0, e.Width, e.Height);
                            }

                            if (PlayerCanvas.Source is WriteableBitmap targetBitmap)
                            {
                                // The back buffer may only be written between Lock and Unlock.
                                // Unlock in finally publishes the dirty area even if the copy
                                // fails.
                                targetBitmap.Lock();
                                try
                                {
                                    // Copies raw bytes to the start of the back buffer, so the
                                    // rows must already be packed in the bitmap's layout.
                                    Marshal.Copy(e.Data, 0, targetBitmap.BackBuffer, e.Data.Length);
                                    targetBitmap.AddDirtyRect(_dirtyRect);
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLineError($"ChatLiveMemberPlayerView FrameReceived error: {ex}");
                                }
                                finally
                                {
                                    targetBitmap.Unlock();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"ChatLiveMemberPlayerView FrameReceived error: {ex}");
                    }
                }
            }));
        }
    }
}
