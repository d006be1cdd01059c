/*
 * Displays a live video stream from the current ILiveVideoViewModel. The view subscribes to the
 * model's status events and frame callback, draws each Bgr32 frame into a WriteableBitmap on the
 * UI thread, and shows a connecting or failed hint until video appears. Status handlers marshal
 * with a blocking Dispatcher.Invoke, while frames are queued with BeginInvoke. Both paths touch
 * PlayerCanvas.Source under the _playcanvas lock. Stretch follows the frame size compared with the
 * view size, unless the resize button has forced Uniform. The resize button itself appears only
 * for frames smaller than the view.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using vCloud.Windows.Views.Controls;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace vCloud.Windows.Views.Live
{
    public partial class PlayVideoView
    {
        /// <summary>
        /// The hint and full screen stay off until Success arrives or a frame is drawn.
        /// </summary>
        public PlayVideoView()
        {
            InitializeComponent();
            Loading.Visibility = Visibility.Hidden;
            FullScreenButton.IsEnabled = false;
        }

        /// <summary>
        /// Registered with a default diameter of 120.
        /// </summary>
        public static readonly DependencyProperty LoadingCircleDiameterProperty = DependencyProperty.Register(
            "LoadingCircleDiameter", typeof(int), typeof(PlayVideoView), new PropertyMetadata(120));

        public static readonly DependencyProperty SwitchCommandProperty =
            DependencyProperty.Register(
                "SwitchCommand", typeof(ICommand), typeof(PlayVideoView), new PropertyMetadata(null));

        public ICommand SwitchCommand
        {
            get => (ICommand) GetValue(SwitchCommandProperty);
            set => SetValue(SwitchCommandProperty, value);
        }

        public int LoadingCircleDiameter
        {
            get => (int) GetValue(LoadingCircleDiameterProperty);
            set => SetValue(LoadingCircleDiameterProperty, value);
        }

        /// <summary>
        /// When true, frame handling keeps Stretch at Uniform instead of choosing it by frame size.
        /// The resize button toggles it.
        /// </summary>
        private bool _forceUniform;
        /// <summary>
        /// Lock object shared by the clearing path and the frame-drawing path around
        /// PlayerCanvas.Source.
        /// </summary>
        private readonly object _playcanvas = new object();
        /// <summary>
        /// The view model currently subscribed to, kept so that its handlers can be detached when
        /// DataContext changes.
        /// </summary>
        private ILiveVideoViewModel _viewModel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The picture is cleared first, so a frame from the old stream does not stay on
            // screen. The view then detaches from the previous model before attaching to the new
            // one.
            SetPlayerCanvasSoureToNull();

            if (_viewModel != null)
            {
                _viewModel.VideoStatusChanged -= OnVideoStatusChanged;
                (_viewModel as LiveVideoViewModelBase)?.UnRegisterVideoDataReceiveCallback();
            }

            // A DataContext that is not an ILiveVideoViewModel leaves the view unsubscribed with a
            // blank picture.
            _viewModel = DataContext as ILiveVideoViewModel;

            if (_viewModel != null)
            {
                _viewModel.VideoStatusChanged += OnVideoStatusChanged;
                _viewModel.RegisterVideoDataReceiveCallback(OnFrameReceived);
            }
        }

        /// <summary>
        /// Status events may come from any thread, and each helper marshals to the UI with a
        /// blocking Invoke. Only Success hides the hint and enables full screen. Loading and Fail
        /// show text, and Closed clears the picture.
        /// </summary>
        private void OnVideoStatusChanged(object sender, ActivatorStatus e)
        {
            // Statuses other than the four listed are ignored.
            switch (e)
            {
                case ActivatorStatus.Loading:
                case ActivatorStatus.Fail:
                    SetLoadingViewText(e);
                    ShowLoadingView();
                    break;
                case ActivatorStatus.Success:
                    HideLoadingView();
                    break;
                case ActivatorStatus.Closed:
                    SetPlayerCanvasSoureToNull();
                    break;
            }
        }

        /// <summary>
        /// The color is reset with the text.
        /// </summary>
        private void SetLoadingViewText(ActivatorStatus status)
        {
            Dispatcher.Invoke(() =>
                              {
                                  // Fail shows the translated "ConnectingFailed" text, and Loading
                                  // shows "Connecting".
                                  Loading.Text = TranslateHelper.Translate(status == ActivatorStatus.Fail ? "ConnectingFailed" : "Connecting");
                                  Loading.TextColor = "White";
                              });
        }

        private void ShowLoadingView()
        {
            Dispatcher.Invoke(() =>
                              {
                                  Loading.Visibility = Visibility.Visible;
                                  FullScreenButton.IsEnabled = false;
                              });
        }

        private void HideLoadingView()
        {
            Dispatcher.Invoke(() =>
                              {
                                  Loading.Visibility = Visibility.Hidden;
                                  FullScreenButton.IsEnabled = true;
                              });
        }

        private void SetPlayerCanvasSoureToNull()
        {
            Dispatcher.Invoke(() =>
                              {
                                  // Uses the same lock as frame drawing.
                                  lock (_playcanvas)
                                  {
                                      PlayerCanvas.Source = null;
                                  }
                              });
        }

        /// <summary>
        /// Called from the frame path, which already runs on the UI thread, so the controls are
        /// touched directly. It acts only while the hint is visible, so steady streaming does not
        /// keep setting the button.
        /// </summary>
        private void HideHintControls()
        {
            if (Loading.IsVisible)
            {
                Loading.Visibility = Visibility.Hidden;
                FullScreenButton.IsEnabled = true;
            }
        }

        private void OnFrameReceived(VideoFrameData e)
        {
            // BeginInvoke queues the frame at Normal priority without blocking the thread that
            // delivered it. The frame object is captured and read later on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                        new Action(() =>
                                                   {
                                                       lock (_playcanvas)
                                                       {
                                                           // Frames with null data or a zero dimension are
                                                           // dropped and leave the current picture unchanged.
                                                           if (e.Data == null || e.Width == 0 || e.Height == 0)
                                                           {
                                                               return;
                                                           }

                                                           // Bgr32 uses 4 bytes per pixel, so a 640x480 frame
                                                           // may carry at most 1,228,800 bytes. Larger data is
                                                           // logged and dropped. Shorter data is still copied
                                                           // and leaves the rest of the buffer as it was.
                                                           var maxLength = e.Width * e.Height * 4;
                                                           if (maxLength < e.Data.Length)
                                                           {
                                                               Logger.WriteLineError(
                                                                                     $"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{maxLength}");
                                                               return;
                                                           }

                                                           // A new bitmap is created on the first frame or when
                                                           // the size changes, for example from 640x480 to
                                                           // 1280x720. Frames of equal size reuse the existing
                                                           // bitmap.
                                                           if (PlayerCanvas.Source == null || Math.Abs(
                                                                                                 PlayerCanvas.Source.Width - e.Width) >
                                                               0 || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                                                           {
                                                               PlayerCanvas.Source = null;
                                                               var imageFrame = new WriteableBitmap(e.Width, e.Height,
                                                                                                    96, 96,
                                                                                                    PixelFormats.Bgr32,
                                                                                                    null);
                                                               PlayerCanvas.Source = imageFrame;
                                                           }

                                                           // In an 800x600 view, a 1280x720 frame is fitted
                                                           // with Uniform and the resize button is collapsed. A
                                                           // 640x480 frame shows at native size with Stretch
                                                           // None and the button visible. With _forceUniform
                                                           // set, Stretch stays Uniform in both cases.
                                                           if (e.Width >= ActualWidth || e.Height >= ActualHeight)
                                                           {
                                                               if (!_forceUniform)
                                                                   PlayerCanvas.Stretch = Stretch.Uniform;
                                                               ResizeButton.Visibility = Visibility.Collapsed;
                                                           }
                                                           else
                                                           {
                                                               if (!_forceUniform)
                                                                   PlayerCanvas.Stretch = Stretch.None;
                                                               ResizeButton.Visibility = Visibility.Visible;
                                                           }

                                                           if (PlayerCanvas.Source is WriteableBitmap image)
                                                           {
                                                               HideHintControls();

                                                               // Lock, copy into BackBuffer, AddDirtyRect, then
                                                               // Unlock is the WriteableBitmap back-buffer
                                                               // sequence. Marking the whole area dirty makes WPF
                                                               // redraw the full frame once the bitmap is unlocked.
                                                               image.Lock();
                                                               try
                                                               {
                                                                   Marshal.Copy(e.Data, 0, image.BackBuffer,
                                                                                e.Data.Length);
                                                                   image.AddDirtyRect(new Int32Rect(0, 0,
                                                                                                    image.PixelWidth,
                                                                                                    image.PixelHeight));
                                                               }
                                                               catch (Exception ie)
                                                               {
                                                                   Logger.WriteLineError(
                                                                                         $"Play Video View FrameReceived error: {ie}");
                                                               }
                                                               finally
                                                               {
                                                                   image.Unlock();
                                                               }
                                                           }
                                                       }
                                                   }));
        }

        /// <summary>
        /// Each click flips _forceUniform. Turning it on sets Uniform at once. Turning it off
        /// leaves the current Stretch until the next frame chooses one by size. The icon and
        /// tooltip name the mode that the next click would select.
        /// </summary>
        private void OnUniformOrNoneClick(object sender, RoutedEventArgs e)
        {
            _forceUniform = !_forceUniform;
            if (_forceUniform)
            {
                PlayerCanvas.Stretch = Stretch.Uniform;
                ((ImageButton) sender).ImageSource =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/ResizeNone.png", UriKind.Absolute));
                ((ImageButton) sender).ToolTip = TranslateHelper.Translate("ResizeNone");
            }
            else
            {
                ((ImageButton) sender).ImageSource =
                    new BitmapImage(
                                    new Uri(
                                            "pack://application:,,,/Resources/Images/ResizeUniform.png",
                                            UriKind.Absolute));
                ((ImageButton) sender).ToolTip = TranslateHelper.Translate("ResizeUniform");
            }
        }
    }
}
