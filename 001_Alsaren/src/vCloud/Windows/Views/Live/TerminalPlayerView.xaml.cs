/*
 * Draws a live video stream of raw frames into an on-screen image, switched on and off by a
 * bindable IsLive flag. Turning IsLive on attaches a frame handler to the TerminalPlayerViewModel
 * taken from DataContext. Each frame is queued to the UI dispatcher, where a WriteableBitmap
 * matching the frame size is created or reused and the frame bytes are copied into its back
 * buffer. The loading indicator shown on going live is hidden once a frame reaches the copy step.
 * Clearing the picture and drawing frames take the same lock object around the image source.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Live
{
    /// <summary>
    /// TerminalPlayerView.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalPlayerView : UserControl
    {
        /// <summary>
        /// Set only when going live; it stays null if the DataContext was not a
        /// TerminalPlayerViewModel, and then going offline does nothing.
        /// </summary>
        private TerminalPlayerViewModel _viewModel;
        /// <summary>
        /// Defaults to false, so no frames are received until a binding or code sets it to true;
        /// every change reaches IsLiveChange through the static callback.
        /// </summary>
        public static readonly DependencyProperty IsLiveProperty = DependencyProperty.Register(
            "IsLive", typeof(bool), typeof(TerminalPlayerView), new PropertyMetadata(false, OnIsLivePropertyChangedCallback));

        public bool IsLive
        {
            get => (bool)GetValue(IsLiveProperty); set => SetValue(IsLiveProperty, value);
        }
        /// <summary>
        /// Guards BigPlayer.Source for both the clearing code and the frame-drawing code.
        /// </summary>
        private readonly object _playcanvas = new object();
        public TerminalPlayerView()
        {
            InitializeComponent();

        }


        private static void OnIsLivePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            (dependencyObject as TerminalPlayerView)?.IsLiveChange();
        }

        /// <summary>
        /// Always clears the last frame first. Going live subscribes to frames from the current
        /// DataContext and shows the loading indicator until the first frame is drawn. Going
        /// offline unsubscribes the model subscribed when going live, even if the DataContext
        /// has been swapped meanwhile.
        /// </summary>
        public void IsLiveChange()
        {
            SetPlayerCanvasSoureToNull();
            if (IsLive)
            {
                _viewModel = DataContext as TerminalPlayerViewModel;
               
                if (_viewModel != null)
                {
                    _viewModel.TerminalFrameDataReceived += OnTerminalFrameDataReceived;
                    // Invoke runs synchronously and works whether or not the caller is already on
                    // the UI thread.
                    Dispatcher.Invoke(() => { BigPlayerLoading.Visibility = Visibility.Visible; });
                }
            }
            else
            {
                if (_viewModel != null)
                {
                    _viewModel.TerminalFrameDataReceived -= OnTerminalFrameDataReceived;
                }
            }
        }

        private void OnTerminalFrameDataReceived(object sender, VideoFrameData e)
        {
            HandleBigImageData(e);
        }

        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(() =>
            {
                lock (_playcanvas)
                {
                    BigPlayer.Source = null;
                }
            });
        }

        private void HandleBigImageData(VideoFrameData e)
        {
            // Frames arrive on whatever thread raises the event, so drawing is queued to the UI
            // thread and the handler returns at once.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (_playcanvas)
                {
                    // Empty or zero-sized frames are dropped without touching the current picture.
                    if (e.Data == null || e.Width == 0 || e.Height == 0)
                    {
                        return;
                    }
                    // Bgr32 uses 4 bytes per pixel, so a 640x480 frame fits in 640*480*4 =
                    // 1,228,800 bytes. Larger data would overrun the back buffer, so it is logged
                    // and dropped. Shorter data only fills the top of the image.
                    int curnum = e.Width * e.Height * 4;
                    if (curnum < e.Data.Length)
                    {
                        Logger.WriteLineError(string.Format("Terminal video data is error: data size {0} is larger than bitmapsouce size:{1}", e.Data.Length, curnum));
                        return;
                    }
                    // The bitmap is made at 96 DPI, so its Width and Height in device-independent
                    // units equal its pixel size and can be compared with the frame. A new bitmap
                    // is made only for the first frame or when the size changes.
                    if (BigPlayer.Source == null ||
                            Math.Abs(BigPlayer.Source.Width - e.Width) > 0 ||
                            Math.Abs(BigPlayer.Source.Height - e.Height) > 0)
                    {
                        BigPlayer.Source = null;
                        var bitmap = new WriteableBitmap(
                           e.Width,
                           e.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                        BigPlayer.Source = bitmap;
                    }
                    var bitmapsouce = BigPlayer.Source as WriteableBitmap;
                    if (bitmapsouce != null)
                    {
                        BigPlayerLoading.Visibility = Visibility.Collapsed;
                        // Lock gives access to the back buffer, and the finally block releases it
                        // even if the copy throws.
                        bitmapsouce.Lock();


                        try
                        {
                            Marshal.Copy(e.Data,
                                0,
                                bitmapsouce.BackBuffer,
                                e.Data.Length);

                            // Marking the whole bitmap dirty makes WPF redraw all of it on the
                            // next render.
                            bitmapsouce.AddDirtyRect(new Int32Rect(0, 0, bitmapsouce.PixelWidth, bitmapsouce.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError(string.Format("Play Video View FrameReceived error: {0}", ex));
                        }
                        finally
                        {
                            bitmapsouce.Unlock();
                        }
                    }
                }


            }));
        }
    }
}
