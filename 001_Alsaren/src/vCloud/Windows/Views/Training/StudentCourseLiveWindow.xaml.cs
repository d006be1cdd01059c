/*
 * The live course window for students opens maximized and can show on a secondary screen. Closing
 * it hides the window through the view model's CloseCommand. A full-screen toggle rearranges the
 * layout, and while in full screen the window stays topmost only while it is active. A mic peak
 * meter polls while PeakProgressBar is visible, using the device manager's IsMicTesting flag to
 * end its loop.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using BaseCoursePageViewModel = Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.BasePageViewModel;
using vCloud.Windows.Views.Training;

namespace vCloud.Windows.Views.Training
{
    public partial class StudentCourseLiveWindow : BaseWindow
    {
        private readonly IDeviceManager _deviceManager;
        private readonly EnumStringParameter _systemMicParameter;
        private MMDevice _selectedMicDevice;
        private MicPlaySource _micPlaySource;
        /// <summary>
        /// Tracks the full-screen toggle. The Exit command also resets it.
        /// </summary>
        private bool _isFullScreen;

        public StudentCourseLiveWindow()
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { Header };
            NeedShowOnSecondaryScreen = true;
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _deviceManager = platformManager.DeviceManager;
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _systemMicParameter = systemManager.GetParameter<EnumStringParameter>("SystemMIC");

        }

        /// <summary>
        /// A window that is already visible is only brought to the front. Either way, it ends up
        /// maximized.
        /// </summary>
        protected override void DoShow()
        {
            if (Visibility == Visibility.Visible)
            {
                Visibility = Visibility.Visible;
                Activate();
            }
            else
            {
                base.DoShow();
            }

            WindowState = WindowState.Maximized;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled so the window can be shown again. CloseCommand runs only
            // while the window is visible, and the hide itself comes through OnClosedRequest.
            e.Cancel = true;
            if (Visibility == Visibility.Visible)
            {
                var viewModel = DataContext as BaseCoursePageViewModel;
                viewModel?.CloseCommand.Execute(null);
            }
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            // Hide runs on the UI thread whatever thread raised the request.
            Dispatcher.Invoke(Hide);
        }

        private void OnFullScreenButtonClick(object sender, RoutedEventArgs e)
        {
            _isFullScreen = !_isFullScreen;
            if (_isFullScreen)
            {
                SetToFullScreen();
            }
            else
            {
                SetToNormal();
            }
        }

        /// <summary>
        /// Undoes SetToFullScreen. It detaches the Activated and Deactivated handlers, gives the
        /// settings panel its column back with span 1, and resets HintView to hidden with full
        /// opacity.
        /// </summary>
        private void SetToNormal()
        {
            Topmost = false;
            WindowState = WindowState.Normal;
            Header.Visibility = Visibility.Visible;
            HintView.Visibility = Visibility.Hidden;
            HintView.Opacity = 1;
            Activated -= OnActivated;
            Deactivated -= OnDeactivated;
            SettingPanel.Visibility = Visibility.Visible;
            TrainingCameraChatView.IsFullScreen = false;
            PlayerPanel.SetValue(Grid.ColumnSpanProperty, 1);
            FullScreenButton.ImageSource = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/Images/LiveToFullScreen.png", UriKind.Absolute));
        }

        /// <summary>
        /// The _isFullScreen toggle makes this alternate with SetToNormal, so the handlers added
        /// here are removed before they could be added a second time.
        /// </summary>
        private void SetToFullScreen()
        {
            Topmost = true;
            WindowState = WindowState.Maximized;
            Header.Visibility = Visibility.Collapsed;
            Activated += OnActivated;
            Deactivated += OnDeactivated;
            HintView.Visibility = Visibility.Visible;
            TrainingCameraChatView.IsFullScreen = true;
            PlayerPanel.SetValue(Grid.ColumnSpanProperty, 2);
            SettingPanel.Visibility = Visibility.Collapsed;
            FullScreenButton.ImageSource = new BitmapImage(new System.Uri(@"pack://application:,,,/Resources/Images/LiveToNormalScreen.png", UriKind.Absolute));
        }

        /// <summary>
        /// Drops topmost when the user switches away, so other windows can come in front.
        /// </summary>
        private void OnDeactivated(object sender, EventArgs e)
        {
            var w = sender as Window;
            if (w != null) { w.Topmost = false; }
        }

        private void OnActivated(object sender, EventArgs e)
        {
            var w = sender as Window;
            if (w != null) { w.Topmost = true; }
        }

        /// <summary>
        /// Leaves full screen; it does nothing when the window is already normal.
        /// </summary>
        private void OnExitExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_isFullScreen)
            {
                SetToNormal();
                _isFullScreen = false;
            }
        }

        /// <summary>
        /// If no active capture device has the parameter's ID, the selection becomes null and the
        /// meter is not updated.
        /// </summary>
        private void SetSelectedMicDevice()
        {
            try
            {
                var mic = _systemMicParameter.Value;
                if (_micPlaySource == MicPlaySource.Main)
                {
                    mic = _systemMicParameter.Value;
                }
                var devices = (new MMDeviceEnumerator()).EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList();
                _selectedMicDevice = devices.FirstOrDefault(d => d.ID == mic);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("SetSelectedMicDevice in SetSelectedMicDevice eror: {0}", ex));
            }
        }

        /// <summary>
        /// Polls every 100 ms while IsMicTesting stays true. The queued lambda reads
        /// _selectedMicDevice when it runs on the UI thread.
        /// </summary>
        private void StartCaptureMicVolume()
        {
            Task.Run(() =>
            {
                while (_deviceManager.IsMicTesting)
                {
                    if (_selectedMicDevice != null)
                    {
                        Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                         {
                             PeakProgressBar.Value = _selectedMicDevice.AudioMeterInformation.MasterPeakValue;
                         }));
                    }

                    Thread.Sleep(100);
                }
            });
        }

        /// <summary>
        /// Becoming visible sets the flag before starting the loop, and becoming hidden clears it,
        /// which ends the loop. No mic playback is started here.
        /// </summary>
        private void PeakProgressBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool)e.NewValue;
            if (oldValue)
            {
                var parentDeviceSettingView = UIHelper.FindVisualParent<DeviceSettingView>(this);
                _micPlaySource = parentDeviceSettingView == null ? MicPlaySource.External : MicPlaySource.Main;
                _deviceManager.IsMicTesting = true;
                SetSelectedMicDevice();
                StartCaptureMicVolume();
            }
            else
            {
                _deviceManager.IsMicTesting = false;
            }
        }
    }
}
