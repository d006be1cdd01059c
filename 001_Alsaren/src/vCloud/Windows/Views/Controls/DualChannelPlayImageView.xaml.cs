/*
 * Shows two live video streams, a main one and an auxiliary picture-in-picture one, by copying raw
 * 32-bit BGR frames into WriteableBitmaps held by PlayerCanvas and AuxiliaryCanvas. When the data
 * context changes, the handler clears the main image, unhooks the two frame events from an old
 * IVideoCaptureViewModel and hooks them on a new one. Each frame event queues its work on the UI
 * thread, where the bitmap is recreated on a size change and otherwise overwritten in place.
 * Resizing the control sets the auxiliary size to 30% of the width at a 0.75 height ratio, at
 * least 100 wide and, on later resizes, fitted under the control's height minus 50.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

#endregion

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    ///     Interaction logic for DualChannelPlayImageView.xaml
    /// </summary>
    public partial class DualChannelPlayImageView : UserControl
    {
        private readonly object _playcanvas = new object();

        /// <summary>
        /// True until the first SizeChanged; the first pass sizes the auxiliary view from width
        /// alone, later passes also fit it to the height.
        /// </summary>
        private bool _isFirst = true;
        /// <summary>
        /// Fraction of the control's width given to the auxiliary view, e.g. a width of 1000 gives
        /// 300.
        /// </summary>
        private double _strentchRatio = 0.3;
        /// <summary>
        /// Height-to-width ratio of the auxiliary view, so a width of 300 gives a height of 225.
        /// </summary>
        private double _actualRatio = 0.75;

        /// <summary>
        ///     Initialize a new instance of the DualChannelPlayImageView class.
        /// </summary>
        public DualChannelPlayImageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Width of the auxiliary view, set by UserControl_SizeChanged and stored in
        /// AuxiliaryWidthProperty with a default of 400.
        /// </summary>
        public double AuxiliaryWidth
        {
            get { return (double) GetValue(AuxiliaryWidthProperty); }
            set { SetValue(AuxiliaryWidthProperty, value); }
        }

        public static readonly DependencyProperty AuxiliaryWidthProperty =
            DependencyProperty.Register("SmallPlayerWidth", typeof(double), typeof(DualChannelPlayImageView), new PropertyMetadata(400.0, null));

        /// <summary>
        /// Height of the auxiliary view; its default of 300 keeps the default pair at the same 0.75
        /// ratio as the resize logic.
        /// </summary>
        public double AuxiliaryHeight
        {
            get { return (double) GetValue(AuxiliaryHeightProperty); }
            set { SetValue(AuxiliaryHeightProperty, value); }
        }

        public static readonly DependencyProperty AuxiliaryHeightProperty =
            DependencyProperty.Register("SmallPlayerHeight", typeof(double), typeof(DualChannelPlayImageView), new PropertyMetadata(300.0, null));

        /// <summary>
        ///     Event handler for the DataContextChanged event of the DualChannelPlayImageView control.
        /// </summary>
        /// <remarks>
        ///     This is used in order to setup the video capture in case the data context has been changed
        ///     to another video capture details view model.
        /// </remarks>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears the main image first so a frame from the previous view model is not left on
            // screen.
            SetPlayerCanvasSoureToNull();

            // Unsubscribing the old view model stops its frames from reaching this control once it
            // is replaced; the new one is then hooked to the same two handlers.
            if (e.OldValue is IVideoCaptureViewModel oldCaptureVm)
            {
                oldCaptureVm.PreviewImageReceived -= OnPreviewImageReceived;
                oldCaptureVm.AuxiliaryImageReceived -= OnAuxiliaryImageReceived;
            }

            if (e.NewValue is IVideoCaptureViewModel newCaptureVm)
            {
                newCaptureVm.PreviewImageReceived += OnPreviewImageReceived;
                newCaptureVm.AuxiliaryImageReceived += OnAuxiliaryImageReceived;
            }
        }

        /// <summary>
        ///     Event handler for the Preview Image Received Event.  We re-bind the image source
        ///     so that it is forced to be re-rendered.
        /// </summary>
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            // A WriteableBitmap can only be touched on the thread that owns it, so the copy is
            // queued on the UI thread; BeginInvoke returns at once without waiting for the frame
            // to be drawn.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    // Locks the same object as SetPlayerCanvasSoureToNull, so clearing and drawing
                    // the main image do not interleave.
                    lock (PlayerCanvas)
                    {
                        try
                        {
                            // These returns leave only the queued delegate; an empty or zero-sized
                            // frame is dropped and the current picture stays.
                            if (e.Data == null || e.Width == 0 || e.Height == 0)
                            {
                                return;
                            }

                            // Bgr32 uses 4 bytes per pixel, so a 640x480 frame holds at most
                            // 1,228,800 bytes; more data would overrun the back buffer and is
                            // logged and dropped, while less data fills only the top rows.
                            var bitmapsouceSize = e.Width * e.Height * 4;
                            if (bitmapsouceSize < e.Data.Length)
                            {
                                Logger.WriteLineError(string.Format("Video data is error: data size {0} is larger than bitmapsouce size:{1}", e.Data.Length, bitmapsouceSize));
                                return;
                            }

                            // Because the bitmap is made at 96 DPI, its Width and Height in
                            // device-independent units equal its pixel size, so a new bitmap is
                            // made only when the incoming frame size changes and is reused
                            // otherwise.
                            if (PlayerCanvas.Source == null
                                || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0.0
                                || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0.0)
                            {
                                PlayerCanvas.Source = null;
                                var bitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                                PlayerCanvas.Source = bitmap;
                            }

                            // Lock gives write access to BackBuffer; the copy starts at byte 0,
                            // the whole frame is marked dirty so it is redrawn, and Unlock in
                            // finally runs even if the copy throws.
                            if (PlayerCanvas.Source is WriteableBitmap playerBitmap)
                            {
                                playerBitmap.Lock();
                                try
                                {
                                    Marshal.Copy(e.Data, 0, playerBitmap.BackBuffer, e.Data.Length);
                                    playerBitmap.AddDirtyRect(new Int32Rect(0, 0, playerBitmap.PixelWidth, playerBitmap.PixelHeight));
                                }
                                catch (Exception exception)
                                {
                                    Logger.WriteLineError(string.Format("Play Image View FrameReceived error: {0}", exception));
                                }
                                finally
                                {
                                    playerBitmap.Unlock();
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Errors outside the copy, such as creating the bitmap, are logged
                            // here so one bad frame does not stop later ones.
                            Logger.WriteLineError(string.Format("Play Image View FrameReceived error: {0}", exception));
                        }
                    }
            }));
        }

        /// <summary>
        ///     Event handler for the Auxiliary Image Received Event.  We re-bind the image source
        ///     so that it is forced to be re-rendered.
        /// </summary>
        private void OnAuxiliaryImageReceived(object sender, VideoFrameData e)
        {
            // Same steps as OnPreviewImageReceived, applied to AuxiliaryCanvas and locked on it
            // instead of PlayerCanvas.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                delegate
                {
                    lock (AuxiliaryCanvas)
                    {
                        try
                        {
                            if (e.Data == null || e.Width == 0 || e.Height == 0)
                            {
                                return;
                            }

                            var bitmapsouceSize = e.Width * e.Height * 4;
                            if (bitmapsouceSize < e.Data.Length)
                            {
                                Logger.WriteLineError(string.Format("Video data is error: data size {0} is larger than bitmapsouce size:{1}", e.Data.Length, bitmapsouceSize));
                                return;
                            }

                            if (AuxiliaryCanvas.Source == null
                                || Math.Abs(AuxiliaryCanvas.Source.Width - e.Width) > 0.0
                                || Math.Abs(AuxiliaryCanvas.Source.Height - e.Height) > 0.0)
                            {
                                AuxiliaryCanvas.Source = null;
                                var bitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                                AuxiliaryCanvas.Source = bitmap;
                            }

                            if (AuxiliaryCanvas.Source is WriteableBitmap auxiliaryBitmap)
                            {
                                auxiliaryBitmap.Lock();
                                try
                                {
                                    Marshal.Copy(e.Data, 0, auxiliaryBitmap.BackBuffer, e.Data.Length);
                                    auxiliaryBitmap.AddDirtyRect(new Int32Rect(0, 0, auxiliaryBitmap.PixelWidth, auxiliaryBitmap.PixelHeight));
                                }
                                catch (Exception exception)
                                {
                                    Logger.WriteLineError(string.Format("Play Image View FrameReceived error: {0}", exception));
                                }
                                finally
                                {
                                    auxiliaryBitmap.Unlock();
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Logger.WriteLineError(string.Format("Play Image View FrameReceived error: {0}", exception));
                        }
                    }
            }));
        }

        /// <summary>
        /// Clears the main image when the capture source changes, in the same way as the
        /// data-context handler.
        /// </summary>
        private void OnVideoCaptureChanged(object sender, EventArgs e)
        {
            SetPlayerCanvasSoureToNull();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the clear synchronously, so the caller returns only after the
        /// main image has been emptied on the UI thread.
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                lock (PlayerCanvas)
                {
                    PlayerCanvas.Source = null;
                }
            }));
        }

        /// <summary>
        /// Recomputes the auxiliary size from the control's width at the 0.75 ratio; the cases are
        /// tried in order, so the 100 minimum width wins over the height limit.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var userControl = sender as UserControl;
            //over ride the windows picture in picture situation
            if (!_isFirst)
            {
                // Example: ActualWidth 1000 gives width 300 and height 225; if ActualHeight is 250
                // the limit is 200, so the height becomes 200 and the width 200 / 0.75 ≈ 266.7.
                var width = userControl.ActualWidth * _strentchRatio;
                var _height = width * _actualRatio;
                // A width of 200 gives 60, below the 100 minimum, so the view becomes 100 by 75
                // and the height limit is not checked.
                if (width < 100)
                {
                    AuxiliaryWidth = 100;
                    AuxiliaryHeight = AuxiliaryWidth * _actualRatio;
                }
                else if (_height > this.ActualHeight - 50)
                {
                    AuxiliaryHeight = this.ActualHeight - 50;
                    AuxiliaryWidth = AuxiliaryHeight / _actualRatio;
                }
                else
                {
                    AuxiliaryWidth = userControl.ActualWidth * _strentchRatio;
                    AuxiliaryHeight = AuxiliaryWidth * _actualRatio;
                }
            }
            else
            {
                //init the small picture
                _isFirst = false;
                // First pass applies only the 100 minimum, e.g. a width of 250 gives 75, raised to
                // 100 with height 75.
                AuxiliaryWidth = userControl.ActualWidth * _strentchRatio < 100 ? 100 : userControl.ActualWidth * _strentchRatio;
                AuxiliaryHeight = AuxiliaryWidth * _actualRatio;
            }
        }
    }
}
