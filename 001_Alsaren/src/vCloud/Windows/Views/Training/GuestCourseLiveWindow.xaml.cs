/*
 * Window for a guest's live course session. Its constructor creates a full-screen companion window
 * and registers factories so the UI manager builds the teacher-config, camera-region and
 * background settings windows, each owned by this window. When the DataContext changes, the window
 * moves its screen-share and disconnect subscriptions to the new view model and gives the
 * companion window the same DataContext. A successful screen share hides this window and shows the
 * full-screen one. Closing is cancelled and routed to the close command; a close request then
 * hides the window and stops local mic and speaker playback.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// GuestCourseLiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class GuestCourseLiveWindow : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and reused; it is shown while screen sharing succeeds
        /// and hidden otherwise.
        /// </summary>
        private readonly TrainingFullScreenWindow _trainingFullScreenWindow;

        /// <summary>
        /// The view model currently subscribed to, kept so its handlers can be removed before a new
        /// DataContext is attached.
        /// </summary>
        private GuestCourseLivePageViewModel _viewModel;

        private readonly System.Windows.Media.Animation.DoubleAnimation _doubleAnimation;

        private bool _isFullScreen;

        private Visibility _cameraFullScreenBtnVisiblity;

        /// <summary>
        /// Links the preview and bubbling mouse-down handlers. PreviewMouseDown sets it to false
        /// when it closes an open pupMore popup and to true otherwise.
        /// </summary>
        private bool IsPupMore = false;

        public GuestCourseLiveWindow()
        {
            _trainingFullScreenWindow = new TrainingFullScreenWindow();
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
            // Each of the three registrations passes false, and each factory builds a new window
            // owned by this one every time it is called.
            uiManager.RegisterPageCreator<IGuestTeacherConfigPageViewModel>(() =>
            {
                TeacherConfigWindow configWindow = new TeacherConfigWindow(this);
                return configWindow;
            }, false);
            uiManager.RegisterPageCreator<IGuestCameraRegionSettingPageViewModel>(() =>
            {
                CameraRegionSettingWindow configWindow = new CameraRegionSettingWindow(this);
                return configWindow;
            }, false);
            uiManager.RegisterPageCreator<IGuestBackgroundSettingPageViewModel>(() =>
            {
                BackgroundImageSettingWindow configWindow = new BackgroundImageSettingWindow(this);
                return configWindow;
            }, false);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //首先判断_viewModel是否为空，在注销Disconnect事件
            if (_viewModel != null)
            {
                _viewModel.ShareScreenHandler -= OnShareScreenHandler;
                _viewModel.Disconnect -= OnDisconnect;
            }

            _viewModel = DataContext as GuestCourseLivePageViewModel;
            if (_viewModel != null)
            {
                _viewModel.ShareScreenHandler += OnShareScreenHandler;
                _viewModel.Disconnect += OnDisconnect;
            }
            // The companion window receives the DataContext even when it is not a
            // GuestCourseLivePageViewModel, so both windows bind the same object.
            _trainingFullScreenWindow.DataContext = DataContext;
        }

        private void OnDisconnect()
        {
            // Dispatcher.Invoke closes the three popups on the window's thread, whichever thread
            // raises Disconnect.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SpeakerPopup.IsOpen = false;
                MicPopup.IsOpen = false;
                pupMore.IsOpen = false;
            }));
        }

        private void OnShareScreenHandler(object sender, bool success)
        {
            if (success)
            {
                // Hidden rather than closed, so the failure branch can make this window visible
                // again.
                Visibility = Visibility.Hidden;
                _trainingFullScreenWindow.Show();
            }
            else
            {
                Visibility = Visibility.Visible;
                _trainingFullScreenWindow.Hide();
            }
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is always cancelled. The close command runs only while the window is visible
            // and the login status is Success; in any other case the window simply stays open.
            e.Cancel = true;
            if (Visibility == Visibility.Visible)
            {
                if (DataContext is GuestCourseLivePageViewModel viewModel)
                {
                    ILoginManager loginManager = AppManager.Instance.GetManager<ILoginManager>();
                    if (loginManager.LoginArgs != null && loginManager.LoginArgs.LoginStatus == Alsaren.vCloud.Protocol.Infrastructures.LoginStatus.Success)
                    {
                        viewModel.CloseCommand.Execute(null);
                    }
                    
                }
            }
        }

        protected override void OnClosedRequest(object sender, System.EventArgs eventArgs)
        {
            // The device manager is looked up first, so the dispatched action only hides the
            // window and stops local mic and speaker output.
            IPlatformManager platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            IDeviceManager deviceManager = platformManager.DeviceManager;
            this.Dispatcher.Invoke(new Action(() =>
            {
                Hide();
                deviceManager.StopPlayMic(Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.MicPlaySource.Local, true);
                SpeakerPlayHelper.Instance.StopWaveOut();
            }));
        }

        private void OnSpeakerImageButtonClick(object sender, RoutedEventArgs e)
        {
            this.SpeakerPopup.IsOpen = true;
        }

        private void OnMicImageButtonClick(object sender, RoutedEventArgs e)
        {
            this.MicPopup.IsOpen = true;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            base.OnLoaded(sender, routedEventArgs);

            this.BeginAnimation(LeftProperty, _doubleAnimation);

            if (DataContext is GuestCourseLivePageViewModel viewModel)
            {
                // The primary screen's pixel size (for example 1920 by 1080) is passed to the view
                // model once the window has loaded.
                viewModel.ScreenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                viewModel.ScreenHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            }
        }

        private async void ImageMore_Click(object sender, RoutedEventArgs e)
        {
            // Task.Yield defers the toggle to a later dispatcher turn, after the current input
            // handling has finished.
            await System.Threading.Tasks.Task.Yield();
            if (pupMore.IsOpen) pupMore.IsOpen = false;
            else pupMore.IsOpen = true;
        }

        private void BaseWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsPupMore)
            {
                pupMore.IsOpen = false;
                IsPupMore = true;
            }
        }

        private void BaseWindow_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any mouse press in the window closes an open popup and clears IsPupMore. A press
            // while the popup is closed sets IsPupMore, so the bubbling BaseWindow_MouseDown
            // handler then sets IsOpen to false.
            if (pupMore.IsOpen)
            {
                pupMore.IsOpen = false;
                IsPupMore = false;
            }
            else IsPupMore = true;
        }
    }
}
