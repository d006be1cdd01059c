/*
 * Hosts the teacher's live-course window and swaps it for a full-screen window while screen
 * sharing runs. When the data context changes, the window binds to the course view model's
 * share-screen and disconnect events and hands the same data context to the full-screen window, so
 * both show one view model. A share-screen result of true collapses this window and shows the
 * full-screen one, and false reverses that. Closing is always cancelled; teardown runs through the
 * close request, which hides the window and stops course audio. A mouse-down flag and the "more"
 * button click work together to open and close the extra-options popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.IUS.Common.Log;
// using Alsaren.IUS.Common.Utilities.Extensions; (declared by no version; nothing used from it)
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Push.Configuration;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TeacherCourseLiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TeacherCourseLiveWindow : BaseWindow
    {
        /// <summary>
        /// Created before InitializeComponent, so it already exists whenever a data context change
        /// hands it the shared view model.
        /// </summary>
        private readonly TrainingFullScreenWindow _trainingFullScreenWindow;
        private TeacherCourseLivePageViewModel _viewModel;
        private bool _isFullScreen;
        private Visibility _cameraFullScreenBtnVisiblity;
        /// <summary>
        /// Registers creators for the configuration, camera-region and background pages, each given
        /// this window as its constructor argument.
        /// </summary>
        public TeacherCourseLiveWindow()
        {
            _trainingFullScreenWindow = new TrainingFullScreenWindow();

            InitializeComponent();

            CaptionElements = new[] { Header };

            IUIManager ius = AppManager.Instance.GetManager<IUIManager>();

            ius.RegisterPageCreator<ITeacherConfigPageViewModel>(() => new TeacherConfigWindow(this),
                false);

            ius.RegisterPageCreator<ICameraRegionSettingPageViewModel>(() => new CameraRegionSettingWindow(this),
                false);

            ius.RegisterPageCreator<IBackgroundSettingPageViewModel>(() => new BackgroundImageSettingWindow(this),
              false);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the previous view model first means a rebinding does not deliver
            // share-screen results to this window twice.
            if (_viewModel != null)
            {
                _viewModel.ShareScreenHandler -= OnShareScreenHandler;
            }

            _viewModel = DataContext as TeacherCourseLivePageViewModel;
            if (_viewModel != null)
            {
                _viewModel.TeacherChatLiveManager.Disconnected += OnDisconnected;
                _viewModel.ShareScreenHandler += OnShareScreenHandler;
            }

            _trainingFullScreenWindow.DataContext = DataContext;
        }

        private void OnDisconnected()
        {
            // Runs the popup change on the window's dispatcher, because the popup is a UI element
            // and the event may be raised on another thread.
            Dispatcher.Invoke(() =>
            {
                pupMore.IsOpen = false;
            });
        }

        private void OnShareScreenHandler(object sender, bool success)
        {
            // True hides this window behind the full-screen one; false brings this window back and
            // hides the full-screen one.
            if (success)
            {
                Visibility = Visibility.Collapsed;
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
            // The close is always cancelled, so the window stays alive; when it is visible and the
            // user is logged in, the view model's CloseCommand is run instead.
            e.Cancel = true;
            if (Visibility == Visibility.Visible)
            {
                if (DataContext is TeacherCourseLivePageViewModel viewModel)
                {
                    ILoginManager lm = AppManager.Instance.GetManager<ILoginManager>();

                    if (lm.LoginArgs != null && lm.LoginArgs.LoginStatus == Alsaren.vCloud.Protocol.Infrastructures.LoginStatus.Success)
                    {
                        viewModel.CloseCommand.Execute();
                    }
                }
            }
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // Hides the window, then stops course microphone playback and speaker wave output, all
            // in one dispatcher call.
            IPlatformManager platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var deviceMgr = platformManager.DeviceManager;
            Dispatcher.Invoke(() =>
            {
                Hide();
                deviceMgr.StopPlayMic(MicPlaySource.Course, true);
                SpeakerPlayHelper.Instance.StopWaveOut();
            });
        }

        private void OnSpeakerImageButtonClick(object sender, RoutedEventArgs e)
        {
            SpeakerPopup.IsOpen = true;
        }

        private void OnMicImageButtonClick(object sender, RoutedEventArgs e)
        {
            MicPopup.IsOpen = true;
        }

        private void ImageConnect_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is TeacherCourseLivePageViewModel vm)
            {
                // Opens the guest panel only while the disconnect command is not visible.
                if (vm.DisconCommand.IsVisible == false)
                {
                    vm.IsGuestOpen = true;
                }
            }
        }
        /// <summary>
        /// Set by the preview mouse-down handler, which runs before the click. Example: with the
        /// popup closed, mouse-down sets this true and the click opens the popup; with the popup
        /// open, mouse-down closes it and sets this false, so the click does not reopen it.
        /// </summary>
        private bool IsPupMore;
        private async void ImageMore_Click(object sender, RoutedEventArgs e)
        {
            if (IsPupMore)
            {
                pupMore.IsOpen = true;
                IsPupMore = true;
            }

        }

        private void BaseWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
           
            if (pupMore.IsOpen)
            {
                pupMore.IsOpen = false;
                IsPupMore = false;
            }
            else
            {
                IsPupMore = true;
            }
        }
    }
}
