/*
 * Shows a teacher or guest course preview by copying raw video frames into a bitmap on the UI
 * thread. When the data context changes, the control detaches from the old teacher or guest view
 * model and attaches to the new one, choosing the small or big preview event by IsSmallView. Each
 * frame is marshalled to the dispatcher, checked against the bitmap's byte size, and written into
 * a WriteableBitmap that is rebuilt whenever the frame size changes. When the control becomes
 * hidden the image source is cleared, so the next frame creates a new bitmap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
// using Alsaren.IUS.Common.Utilities.Extensions; (declared by no version; nothing used from it)
using Alsaren.Models.Base;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TeacherPreviewView.xaml 的交互逻辑
    /// </summary>
    public partial class TeacherPreviewView : UserControl
    {

        /// <summary>
        /// Picks which preview event is subscribed. It must be set before the data context arrives
        /// and left unchanged afterwards; otherwise the unsubscribe targets a different event than
        /// the one that was joined.
        /// </summary>
        public bool IsSmallView { get; set; }

        /// <summary>
        /// The data context is tested against both the teacher and the guest view model type, and
        /// each match is wired separately.
        /// </summary>
        private TeacherCourseLivePageViewModel _viewModel;
        private GuestCourseLivePageViewModel _viewModel2;
        /// <summary>
        /// Shared by frame rendering and source clearing, so a clear cannot interleave with a
        /// bitmap write.
        /// </summary>
        private readonly Object _playcanvas = new Object();
        public TeacherPreviewView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                if (IsSmallView)
                {
                    _viewModel.SmallPreviewImageReceived -= OnPreviewImageReceived;
                }
                else
                {
                    _viewModel.BigPreviewImageReceived -= OnPreviewImageReceived;
                }
            }
            _viewModel = DataContext as TeacherCourseLivePageViewModel;
            if (_viewModel != null)
            {
                if (IsSmallView)
                {
                    _viewModel.SmallPreviewImageReceived += OnPreviewImageReceived;
                }
                else
                {
                    _viewModel.BigPreviewImageReceived += OnPreviewImageReceived;
                }
            }

            if (_viewModel2 != null)
            {
                if (IsSmallView)
                {
                    _viewModel2.SmallPreviewImageReceived -= OnPreviewImageReceived;
                }
                else
                {
                    _viewModel2.BigPreviewImageReceived -= OnPreviewImageReceived;
                }
            }
            _viewModel2 = DataContext as GuestCourseLivePageViewModel;
            if (_viewModel2 != null)
            {
                if (IsSmallView)
                {
                    _viewModel2.SmallPreviewImageReceived += OnPreviewImageReceived;
                }
                else
                {
                    _viewModel2.BigPreviewImageReceived += OnPreviewImageReceived;
                }
            }
        }

        private void OnScreenPreviewImageReceived(object sender, VideoFrameData e)
        {

           
        }
        /// <summary>
        /// Each frame is queued to the dispatcher at normal priority, so it is drawn on the UI
        /// thread in the order the frames arrived.
        /// </summary>
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    try
                    {
                        // Frames that are empty or have no size are dropped; this return leaves
                        // only the queued lambda.
                        if (e.Data == null || e.Width == 0 || e.Height == 0)
                        {
                            return;
                        }

                        // Bgr32 uses 4 bytes per pixel, so a 1280x720 frame gives 3,686,400 bytes.
                        // Data longer than this would overrun the back buffer and is rejected.
                        // Shorter data is accepted, and only its own length is copied.
                        int totalBytes = e.Width * e.Height * 4;
                        if (totalBytes < e.Data.Length)
                        {
                            Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{totalBytes}");
                            return;
                        }

                        // Reuses the existing bitmap while the frame size matches and allocates a
                        // new one only on a size change or after the source was cleared.
                        if (PlayerCanvas.Source == null ||
                            (Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0) ||
                             (Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0))
                        {
                            PlayerCanvas.Source = null;
                            WriteableBitmap bitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            PlayerCanvas.Source = bitmap;
                        }
                        if (PlayerCanvas.Source is WriteableBitmap bitmap2)
                        {
                            // The back buffer may only be written between Lock and Unlock; the
                            // finally block unlocks even if the copy throws.
                            bitmap2.Lock();
                            try
                            {
                                // Copy the image data to the buffer.
                                System.Runtime.InteropServices.Marshal.Copy(e.Data, 0, bitmap2.BackBuffer, e.Data.Length);

                                // Specify the area of the bitmap that changed.
                                bitmap2.AddDirtyRect(
                                    new Int32Rect(0, 0, bitmap2.PixelWidth, bitmap2.PixelHeight));
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                            }
                            finally
                            {
                                // Release the back buffer and make it available for display.
                                bitmap2.Unlock();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"PlayerView FrameReceived error: {ex}");
                    }
                }
            }));
        }

        /// <summary>
        /// Clears the image on the dispatcher under the same lock that frame rendering uses.
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(() =>
            {

                lock (_playcanvas)
                {
                    PlayerCanvas.Source = null;
                }
            });
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Releasing the bitmap when the control is hidden means the first frame after it is
            // shown again builds a fresh bitmap.
            if (!(bool)e.NewValue)
            {
                SetPlayerCanvasSoureToNull();
            }
        }
    }
}
