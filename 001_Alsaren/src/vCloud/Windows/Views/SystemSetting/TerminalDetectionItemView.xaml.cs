/*
 * Walks the user through a terminal and camera detection check by showing one of seven panels at a
 * time. Each answer button picks the matching panel. OnReTest returns to the start panel, counts
 * the attempt and passes the count to the view model's ReTestCommand. After the first retest, the
 * answers other than "both" lead to a retry panel, and after the second they lead to the contact
 * panel. A size handler keeps the terminal view at 4:3, sized from the hosting window's height.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using vCloud.Windows.Helpers;
using BitmapSourceHelper = vCloud.Windows.Helpers.BitmapSourceHelper;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// TerminalDetectionItemView.xaml 的交互逻辑
    /// </summary>
    public partial class TerminalDetectionItemView : UserControl
    {
        public TerminalDetectionItemView()
        {
            InitializeComponent();

            // Both result images are loaded once, when the control is constructed.
            FailImage.Source = BitmapSourceHelper.BytesToBitmapSource(LoadImageHelper.LoadImageBytes("SendFail", false), "");
            SuccessImage.Source = BitmapSourceHelper.BytesToBitmapSource(LoadImageHelper.LoadImageBytes("SendSuccess", false), "");
        }

        /// <summary>
        /// 仅终端
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnlyTerminalClick(object sender, RoutedEventArgs e)
        {
            // CheckRetryCount has already shown the retry or contact panel when it returns true,
            // so the answer's own panel is skipped.
            if (CheckRetryCount())
            {
                return;
            }
            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Visible;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 什么都没有
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NothingClick(object sender, RoutedEventArgs e)
        {
            if (CheckRetryCount())
            {
                return;
            }

            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Visible;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 仅摄像机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnlyCameraClick(object sender, RoutedEventArgs e)
        {
            if (CheckRetryCount())
            {
                return;
            }

            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Visible;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 都有
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BothClick(object sender, RoutedEventArgs e)
        {
            // This answer never checks the retry count, so it reaches the success panel on any
            // attempt.
            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Incremented only by OnReTest and never reset here; from 3 on, CheckRetryCount returns
        /// false again and answers show their own panels.
        /// </summary>
        private int _testCount = 0;
        private void OnReTest(object sender, RoutedEventArgs e)
        {
            // Back to the start panel so the user can answer again after the new test.
            StartPanel.Visibility = Visibility.Visible;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;

            // The count is incremented first, so the command receives 1 on the first retest. It is
            // still incremented when the DataContext is not a TerminalTestItem and the command is
            // skipped.
            _testCount++;
            (this.DataContext as TerminalTestItem)?.ReTestCommand.Execute(_testCount);
        }

        private void ShowRetryPanel()
        {
            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Collapsed;
            RetryPanel.Visibility = Visibility.Visible;
            SuccessPanel.Visibility = Visibility.Collapsed;
        }

        private void ShowContactPanel()
        {
            StartPanel.Visibility = Visibility.Collapsed;
            OnlyTerminalPanel.Visibility = Visibility.Collapsed;
            OnlyCameraPanel.Visibility = Visibility.Collapsed;
            NothingPanel.Visibility = Visibility.Collapsed;
            FailPanel.Visibility = Visibility.Visible;
            RetryPanel.Visibility = Visibility.Collapsed;
            SuccessPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The mapping is: 0 gives false, 1 shows the retry panel, 2 shows the contact panel, and 3
        /// or more gives false.
        /// </summary>
        private bool CheckRetryCount()
        {
            if (_testCount == 1)
            {
                ShowRetryPanel();
                return true;
            }
            if (_testCount == 2)
            {
                ShowContactPanel();
                return true;
            }
            return false;
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizing follows the ancestor DetectionAssistantWindow; outside such a window nothing
            // is resized.
            var window = UIHelper.FindVisualParent<DetectionAssistantWindow>(this);
            if (window == null) return;

            var allWidth = window.ActualWidth;
            var allHeight = window.ActualHeight;
            // The sizes come from the window, not from the control's new size. For example, a
            // window height of 600 gives a view height of 300 and a width of 300 * 4 / 3 = 400.
            var t = allHeight / 2;
            var t1 = t * 4 / 3;

            TerminalView.Width = t1;
            TerminalView.Height = t;
        }
    }
}
