/*
 * Shows a local preview of pushed video from the platform push helper. StartReceiveFrame
 * subscribes to FrameReceived. Each frame is queued to the UI thread and copied into a reused
 * WriteableBitmap that is the PlayerCanvas image. StopReceiveFrame collapses the control and
 * unsubscribes. Collapsed visibility also tells frames already queued to drop their image. The
 * loading indicator stays on from start until the first frame is drawn.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;


namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// PushPlayVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class PushPlayVideoView : UserControl
    {
        private readonly IPushHelper _pushHelper;

        public PushPlayVideoView()
        {
            InitializeComponent();
            IPlatformManager platFormManager = AppManager.Instance.GetManager<IPlatformManager>();
            _pushHelper = platFormManager.PushHelper;

        }

        /// <summary>
        /// Each call adds one more subscription, so calls need to pair with StopReceiveFrame or
        /// each frame gets drawn more than once.
        /// </summary>
        public void StartReceiveFrame()
        {
            ShowLoadingView();
            Visibility = Visibility.Visible;
            PlayerCanvas.Source = null;
            _pushHelper.FrameReceived += PushHelper_FrameReceived;
        }

        /// <summary>
        /// The control collapses before unsubscribing. Frames already queued through BeginInvoke
        /// see Collapsed and clear the image instead of drawing.
        /// </summary>
        public void StopReceiveFrame()
        {
            Visibility = Visibility.Collapsed;
            _pushHelper.FrameReceived -= PushHelper_FrameReceived;
            PlayerCanvas.Source = null;
        }

        /// <summary>
        /// Dispatcher.Invoke lets this be called from any thread. On the UI thread it runs at once.
        /// </summary>
        public void ShowLoadingView()
        {
            Dispatcher.Invoke(() => {
                Loading.IsActive = true;
            });
        }

        private void HideLoadingView()
        {
            Dispatcher.Invoke(() => {
                Loading.IsActive = false;
            }
            );
        }

        private void PushHelper_FrameReceived(object sender, VideoFrameData e)
        {
            // The push helper raises frames off the UI thread. BeginInvoke queues the drawing
            // without blocking the sender, so a frame may run after StopReceiveFrame.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                HideLoadingView();
                try
                {
                    if (Visibility == Visibility.Collapsed)
                    {
                        PlayerCanvas.Source = null;
                        return;
                    }

                    // The bitmap is reused across frames; a new one is made when none exists or
                    // the frame width or height changes.
                    if (PlayerCanvas.Source == null || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0
                        || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                    {
                        PlayerCanvas.Source = null;
                        // At 96 dpi, Source.Width in device-independent units equals the pixel
                        // width, which keeps the size check above in pixels. Rgb24 takes 3 bytes
                        // per pixel, so a 1280x720 frame fills 2,764,800 bytes.
                        WriteableBitmap wbm = new WriteableBitmap(e.Width, e.Height, 96, 96, PixelFormats.Rgb24, null);
                        PlayerCanvas.Source = wbm;
                    }

                    if (PlayerCanvas.Source is WriteableBitmap bitmap)
                    {
                        // Lock gives write access to BackBuffer. The copy length is e.Data.Length,
                        // so the data must not be longer than the bitmap buffer. The dirty rect
                        // covers the whole bitmap, so the full frame is redrawn when Unlock is
                        // called.
                        bitmap.Lock();
                        try
                        {
                            Marshal.Copy(e.Data, 0, bitmap.BackBuffer, e.Data.Length);
                            bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"PushHelper FrameReceived bitmap error :{ex}");
                        }
                        finally
                        {
                            bitmap.Unlock();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"PushHelper framereceive error: {ex}");
                }
                finally
                {
                    // Clears the image if the control was collapsed while this frame was being
                    // drawn.
                    if (Visibility == Visibility.Collapsed)
                    {
                        PlayerCanvas.Source = null;
                    }
                }
            }));
        }
    }
}
