/*
 * Draws the teacher's small camera preview by copying each raw frame into a bitmap on the UI
 * thread. Binding a new teacher view model moves the small-preview subscription from the old view
 * model to the new one. Frames are queued to the dispatcher, size-checked, and written into a
 * WriteableBitmap that is recreated when the frame dimensions change. Hiding the control clears
 * the image source, so rendering starts with a new bitmap once it is visible again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
// using Alsaren.IUS.Common.Utilities.Extensions; (declared by no version; nothing used from it)
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TeacherSmallWindowView.xaml 的交互逻辑
    /// </summary>
    public partial class TeacherSmallWindowView : UserControl
    {
        /// <summary>
        /// Only a teacher view model is wired here, and only through its small-preview event.
        /// </summary>
        private TeacherCourseLivePageViewModel _viewModel;
        /// <summary>
        /// Guards the small canvas source for both frame writes and clearing.
        /// </summary>
        private readonly Object _playcanvasSmall = new Object();
        public TeacherSmallWindowView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the previous view model stops frames from an old course from
            // still reaching this control.
            if (_viewModel != null)
            {
                _viewModel.SmallPreviewImageReceived -= OnPreviewImageReceived;
            }
            _viewModel = DataContext as TeacherCourseLivePageViewModel;
            if (_viewModel != null)
            {
                _viewModel.SmallPreviewImageReceived += OnPreviewImageReceived;
            }
        }

        private void OnScreenPreviewImageReceived(object sender, VideoFrameData e)
        {
        }
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {

            // Frame events are handled asynchronously on the dispatcher, because the bitmap and
            // Image control belong to the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvasSmall)
                {
                    try
                    {
                        // A frame with no data, zero width or zero height is skipped without
                        // touching the current image.
                        if (e.Data == null || e.Width == 0 || e.Height == 0)
                        {
                            return;
                        }

                        // At 4 bytes per Bgr32 pixel, a 640x360 frame needs 921,600 bytes. Larger
                        // data is logged and dropped because it would not fit in the back buffer.
                        int totalBytes = e.Width * e.Height * 4;
                        if (totalBytes < e.Data.Length)
                        {
                            Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{totalBytes}");
                            return;
                        }

                        // The bitmap is rebuilt only when there is none yet or the incoming width
                        // or height differs.
                        if (PlayerCanvasSmall.Source == null ||
                            (Math.Abs(PlayerCanvasSmall.Source.Width - e.Width) > 0) ||
                             (Math.Abs(PlayerCanvasSmall.Source.Height - e.Height) > 0))
                        {
                            PlayerCanvasSmall.Source = null;
                            WriteableBitmap bitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Bgr32, null);
                            PlayerCanvasSmall.Source = bitmap;
                        }
                        if (PlayerCanvasSmall.Source is WriteableBitmap bitmap2)
                        {
                            // The copy and dirty-rectangle marking happen inside Lock/Unlock, and
                            // the whole frame is marked dirty so it redraws in full.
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

        private void SetPlayerCanvasSoureToNull()
        {
            // Runs synchronously on the dispatcher and takes the canvas lock, so the clear does
            // not overlap a frame write.
            Dispatcher.Invoke(() =>
            {
                lock (_playcanvasSmall)
                {
                    PlayerCanvasSmall.Source = null;
                }
            });
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to hidden clears the image; becoming visible waits for the next
            // frame.
            if (!(bool) e.NewValue)
            {
                SetPlayerCanvasSoureToNull();
            }
        }
    }
}
