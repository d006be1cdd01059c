/*
 * Shows preview video frames from a view model that implements IVideoCaptureViewModel by copying
 * each frame's raw bytes into a WriteableBitmap on the image element. A data-context change clears
 * the image and moves the PreviewImageReceived subscription from the old context to the new one.
 * Each frame is sent to the UI thread, checked, and written into a Bgr32 bitmap that is recreated
 * only when the frame size changes. Frame copying and clearing both run on the dispatcher under
 * the _playcanvas lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// Interaction logic for PlayImageView.xaml
    /// </summary>
    public partial class PlayImageView : UserControl
    {
        /// <summary>
        /// Shared by the frame copy and by the clearing of the image source, so one cannot replace
        /// the bitmap while the other is using it.
        /// </summary>
        private readonly object _playcanvas = new object();

        public PlayImageView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Cleared first so no frame from the previous context stays on screen.
            SetPlayerCanvasSoureToNull();

            if (e.OldValue is IVideoCaptureViewModel oldContext)
            {
                // Unsubscribing means the old view model stops delivering frames to this view.
                oldContext.PreviewImageReceived -= OnPreviewImageReceived;
            }

            if (e.NewValue is IVideoCaptureViewModel newContext)
            {
                newContext.PreviewImageReceived += OnPreviewImageReceived;
            }

        }

        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            // BeginInvoke queues the copy on the UI thread, which owns PlayerCanvas and its
            // bitmap, and returns at once to the frame's sender.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    try
                    {
                        // Frames with no data or a zero dimension are dropped.
                        if (e.Data == null || e.Width == 0 || e.Height == 0)
                        {
                            return;
                        }

                        // Bgr32 uses four bytes per pixel, so a 640x480 frame needs 1,228,800
                        // bytes. Longer data would overrun the back buffer and is dropped, while
                        // shorter data is copied as far as it goes.
                        int len = e.Width * e.Height * 4;
                        if (len < e.Data.Length)
                        {
                            Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{len}");
                            return;
                        }

                        // At 96 DPI a bitmap's Width and Height equal its pixel size, so this
                        // comparison detects a resolution change. A new bitmap is made only then
                        // or when none exists.
                        if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0 || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                        {
                            PlayerCanvas.Source = null;
                            var copySource = new WriteableBitmap(e.Width, e.Height, 96.0, 96.0, PixelFormats.Bgr32, null);
                            PlayerCanvas.Source = copySource;
                        }


                        if (PlayerCanvas.Source is WriteableBitmap bitmapSource)
                        {
                            // Lock gives write access to BackBuffer, and AddDirtyRect marks the
                            // whole frame for redraw. Unlock in the finally block releases the
                            // bitmap even if the copy throws.
                            bitmapSource.Lock();
                            try
                            {
                                Marshal.Copy(e.Data, 0, bitmapSource.BackBuffer, e.Data.Length);
                                bitmapSource.AddDirtyRect(new Int32Rect(0, 0, bitmapSource.PixelWidth,
                                    bitmapSource.PixelHeight));
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError($"Play Image View FrameReceived error: {ex}");
                            }
                            finally
                            {
                                bitmapSource.Unlock();
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.WriteLineError($"Play Image View FrameReceived error: {exception}");
                    }
                }
            }));
        }
        private void OnVideoCaptureChanged(object sender, EventArgs e)
        {
            // A change of capture source clears the image so the next frame builds a fresh bitmap.
            SetPlayerCanvasSoureToNull();
        }

        private void SetPlayerCanvasSoureToNull()
        {
            // Invoke runs synchronously on the UI thread, so the caller waits until the image is
            // cleared.
            Dispatcher.Invoke(new Action(() =>
            {
                lock (_playcanvas)
                {
                    PlayerCanvas.Source = null;
                }
            }));
        }
    }
}
