/*
 * Shows a participant's live classroom window. Frames raised by the page view model are copied
 * into a WriteableBitmap on CourseCanvas. The small-class training manager's share-screen result
 * swaps between this window and a TrainingMeetingScreenWindow, which always gets the same
 * DataContext. The DataContext handlers attach the frame and end-of-share events to the current
 * ParticipantCourseLivePageViewModel, detaching the previous one first, and decide whether the
 * header and bottom bar start visible. Closing is always cancelled and, when logged in, forwarded
 * to the view model's CloseCommand, while OnClosedRequest hides the window and stops microphone
 * and speaker playback.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.ComponentModel;
using Alsaren.IUS.Common.Log;
using vCloud.Windows.Utilities;
using Control = System.Windows.Controls.Control;
using Size = System.Windows.Size;
using Alsaren.IUS.Common.Utilities;
using vCloud.Windows.Views.Controls;
using System.Windows.Interop;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using System.Windows.Threading;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using System.Runtime.InteropServices;
using Alsaren.vCloud.Push.Configuration;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// ParticipantCourseLiveWindow.xaml 的交互逻辑
    /// 课堂实况主窗口
    /// </summary>
    public partial class ParticipantCourseLiveWindow : BaseWindow
    {
        /// <summary>
        /// 客户端会议窗口
        /// </summary>
        private readonly TrainingMeetingScreenWindow _trainingMeetingScreenWindow;

        /// <summary>
        /// Fetched in the constructor; its ShareScreenHandler event drives the switch between this
        /// window and the meeting screen window.
        /// </summary>
        protected ISmallClassTrainingManager _smallClassTrainingManager;

        /// <summary>
        /// Lock object that serialises CourseCanvas updates in OnCourseImageReceived.
        /// </summary>
        private readonly object _coursecanvas = new object();

        public ParticipantCourseLiveWindow()
        {
            // Created before InitializeComponent, so BaseWindow_DataContextChanged can always
            // forward the DataContext to it.
            _trainingMeetingScreenWindow = new TrainingMeetingScreenWindow();
            InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.Header };
            // Each request for an IParticipantTeacherConfigPageViewModel page builds a new
            // TeacherConfigWindow that is given this window.
            AppManager.Instance.GetManager<IUIManager>().RegisterPageCreator<IParticipantTeacherConfigPageViewModel>(() =>
            {
                var teacherConfigWindow = new TeacherConfigWindow(this);
                return teacherConfigWindow;
            });

            this.DataContextChanged += OnDataContextChanged;

            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();
            _smallClassTrainingManager.ShareScreenHandler += OnShareScreenHandler;
        }
        /// <summary>
        /// DataContextChanged
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ParticipantCourseLivePageViewModel participantCourseLivePageViewModel)
            {
                // Outside viewers see the header and bottom bar fully opaque. Everyone else starts
                // at opacity 0 and sees them only while hovering, through the MouseEnter and
                // MouseLeave handlers.
                this.BottomGrid.Opacity = participantCourseLivePageViewModel.IsOusideViewer ? 1 : 0;
                this.Header.Opacity = participantCourseLivePageViewModel.IsOusideViewer ? 1 : 0;
            }
        }
        /// <summary>
        /// 互动课堂画面实况事件
        /// </summary>
        private void OnCourseImageReceived(object sender, VideoFrameData e)
        {
            // The bitmap is touched only inside this dispatcher action, and each return below ends
            // just this queued action.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                lock (this._coursecanvas)
                {
                    try
                    {
                        if (e.Data == null || e.Width == 0 || e.Height == 0)
                        {
                            return;
                        }
                        // Bgr32 takes 4 bytes per pixel, so 1280×720 needs 3,686,400 bytes. A
                        // longer buffer is rejected. A shorter one is copied as far as it goes,
                        // and the rest of the back buffer keeps its earlier pixels.
                        var needBufferSize = e.Width * e.Height * 4;
                        if (needBufferSize < e.Data.Length)
                        {
                            Logger.WriteLineError($"Video data is error: data size {e.Data.Length} is larger than bitmapsouce size:{needBufferSize}");
                            return;
                        }
                        // At 96 DPI an ImageSource's Width and Height equal its pixel size. So the
                        // bitmap is rebuilt only when the frame size changes or OnIsEndShare has
                        // cleared the canvas.
                        if (CourseCanvas.Source == null || Math.Abs(CourseCanvas.Source.Width - e.Width) > 0 || Math.Abs(CourseCanvas.Source.Height - e.Height) > 0)
                        {
                            CourseCanvas.Source = null;
                            var bitmap = new WriteableBitmap(e.Width, e.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                            CourseCanvas.Source = bitmap;
                        }

                        if (CourseCanvas.Source is WriteableBitmap wsBitmap)
                        {
                            // Lock and Unlock bracket the write to BackBuffer, and the dirty rect
                            // covering the whole bitmap makes the full frame redraw.
                            wsBitmap.Lock();

                            try
                            {
                                Marshal.Copy(e.Data, 0, wsBitmap.BackBuffer, e.Data.Length);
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
                    catch (Exception ex)
                    {
                        Logger.WriteLineError($"PlayerView FrameReceived error: {ex}");
                    }
                }
            }));
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The close is always cancelled, so the window is never destroyed by this path.
            e.Cancel = true;
            if (System.Windows.Visibility.Visible == this.Visibility)
            {
                // Only a visible window with a successful login forwards the close to
                // CloseCommand; otherwise the request is simply dropped.
                if (this.DataContext is ParticipantCourseLivePageViewModel participantCourseLivePageViewModel)
                {
                    var loginManager = AppManager.Instance.GetManager<ILoginManager>();
                    if (loginManager.LoginArgs != null && loginManager.LoginArgs.LoginStatus == LoginStatus.Success)
                    {
                        participantCourseLivePageViewModel.CloseCommand.Execute(null);
                    }
                }
            }
        }
        private void SpeakerImageButton_Click(object sender, RoutedEventArgs e)
        {
            this.SpeakerPopup.IsOpen = true;
        }

        private void OnMicImageButtonClick(object sender, RoutedEventArgs e)
        {
            this.MicPopup.IsOpen = true;
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var sv = sender as System.Windows.Controls.ScrollViewer;
            // Each wheel event moves exactly one line, whatever its size: 120 or 240 scrolls one
            // line up and -120 one line down. Marking it handled suppresses the ScrollViewer's own
            // scrolling.
            if (e.Delta > 0)
            {
                sv.LineUp();
            }
            else
            {
                sv.LineDown();
            }

            e.Handled = true;
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            var manager = AppManager.Instance.GetManager<IPlatformManager>();
            var deviceManager = manager.DeviceManager;
            // Runs synchronously on the UI thread. It hides rather than closes, then stops the
            // participant-member microphone playback and the speaker wave output.
            this.Dispatcher.Invoke(() =>
            {
                this.Hide();
                deviceManager.StopPlayMic(MicPlaySource.ParticipantMember, true);
                SpeakerPlayHelper.Instance.StopWaveOut();
            });
        }


        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this window's native handle to the training manager.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            AppManager.Instance.GetManager<ISmallClassTrainingManager>().CurrentConferenceWindowHandle = handle;
        }
        private ParticipantCourseLivePageViewModel _viewModel;
        private void BaseWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old view model is detached first, so no handler stays on a replaced model or
            // gets attached twice.
            if (_viewModel != null)
            {
                _viewModel.BigPreviewImageReceived -= OnCourseImageReceived;
                _viewModel.IsEndShare -= OnIsEndShare;
                _viewModel = null;
            }
            _viewModel = this.DataContext as ParticipantCourseLivePageViewModel;
            if (_viewModel != null)
            {
                _viewModel.BigPreviewImageReceived += OnCourseImageReceived;
                _viewModel.IsEndShare += OnIsEndShare;
            }
            // Keeps the meeting screen window bound to the same view model as this window.
            _trainingMeetingScreenWindow.DataContext = this.DataContext;
        }

        private void OnIsEndShare(bool obj)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // With Source cleared, the next frame builds a fresh bitmap.
                CourseCanvas.Source = null;
            }));
        }

        private void OnShareScreenHandler(object sender, bool success)
        {
            Logger.WriteLineInfo($"ParticipantCourseLiveWindow OnShareScreenHandler success:{success}");
            // On success, frames stop being drawn here, this window collapses and the meeting
            // screen window appears. On failure, the frame handler is removed and re-added so it
            // is attached exactly once, and the windows swap back.
            if (success)
            {
                _viewModel.BigPreviewImageReceived -= OnCourseImageReceived;
                this.Visibility = Visibility.Collapsed;
                _trainingMeetingScreenWindow.Show();
            }
            else
            {
                _viewModel.BigPreviewImageReceived -= OnCourseImageReceived;
                _viewModel.BigPreviewImageReceived += OnCourseImageReceived;
                this.Visibility = Visibility.Visible;
                _trainingMeetingScreenWindow.Hide();
            }
        }

        private void BottomGrid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering reveals the bar and leaving hides it again, overriding the opacity chosen
            // from IsOusideViewer.
            this.BottomGrid.Opacity = 1;
        }

        private void BottomGrid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.BottomGrid.Opacity = 0;
        }

        private void Header_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Header.Opacity = 1;
        }

        private void Header_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Header.Opacity = 0;
        }
    }
}
