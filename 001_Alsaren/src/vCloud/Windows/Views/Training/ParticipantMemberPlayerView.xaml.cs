/*
 * Renders one participant's camera video into the Image named Player, which shows the default
 * avatar until frames arrive and again when the view model reports no camera. Each instance reads
 * IsMainWindow from its ParticipantsRoomView ancestor on DataContext changes and tracks
 * IsShareScreen from the training manager's ShareScreenHandler. A frame is drawn only when exactly
 * one of the two is true. So the main-window copy draws while no screen is shared, and the other
 * copy draws while one is. Manager events are attached in the constructor, re-attached once on
 * Loaded and detached on Unloaded, while view-model events follow the DataContext.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using VideoFrameData = Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.VideoFrameData;
// using vCloud.Video.Management.Helpers; (declared by no version; nothing used from it)
using Control = System.Windows.Controls.Control;
using Size = System.Windows.Size;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using vCloud.Windows.Helpers; // was Alsaren.vCloud.Common.Client.Tools.Helpers (declared by no version): UIHelper
// using Alsaren.vCloud.Common.Client.Shared.Common.Push; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Shared.Common.RTP; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Controls.Interfaces; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Controls.Training; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Controls.Training.Models; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Controls.Training.ViewModels; (declared by no version; nothing used from it)
// using Alsaren.vCloud.Common.Client.Tools; (declared by no version; nothing used from it)
using System.Windows.Controls.Primitives;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using System.Threading;

namespace vCloud.Windows.Views.Training
{
    public partial class ParticipantMemberPlayerView : UserControl
    {
        public static readonly DependencyProperty IsLiveProperty =
         DependencyProperty.Register(nameof(IsLive), typeof(bool), typeof(ParticipantMemberPlayerView), new PropertyMetadata(false));
        public bool IsLive
        {
            get { return (bool)GetValue(IsLiveProperty); }
            set { SetValue(IsLiveProperty, value); }
        }
        /// <summary>
        /// Copied from the parent ParticipantsRoomView on each DataContext change, and used with
        /// IsShareScreen to gate frame drawing.
        /// </summary>
        bool IsMainWindow;
        /// <summary>
        /// Bindable small-player size, 300 by 300 device-independent units by default.
        /// </summary>
        public static readonly DependencyProperty SmallPlayerWidthProperty =
             DependencyProperty.Register(nameof(SmallPlayerWidth), typeof(double), typeof(ParticipantMemberPlayerView), new PropertyMetadata(300.0, null));
        public double SmallPlayerWidth { get { return (double)GetValue(SmallPlayerWidthProperty); } set { SetValue(SmallPlayerWidthProperty, value); } }

        public static readonly DependencyProperty SmallPlayerHeightProperty =
            DependencyProperty.Register(nameof(SmallPlayerHeight), typeof(double), typeof(ParticipantMemberPlayerView), new PropertyMetadata(300.0, null));
        public double SmallPlayerHeight { get { return (double)GetValue(SmallPlayerHeightProperty); } set { SetValue(SmallPlayerHeightProperty, value); } }

        protected ISmallClassTrainingManager _smallClassTrainingManager;

        private ParticipantMemberPlayerViewModel viewModel;
        public ParticipantMemberPlayerView()
        {
            InitializeComponent();
            // The avatar bytes are wrapped in a stream and decoded into a BitmapImage as the
            // initial picture.
            var imageStream = new MemoryStream(LoadImageHelper.LoadDefaultUserAvatar());
            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.StreamSource = imageStream;
            image.EndInit();
            this.Player.Source = image;

            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();
            _smallClassTrainingManager.ShareScreenHandler += OnShareScreenHandler;
            _smallClassTrainingManager.OnChangeStateMeetingScreenWindow += OnChangeStateMeetingScreenWindow;
            // Removing before adding keeps exactly one subscription per event, even though the
            // constructor already attached them and Loaded can fire more than once.
            Loaded += (s, args) =>
            {
                _smallClassTrainingManager.ShareScreenHandler -= OnShareScreenHandler;
                _smallClassTrainingManager.OnChangeStateMeetingScreenWindow -= OnChangeStateMeetingScreenWindow;
                _smallClassTrainingManager.ShareScreenHandler += OnShareScreenHandler;
                _smallClassTrainingManager.OnChangeStateMeetingScreenWindow += OnChangeStateMeetingScreenWindow;
            };
            // A control taken out of the tree stops receiving manager events until it is loaded
            // again.
            Unloaded += (s, args) =>
            {
                _smallClassTrainingManager.ShareScreenHandler -= OnShareScreenHandler;
                _smallClassTrainingManager.OnChangeStateMeetingScreenWindow -= OnChangeStateMeetingScreenWindow;
            };
        }
        private void OnChangeStateMeetingScreenWindow(object sender, bool e)
        {
            // Only the non-main instance with a view model reacts. True attaches the frame handler
            // exactly once by removing then adding it; false leaves it detached.
            if (!IsMainWindow && viewModel != null)
            {
                viewModel.CurrentParticipantMemberVideoFrameArrived -= OnCurrentParticipantMemberVideoFrameArrived;
                if (e)
                {
                    viewModel.CurrentParticipantMemberVideoFrameArrived += OnCurrentParticipantMemberVideoFrameArrived;
                }
                else
                {
                    viewModel.CurrentParticipantMemberVideoFrameArrived -= OnCurrentParticipantMemberVideoFrameArrived;
                }
            }
        }
        bool IsShareScreen;
        private void OnShareScreenHandler(object sender, bool e)
        {
            // Each share-screen result overwrites the default chosen in
            // UserControl_DataContextChanged.
            IsShareScreen = e;
        }
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsMainWindow comes from the nearest ParticipantsRoomView ancestor found by UIHelper,
            // so this control is expected to sit inside one.
            var parentview = UIHelper.FindVisualParent<ParticipantsRoomView>(this);
            IsMainWindow = parentview.IsMainWindow;
            // Frame and camera events move from the old view model to the new one, so a replaced
            // participant's frames never reach this view.
            if (e.OldValue is ParticipantMemberPlayerViewModel oldViewModel)
            {
                oldViewModel.CurrentParticipantMemberVideoFrameArrived -= OnCurrentParticipantMemberVideoFrameArrived;
                oldViewModel.IsExistCamera -= OnIsExistCamera;
                viewModel = null;
            }
            if (e.NewValue is ParticipantMemberPlayerViewModel newViewModel)
            {
                newViewModel.CurrentParticipantMemberVideoFrameArrived += OnCurrentParticipantMemberVideoFrameArrived;
                newViewModel.IsExistCamera += OnIsExistCamera;
                viewModel = newViewModel;
            }
            // Defaults let either instance start drawing: the main one with false and the other
            // with true, as the gate in OnCurrentParticipantMemberVideoFrameArrived requires.
            if (IsMainWindow)
            {
                IsShareScreen = false;
            }
            else
            {
                IsShareScreen = true;
            }
        }

        private void OnIsExistCamera(bool obj)
        {
            // Only a missing camera changes the picture, rebuilding the avatar on the UI thread;
            // true leaves the current image in place.
            if (!obj)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    Player.Source = null;
                    var imageStream = new MemoryStream(LoadImageHelper.LoadDefaultUserAvatar());
                    var image = new System.Windows.Media.Imaging.BitmapImage();
                    image.BeginInit();
                    image.StreamSource = imageStream;
                    image.EndInit();
                    Player.Source = image;
                }));
            }
        }

        private void OnCurrentParticipantMemberVideoFrameArrived(object sender, VideoFrameData e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                lock (Player)
                {
                    // Draws only when the two flags differ: sharing with not-main draws, and
                    // not-sharing with main draws. Equal values skip the frame.
                    if ((IsShareScreen && IsMainWindow) || (!IsShareScreen && !IsMainWindow))
                    {
                        return;
                    }
                    // Empty or zero-sized frames are logged and dropped.
                    if (e.Data == null || e.Data.Length == 0 || e.Height == 0 || e.Width == 0)
                    {
                        Logger.WriteLineError($"Video data is empty: data size {e?.Data?.Length}," +
                            $"data width specific {e?.Width}," +
                            $"data height specific {e?.Height}");
                        return;
                    }

                    // 4 bytes per Bgr32 pixel, so 320×240 needs 307,200 bytes. A longer buffer is
                    // rejected, and a shorter one fills only the start of the back buffer.
                    var needBufferSize = e.Width * e.Height * 4;
                    if (needBufferSize < e.Data.Length)
                    {
                        Logger.WriteLineError($"Terminal data is error: data size {e.Data.Length} is larger than bitmapsouce size:{needBufferSize}");
                        return;
                    }

                    // A new WriteableBitmap replaces the avatar or a bitmap of another size. At 96
                    // DPI, Width and Height in units equal the pixel size.
                    if (Player.Source == null || Math.Abs(Player.Source.Width - e.Width) > 0 || Math.Abs(Player.Source.Height - e.Height) > 0)
                    {
                        Player.Source = null;
                        var bitmap = new System.Windows.Media.Imaging.WriteableBitmap(e.Width, e.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                        Player.Source = bitmap;
                    }

                    if (Player.Source is System.Windows.Media.Imaging.WriteableBitmap wsBitmap)
                    {
                        // Writes under Lock and marks the whole area dirty, so the full frame is
                        // redrawn on Unlock.
                        wsBitmap.Lock();
                        try
                        {
                            System.Runtime.InteropServices.Marshal.Copy(e.Data, 0, wsBitmap.BackBuffer, e.Data.Length);
                            wsBitmap.AddDirtyRect(new Int32Rect(0, 0, wsBitmap.PixelWidth, wsBitmap.PixelHeight));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Play Video View FrameReceived error: {ex}");
                        }
                        finally
                        {
                            wsBitmap.Unlock();
                        }
                    }
                }
            }));
        }

        private void TerminalLiving_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
