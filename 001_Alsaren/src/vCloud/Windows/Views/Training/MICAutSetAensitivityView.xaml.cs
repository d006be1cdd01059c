/*
 * Lets the user test the microphone chosen in the "SystemMIC" parameter. A button turns the device
 * manager's IsMicTesting flag and mic playback on or off. While the flag is set, a background task
 * polls every 100 ms and sends the selected device's peak level to PeakProgressBar on the UI
 * thread. The selected device is found by matching the parameter value against the IDs of active
 * NAudio capture endpoints. Becoming visible picks the play source and subscribes to parameter
 * changes, and becoming hidden stops testing and unsubscribes. Every stop path clears the shared
 * IsMicTesting flag, and that flag is what ends the polling loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NAudio.CoreAudioApi;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Views.Training;

// ReSharper disable once CheckNamespace
namespace vCloud.Windows.Views.Training
{
    /// <summary>
    ///     Interaction logic for MICAutSetAensitivityView.xaml
    /// </summary>
    public partial class MICAutSetAensitivityView
    {
        private readonly EnumStringParameter _systemMicParameter;
        private WasapiCapture _wasapiCapture;
        /// <summary>
        /// Written by SetSelectedMicDevice on the UI thread and read by the polling task and
        /// RenderPeakProgressBar. It is null when no active capture device matches the parameter.
        /// </summary>
        private MMDevice _selectedMicDevice;
        private IDeviceManager _deviceManager;
        /// <summary>
        /// Set each time the view becomes visible. Only the Main source gets EliminateNoise after
        /// playback stops.
        /// </summary>
        private  MicPlaySource _micPlaySource;
        /// <summary>
        /// Resolves the device manager and the "SystemMIC" parameter from the AppManager managers
        /// once, when the view is constructed.
        /// </summary>
        public MICAutSetAensitivityView()
        {
            InitializeComponent();
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _deviceManager = platformManager.DeviceManager;
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _systemMicParameter = systemManager.GetParameter<EnumStringParameter>("SystemMIC");
        }

        /// <summary>
        /// Re-resolves the device for the new parameter value. If a test is running, it is stopped
        /// and the meter and button are reset to idle, so the user has to start a new test for the
        /// new device.
        /// </summary>
        private void OnMicChanged(object sender, EventArgs e)
        {
            SetSelectedMicDevice();
            if (_deviceManager.IsMicTesting)
            {
                // Clearing the flag first makes the polling loop in StartCaptureMicVolume exit on
                // its next pass.
                _deviceManager.IsMicTesting = false;
                _deviceManager.StopPlayMic(_micPlaySource, false);
                if (_micPlaySource == MicPlaySource.Main)
                {
                    _deviceManager.EliminateNoise();
                }
                PeakProgressBar.Value = 0;
                TestMicButton.Content = TranslateHelper.Translate("MICTest");
            }
        }


        /// <summary>
        /// Picks the active capture endpoint whose ID equals the parameter value. If nothing
        /// matches, the field becomes null. If the parameter is empty or an exception is thrown,
        /// the previous selection is kept and only a log line is written.
        /// </summary>
        private void SetSelectedMicDevice()
        {
            try
            {
                var mic = _systemMicParameter.Value;
                var devices = (new MMDeviceEnumerator()).EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).ToList();
                // An empty device list is only logged; the lookup below then yields null.
                if (devices == null || devices.Count() == 0)
                {
                    Logger.WriteLineError(string.Format("Audio devices is null or empty{0}", devices?.Count()));
                }

                if (!string.IsNullOrEmpty(mic))
                {
                    _selectedMicDevice = devices.FirstOrDefault(d => d.ID == mic);
                }
                else
                {
                    Logger.WriteLineError("Mic parameter value is null while filter the selected mic device");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("SetSelectedMicDevice in SetSelectedMicDevice eror: {0}", ex));
            }
        }

        /// <summary>
        /// Toggles the test on or off. The stop branch matches OnMicChanged.
        /// </summary>
        private void OnMicTest(object sender, RoutedEventArgs e)
        {
            if (_deviceManager.IsMicTesting)
            {
                _deviceManager.IsMicTesting = false;
                _deviceManager.StopPlayMic(_micPlaySource, false);
                if (_micPlaySource == MicPlaySource.Main)
                {
                    _deviceManager.EliminateNoise();
                }
                PeakProgressBar.Value = 0;
                TestMicButton.Content = TranslateHelper.Translate("MICTest");
            }
            else
            {
                // The flag must be set before StartCaptureMicVolume, or its loop would see false
                // and exit at once.
                _deviceManager.IsMicTesting = true;
                _deviceManager.StartPlayMic(_micPlaySource);
                StartCaptureMicVolume();
                TestMicButton.Content = TranslateHelper.Translate("StopMICTest");
            }
        }

        /// <summary>
        /// Runs the meter loop on a thread-pool thread so the UI thread is never blocked by the
        /// sleep.
        /// </summary>
        private void StartCaptureMicVolume()
        {
            Task.Run(() =>
            {
                try
                {
                    if (_deviceManager == null)
                    {
                        var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                        _deviceManager = platformManager.DeviceManager;
                    }

                    // The flag is read again on every pass, so any stop path ends the loop within
                    // about 100 ms, giving roughly ten meter updates per second.
                    while (_deviceManager.IsMicTesting)
                    {
                        if (_selectedMicDevice != null)
                        {
                            // PeakProgressBar can only be touched on the UI thread. BeginInvoke
                            // queues the update without making the worker wait for it.
                            Dispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(RenderPeakProgressBar));
                        }

                        Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("Error happed while start capture mic volume{0}", ex));
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread. The device is checked again here because SetSelectedMicDevice may
        /// have set it to null after this call was queued.
        /// </summary>
        private void RenderPeakProgressBar()
        {
            try
            {
                if (null == _selectedMicDevice)
                {
                    Logger.WriteLineError("SelectedMicDevice is null while do prgoress set");
                    return;
                }

                if (null == _selectedMicDevice.AudioMeterInformation)
                {
                    Logger.WriteLineError("AudioMeterInformation is null while do prgoress set");
                    return;
                }

                // NAudio reports MasterPeakValue as a value from 0 to 1.
                PeakProgressBar.Value = _selectedMicDevice.AudioMeterInformation.MasterPeakValue;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Exception happens while set peak progress bar value{0}", ex));
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // True means the view has just become visible.
            var oldValue = (bool)e.NewValue;
            if (oldValue)
            {
                var parentDeviceSettingView = UIHelper.FindVisualParent<DeviceSettingView>(this);
                // Main when the view sits inside a DeviceSettingView, External otherwise.
                _micPlaySource = parentDeviceSettingView == null ? MicPlaySource.External : MicPlaySource.Main;
                // Paired with the unsubscribe in the hidden branch, so parameter changes are
                // followed only while the view is shown.
                _systemMicParameter.ValueChanged += OnMicChanged;
                SetSelectedMicDevice();
            }
            else
            {
                // Cleared right away to stop the polling loop. StopPlayMic is queued on the
                // dispatcher, so it runs after this handler, which means after EliminateNoise
                // below.
                _deviceManager.IsMicTesting = false;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal,new Action(() =>
                {
                    _deviceManager.StopPlayMic(_micPlaySource, false);
                }));
                if (_micPlaySource == MicPlaySource.Main)
                {
                    _deviceManager.EliminateNoise();
                }
                _systemMicParameter.ValueChanged -= OnMicChanged;
            }
        }
    }
}
