/*
 * Code-behind for a camera check step. The user's answer replaces the start panel with a success
 * panel or an error panel and shows a retest button, and retest brings back the start panel. Each
 * size change fits the camera preview to the enclosing DetectionAssistantWindow.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// CameraDetectionItemView.xaml 的交互逻辑
    /// </summary>
    public partial class CameraDetectionItemView
    {
        public CameraDetectionItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Of the three panels, only the success panel is left visible, and the retest button
        /// appears.
        /// </summary>
        private void SeeClick(object sender, RoutedEventArgs e)
        {
            StartPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Visible;
            ErrorPanel.Visibility = Visibility.Collapsed;
            TestBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// This is the same switch as SeeClick, but it leaves only the error panel visible.
        /// </summary>
        private void NoSeeClick(object sender, RoutedEventArgs e)
        {
            StartPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;
            ErrorPanel.Visibility = Visibility.Visible;
            TestBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Restores the initial state: the start panel is shown, and both result panels and the
        /// retest button are hidden.
        /// </summary>
        private void OnReTest(object sender, RoutedEventArgs e)
        {
            StartPanel.Visibility = Visibility.Visible;
            SuccessPanel.Visibility = Visibility.Collapsed;
            ErrorPanel.Visibility = Visibility.Collapsed;
            TestBtn.Visibility = Visibility.Collapsed;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Outside a DetectionAssistantWindow, the preview keeps its size.
            var detectionAssistantWindow = UIHelper.FindVisualParent<DetectionAssistantWindow>(this);

            if (detectionAssistantWindow != null)
            {
                // The height is half the window height, with the DPI scale divided out, and the
                // width is 4/3 of that. At DpiY 192, a window 1080 high gives scale 2, height 270
                // and width 360.
                var scale = ScreenHelper.DpiY / 96;
                var height = detectionAssistantWindow.ActualHeight / scale / 2;

                var width = height * 4 / 3; //4:3的比例

                CameraView.Width = width;
                CameraView.Height = height;
            }
        }
    }
}
