/*
 * Shows live video frames from a LiveViewModel in PlayerCanvas through a WriteableBitmap. When the
 * DataContext changes, the canvas is cleared and the frame and stop handlers move from the old
 * view model to the new one. Each PreviewImageReceived frame is queued to the UI thread, checked,
 * and copied raw into the bitmap's back buffer. The bitmap is created again whenever the frame
 * size changes. The _playcanvas lock guards every change to PlayerCanvas.Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;

using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

// ReSharper disable once CheckNamespace
using System.Runtime.InteropServices;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// Interaction logic for PlayerView.xaml
    /// </summary>
    public partial class PlayerView
    {
        public static readonly DependencyProperty LoadingCircleDiameterProperty =
            DependencyProperty.Register("LoadingCircleDiameter", typeof(int), typeof(PlayerView), new PropertyMetadata(120));

        /// <summary>
        /// Backs CheckBoxVisibility, is registered under that name and defaults to Visible.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty =
            DependencyProperty.Register("CheckBoxVisibility", typeof(Visibility), typeof(PlayerView), new PropertyMetadata(Visibility.Visible));

        public int LoadingCircleDiameter
        {
            get => (int)GetValue(LoadingCircleDiameterProperty);
            set => SetValue(LoadingCircleDiameterProperty, value);
        }

        public Visibility CheckBoxVisibility
        {
            get => (Visibility)GetValue(PropertyTypeProperty);
            set => SetValue(PropertyTypeProperty, value);
        }

        private readonly object _playcanvas = new object();

        /// <summary>
        /// The view model whose events are currently subscribed. It is null when the DataContext is
        /// not a LiveViewModel.
        /// </summary>
        private LiveViewModel _viewModel;
        
        public PlayerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the canvas first so a frame from the old model does not stay on screen. The old
        /// handlers are removed before the new ones are attached.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetPlayerCanvasSoureToNull();
            if (_viewModel != null)
            {
                _viewModel.LiveStopped -= OnLiveStopped;
                _viewModel.PreviewImageReceived -= OnPreviewImageReceived;
            }

            _viewModel = DataContext as LiveViewModel;
            if (_viewModel != null)
            {
                _viewModel.LiveStopped += OnLiveStopped;
                _viewModel.PreviewImageReceived += OnPreviewImageReceived;
            }
        }
        /// <summary>
        /// Frames may arrive on any thread, so the work is queued to the UI thread. IsLive is
        /// checked when the queued work runs, so frames that arrive after live stops are dropped.
        /// </summary>
        private void OnPreviewImageReceived(object sender, VideoFrameData e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
           {
               lock (_playcanvas)
               {
                   try
                   {
                       if (_viewModel != null)
                       {
                           if (_viewModel.IsLive)
                           {
                               if (e.Data == null || e.Width == 0 || e.Height == 0)
                               {
                                   Logger.WriteLineInfo("Video data is null");
                                   return;
                               }
                               // Bgr32 uses 4 bytes per pixel. For example, 640x480 gives
                               // 1,228,800 bytes; longer data is rejected, and shorter data only
                               // fills the start of the buffer.
                               var bitmapsize = (e.Width) * (e.Height) * 4;
                               if (bitmapsize < e.Data.Length)
                               {
                                   Logger.WriteLineError(string.Format("Video data is error: data size {0} is larger than bitmapsouce size:{1}", e.Data.Length, bitmapsize));
                                   return;
                               }

                               // At 96 DPI, Source.Width and Source.Height equal the pixel size. A
                               // new bitmap is made only when there is none yet or the frame size
                               // differs.
                               if (null == PlayerCanvas.Source || Math.Abs(PlayerCanvas.Source.Width - e.Width) > 0 || Math.Abs(PlayerCanvas.Source.Height - e.Height) > 0)
                               {
                                   PlayerCanvas.Source = null;
                                   var bitmap = new WriteableBitmap(e.Width, e.Height, 96.0, 96.0, PixelFormats.Bgr32, null);

                                   PlayerCanvas.Source = bitmap;
                                   Logger.WriteLineInfo("create writeable bitmap");
                               }

                               var bitmapsrc = PlayerCanvas.Source as WriteableBitmap;
                               if (bitmapsrc != null)
                               {
                                   bitmapsrc.Lock();
                                   try
                                   {
                                       // The data is copied as tightly packed rows of Width*4
                                       // bytes, straight into the back buffer.
                                       Marshal.Copy(e.Data, 0, bitmapsrc.BackBuffer, e.Data.Length);
                                       // Marking the whole image dirty makes WPF redraw it after
                                       // Unlock, which runs in finally so the bitmap is never left
                                       // locked.
                                       bitmapsrc.AddDirtyRect(new Int32Rect(0, 0, bitmapsrc.PixelWidth, bitmapsrc.PixelHeight));
                                   }
                                   catch (Exception ex)
                                   {
                                       Logger.WriteLineError(string.Format("Play Video View FrameReceived error: {0}", ex));
                                   }
                                   finally
                                   {
                                       bitmapsrc.Unlock();
                                   }
                               }
                           }
                       }
                   }
                   catch (Exception ex)
                   {
                       Logger.WriteLineError(string.Format("PlayerView FrameReceived error: {0}",ex));
                   }
               }
           }));
        }
        
        private void OnLiveStopped(object sender, EventArgs e)
        {
            SetPlayerCanvasSoureToNull();
        }

        /// <summary>
        /// Invoke is synchronous, so the caller returns only after the canvas is cleared, including
        /// when LiveStopped is raised off the UI thread.
        /// </summary>
        private void SetPlayerCanvasSoureToNull()
        {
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
