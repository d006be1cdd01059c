/*
 * Runs a pass-or-fail microphone check on the device chosen in MicComboBox. OnMicTest starts
 * capture through TrtcTester, whose callback stores loud enough levels in _voiceList and moves the
 * peak bar. GetMicResult then waits on a background task, judges the list and calls StopTest on
 * the UI dispatcher. StopTest resets the panels, ends capture and writes Perfect or Bad into a
 * MicTestItem data context. _tokenSource ties each wait to the test that started it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// Interaction logic for MicDetectionItemView.xaml
    /// </summary>
    public partial class MicDetectionItemView : UserControl
    {
        /// <summary>
        /// Cancelled by a retest, a device change or StopTest, so an older wait can no longer
        /// report a result.
        /// </summary>
        private CancellationTokenSource _tokenSource = null;
        /// <summary>
        /// Holds the levels above 5 seen during the current test; it is cleared at each start and
        /// counted by GetMicResult.
        /// </summary>
        private IList<float> _voiceList = new List<float>();
        public MicDetectionItemView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The button is relabelled for retesting before it is hidden. With no device selected
        /// nothing is captured and the test fails at once.
        /// </summary>
        private void OnMicTest(object sender, RoutedEventArgs e)
        {
            this.TestMicButton.Content = TranslateHelper.Translate("ReTest");
            this.TestMicButton.Visibility = Visibility.Collapsed;
            this.TestingPanel.Visibility = Visibility.Visible;
            this.TestErrorPanel.Visibility = Visibility.Collapsed;
            this.TestSuccessPanel.Visibility = Visibility.Collapsed;
            this._voiceList.Clear();
            if (this.MicComboBox.SelectedItem is Windows.Utilities.AudioDeviceInfo info)
            {
                var speaker = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.ISystemManager>().GetParameter<EnumStringParameter>("SystemSpeaker")?.Value ?? string.Empty;
                Windows.Utilities.TrtcTester.Instance.StartMicTest(info.Id, speaker, this.MicTestResultCallBack);
                this.GetMicResult();
                return;
            }
            this.StopTest(false);
        }

        /// <summary>
        /// Only levels above 5 count as voice. The bar takes the level divided by 100, so a level
        /// of 80 shows as 0.8.
        /// </summary>
        private void MicTestResultCallBack(uint volume)
        {
            if (volume > 5)
            {
                this._voiceList.Add(volume);
            }
            this.PeakProgressBar.Value = volume * 1f / 100f;
        }

        /// <summary>
        /// Also ends capture and cancels the wait, so calling it early ends a running test. Quality
        /// is written only when the data context is a MicTestItem.
        /// </summary>
        private void StopTest(bool reachVoice)
        {
            this.TestMicButton.Visibility = Visibility.Visible;
            this.TestingPanel.Visibility = Visibility.Collapsed;
            this.TestErrorPanel.Visibility = reachVoice ? Visibility.Collapsed : Visibility.Visible;
            this.TestSuccessPanel.Visibility = reachVoice ? Visibility.Visible : Visibility.Collapsed;
            Windows.Utilities.TrtcTester.Instance.StopMicTest();
            this.PeakProgressBar.Value = 0;
            _tokenSource?.Cancel();
            if (this.DataContext is MicTestItem micTestItem)
            {
                micTestItem.Quality = reachVoice ? Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces.Quality.Perfect: Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces.Quality.Bad;
            }
        }

        /// <summary>
        /// A previous wait that is still running is cancelled first, so only the newest test can
        /// call StopTest.
        /// </summary>
        private void GetMicResult()
        {
            if (this._tokenSource != null && !this._tokenSource.IsCancellationRequested)
            {
                this._tokenSource.Cancel();
            }
            this._tokenSource = new CancellationTokenSource();
            var token = this._tokenSource.Token;
            Task.Run(() =>
            {
                var time = 3;
                var reachVocie = false;
                // Checks after each 5-second sleep, at most 3 times. Once 6 or more voiced levels
                // are stored, the test passes at that check (5, 10 or 15 s); otherwise it fails
                // after 15 s. Cancellation is seen only when a sleep ends.
                while (time > 0 && !token.IsCancellationRequested)
                {
                    time--;
                    System.Threading.Thread.Sleep(5000);

                    if (this._voiceList.Count > 5)
                    {
                        reachVocie = true;
                        break;
                    }

                }
                // A cancelled wait returns without touching the view, leaving the state set by
                // whoever cancelled it.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // StopTest changes controls, so it runs on the main dispatcher instead of this
                // pool thread.
                AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    this.StopTest(reachVocie);
                });
            }, token);
        }

        /// <summary>
        /// Hiding only stops capture. A pending wait is not cancelled and still reports when its
        /// time ends.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var visible = (bool)e.NewValue;
            if(!visible)
                Windows.Utilities.TrtcTester.Instance.StopMicTest();
        }

        /// <summary>
        /// Returns the view to its untested state and first-run label for the new device. Quality
        /// is left as it was.
        /// </summary>
        private void MicSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.TestMicButton.Visibility = Visibility.Visible;
            this.TestingPanel.Visibility = Visibility.Collapsed;
            this.TestErrorPanel.Visibility = Visibility.Collapsed;
            this.TestSuccessPanel.Visibility = Visibility.Collapsed;

            Windows.Utilities.TrtcTester.Instance.StopMicTest();
            this.PeakProgressBar.Value = 0;
            _tokenSource?.Cancel();
            this.TestMicButton.Content = TranslateHelper.Translate("MICTest");
        }
    }
}
