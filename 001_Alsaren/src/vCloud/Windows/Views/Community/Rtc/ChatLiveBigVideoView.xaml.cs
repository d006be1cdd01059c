/*
 * Renders a talking member's preview frames in one Image, following whichever
 * ChatTalkingMemberViewModel is the DataContext. Each frame is size-checked on the raising thread,
 * then queued to the UI thread, where RefreshImage copies it into a reused WriteableBitmap. A
 * version counter, bumped on every context change, discards frames that were queued for the
 * previous view model.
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
    public partial class ChatLiveBigVideoView : UserControl
    {
        private readonly Action<VideoFrameData> _refreshImage;
        private Int32Rect _rect;
        private WriteableBitmap _writeableBitmap;
        private ChatTalkingMemberViewModel _viewModel;
        private int _contextVersion;

        public ChatLiveBigVideoView()
        {
            InitializeComponent();
            // The method group is turned into a delegate once here rather than on every frame.
            _refreshImage = RefreshImage;
        }
        /// <summary>
        /// Unhooks the old view model, bumps the version and clears the image before hooking the
        /// new one, so frames from the old view model are no longer drawn.
        /// </summary>
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
            }

            _contextVersion++;
            ClearLiveImage();

            _viewModel = DataContext as ChatTalkingMemberViewModel;

            if (_viewModel != null)
            {
                _viewModel.PreviewImageReceived += OnPreviewImageReceived;
            }
        }
        private void ClearLiveImage()
        {
            // Invoke runs synchronously, so the image is already empty when this returns.
            this.Dispatcher?.Invoke(() =>
            {
                PlayerCanvas.Source = null;
            });
        }
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            if (e.Data == null)
            {
                return;
            }

            // Shifting left by 2 multiplies by 4 bytes per Bgr32 pixel. A 1280x720 frame must be
            // exactly 3,686,400 bytes; zero dimensions or any other length are logged and dropped.
            int bitmapSouceLength = (e.Width * e.Height) << 2;
            if (bitmapSouceLength == 0 || bitmapSouceLength != e.Data.Length)
            {
                Logger.WriteLineError($"Chat video data is error: data size {e.Data.Length} is different from bitmapsouce size:{bitmapSouceLength}");
                return;
            }

            // Frames queued before a data context change are dropped when they run.
            int version = _contextVersion;
            this.Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (version == _contextVersion)
                {
                    _refreshImage(e);
                }
            }));
        }

        private void RefreshImage(VideoFrameData e)
        {
            try
            {
                // The bitmap is reused across frames and replaced only when the pixel size
                // changes. The dirty rect keeps X and Y at zero and tracks the full size.
                if (_writeableBitmap == null || _writeableBitmap.PixelWidth != e.Width || _writeableBitmap.PixelHeight != e.Height)
                {
                    _writeableBitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                    _rect.Width = e.Width;
                    _rect.Height = e.Height;
                }

                // Reassigning only on change avoids touching the Image source on every frame.
                if (PlayerCanvas.Source != _writeableBitmap)
                {
                    PlayerCanvas.Source = _writeableBitmap;
                }

                try
                {
                    _writeableBitmap.Lock();
                    System.Runtime.InteropServices.Marshal.Copy(e.Data, 0, _writeableBitmap.BackBuffer, e.Data.Length);
                    _writeableBitmap.AddDirtyRect(_rect);
                }
                finally
                {
                    _writeableBitmap.Unlock();
                }
            }
            catch (Exception exception)
            {
                // Any failure, including bitmap creation, is logged rather than thrown onto the
                // dispatcher.
                Logger.WriteLineError($"ChatLiveMemberPlayerView FrameReceived error: {exception}");
            }
        }
    }
}
