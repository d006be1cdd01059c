/*
 * Lets the user check a speaker by playing a language-specific test sound on the device picked in
 * SpeakerComboBox and then saying whether it was heard. OnTestClick sets the volume and starts
 * playback through TrtcTester, whose callback moves the peak bar. OnHeared and OnNoHeared record
 * the answer by showing the success or error panel and stopping playback. Changing the device or
 * hiding the control also stops playback, and a device change resets the buttons.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// SpeakerDetectionItemView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeakerDetectionItemView : UserControl
    {
        IPlatformManager _platformManager;
        public SpeakerDetectionItemView()
        {
            InitializeComponent();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
        }

        /// <summary>
        /// The panels switch to the answer state before the device check, so with nothing selected
        /// the answer buttons still show but no sound is played.
        /// </summary>
        private void OnTestClick(object sender, RoutedEventArgs e)
        {
            this.SuccessPanel.Visibility = Visibility.Collapsed;
            this.ErrorPanel.Visibility = Visibility.Collapsed;
            this.TestBtn.Visibility = Visibility.Collapsed;
            this.SetResultPanel.Visibility = Visibility.Visible;
            this.PeakProgressBar.Visibility = Visibility.Visible;

            if (this.SpeakerComboBox.SelectedItem is Windows.Utilities.AudioDeviceInfo info)
            {
                var scanId = Assembly.GetEntryAssembly().FullName.Split(',').First();
                string path = string.Empty;
                // Only the language value "Chinese" picks the ZH clip; every other language gets
                // the EN clip.
                if(TranslateHelper.CurrentLanguage == "Chinese")
                {
                    path = "./Resources/Audios/SoundtestZH.wav";
                }
                else
                {
                    path = "./Resources/Audios/SoundtestEN.wav";
                }
                // The slider value is truncated to a whole number, so 42.7 becomes 42.
                Windows.Utilities.TrtcTester.Instance.SetSpeakerVolume((uint)this.SpeakerVolume.Value);
                Windows.Utilities.TrtcTester.Instance.StartSpeakerTest(info.Id, path , this.SpeakerTestCallBack);
            }
        }

        /// <summary>
        /// Runs for each level report; a level of 50 sets the bar to 0.5.
        /// </summary>
        private void SpeakerTestCallBack(uint volume)
        {
            
            this.PeakProgressBar.Value = volume * 1f / 100f;
        }

        /// <summary>
        /// The verdict comes from the user, not from the measured levels. This handler and
        /// OnNoHeared differ only in which panel they show.
        /// </summary>
        private void OnHeared(object sender, RoutedEventArgs e)
        {
            this.SetResultPanel.Visibility = Visibility.Collapsed;
            this.PeakProgressBar.Visibility = Visibility.Collapsed;
            this.SuccessPanel.Visibility = Visibility.Visible;
            this.TestBtn.Visibility = Visibility.Visible;
            this.TestBtn.Content = TranslateHelper.Translate("ReTest");

            Windows.Utilities.TrtcTester.Instance.StopSpeakerTest();
        }

        private void OnNoHeared(object sender, RoutedEventArgs e)
        {
            this.SetResultPanel.Visibility = Visibility.Collapsed;
            this.PeakProgressBar.Visibility = Visibility.Collapsed;
            this.ErrorPanel.Visibility = Visibility.Visible;
            this.TestBtn.Visibility = Visibility.Visible;
            this.TestBtn.Content = TranslateHelper.Translate("ReTest");

            Windows.Utilities.TrtcTester.Instance.StopSpeakerTest();
        }

        /// <summary>
        /// Drops any result shown for the previous device and restores the first-run button label.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SuccessPanel.Visibility = Visibility.Collapsed; 
            this.ErrorPanel.Visibility = Visibility.Collapsed;
            this.TestBtn.Visibility = Visibility.Visible;
            this.SetResultPanel.Visibility = Visibility.Collapsed;
            this.PeakProgressBar.Visibility = Visibility.Collapsed;

            Windows.Utilities.TrtcTester.Instance.StopSpeakerTest();
            this.TestBtn.Content = TranslateHelper.Translate("ClickTestSpeaker");
        }

        /// <summary>
        /// Only hiding acts, so playback does not go on behind another page.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var visible = (bool)e.NewValue;
            if (!visible)
            {
                Windows.Utilities.TrtcTester.Instance.StopSpeakerTest();
            }
        }
    }
}
