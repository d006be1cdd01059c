/*
 * Shows a member's live preview frames while the IsLive dependency property is true. Turning
 * IsLive on takes the ChatTalkingMemberViewModel from DataContext at that moment and subscribes to
 * its PreviewImageReceived event. Turning it off unsubscribes, and both directions clear the
 * image. Frames are queued to the UI thread and drawn into a WriteableBitmap under a lock shared
 * with the clearing code.
 */
using System;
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
    /// ChatLiveMemberPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatLiveMemberPlayerView : UserControl
    {
        /// <summary>
        /// Defaults to false, so no frames are shown until IsLive is set; every change calls
        /// IsLiveChanged.
        /// </summary>
        public static readonly DependencyProperty IsLiveProperty =
            DependencyProperty.Register(
                "IsLive", typeof(bool),
                typeof(ChatLiveMemberPlayerView),
            new PropertyMetadata(false, OnIsLivePropertyChangedCallback));
        private ChatTalkingMemberViewModel _viewModel;
        private Int32Rect _dirtyRect;
        private readonly object _playcanvas = new object();

        public ChatLiveMemberPlayerView()
        {
            InitializeComponent();
        }

        public bool IsLive
        {
            get { return (bool)GetValue(IsLiveProperty); }
            set { SetValue(IsLiveProperty, value); }
        }

        private void ClearLiveImage()
        {
            this.Dispatcher?.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    PlayerCanvas.Source = null;
                }
            });
        }

        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as ChatLiveMemberPlayerView)?.IsLiveChanged();
        }

        /// <summary>
        /// DataContext changes while IsLive stays true do not move the subscription; only toggling
        /// IsLive rereads the view model.
        /// </summary>
        public void IsLiveChanged()
        {
            if (IsLive)
            {
                _viewModel = DataContext as ChatTalkingMemberViewModel;

                if (_viewModel != null)
                {
                    // Removing before adding keeps a single handler if IsLive is set true again on
                    // the same view model.
                    _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
                    _viewModel.PreviewImageReceived += OnPreviewImageReceived;
                }
            }
            else if (_viewModel != null)
            {
                // The stored view model stays assigned after unsubscribing; IsLive being false is
                // what stops already queued frames from drawing.
                _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
            }

            ClearLiveImage();
        }

        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            this.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    try
                    {
                        // Checked when the queued work runs, so frames queued before IsLive turned
                        // false are discarded.
                        if (_viewModel != null && IsLive)
                        {
                            if (e.Data == null)
                            {
                                return;
                            }

                            // Multiplication binds tighter than the shift, so this is width times
                            // height times 4. Longer data is rejected, and shorter data is copied
                            // only as far as it goes.
                            var pexelLenth = e.Width * e.Height << 2;
                            if (pexelLenth < e.Data.Length)
                            {
                                Logger.WriteLineError($"Chat video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{pexelLenth}");
                                return;
                            }

                            // The bitmap is replaced only when missing or when the frame size
                            // changed, and the dirty rect is recorded with it to cover the whole
                            // image.
                            if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > double.Epsilon ||
                                Math.Abs(PlayerCanvas.Source.Height - e.Height) > double.Epsilon)
                            {
                                PlayerCanvas.Source = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                                _dirtyRect = new Int32Rect(0, 0, e.Width, e.Height);
                            }

                            var writeableBitmap = PlayerCanvas.Source as WriteableBitmap;
                            if (writeableBitmap != null)
                            {
                                // The inner catch handles copy failures and always unlocks; the
                                // outer catch covers the rest, such as bitmap creation.
                                writeableBitmap.Lock();
                                try
                                {
                                    System.Runtime.InteropServices.Marshal.Copy(e.Data, 0, writeableBitmap.BackBuffer, e.Data.Length);
                                    writeableBitmap.AddDirtyRect(_dirtyRect);
                                }
                                catch (Exception exception)
                                {
                                    Logger.WriteLineError($"ChatLiveMemberPlayerView FrameReceived error: {exception}");
                                }
                                finally
                                {
                                    writeableBitmap.Unlock();
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.WriteLineError($"ChatLiveMemberPlayerView FrameReceived error: {exception}");
                    }
                }
            }));
        }
    }
}
