/*
 * Code-behind for a window with a collapsible participant list. A button toggles the list, rotates
 * its own icon and reports the new state to the small-class training manager obtained at
 * construction. When the window's visibility changes while the list is shown, the same toggle
 * collapses it, so the manager is told as well. Mouse-wheel input over a scroll viewer is turned
 * into single-line steps.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TrainingMeetingScreenWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TrainingMeetingScreenWindow : BaseWindow
    {
        private readonly ISmallClassTrainingManager _smallClassTrainingManager;

        public TrainingMeetingScreenWindow()
        {
            InitializeComponent();

            _smallClassTrainingManager = AppManager.Instance.GetManager<ISmallClassTrainingManager>();                //获取小组培训的管理者
        }

        /// <summary>
        /// 窗口可见性变化时，若与会者选项卡处于展开状态则将其收起
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ListPlayer.Visibility == Visibility.Visible)
            {
                // The toggle ignores sender and event args, so nulls are passed; reusing it keeps
                // the icon rotation and the manager's state in step with the list.
                OnHideListPlayerClick(null, null);
            }
        }


        /// <summary>
        /// 隐藏/展示版与会者选项卡事件逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHideListPlayerClick(object sender, RoutedEventArgs e)
        {
            // Anything other than Collapsed, including Hidden, becomes Collapsed.
            ListPlayer.Visibility = ListPlayer.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            var angle = 0;
            if (ListPlayer.Visibility == Visibility.Collapsed)
            {
                // A collapsed list shows the button turned 180 degrees, and a shown list shows it
                // at 0.
                angle = 180;
            }
            HidePlayerButton.RenderTransform = new RotateTransform() { Angle = angle };
            // The manager receives true only when the list is now Visible.
            _smallClassTrainingManager.ChangeStateMeetingScreenWindow((ListPlayer.Visibility == Visibility.Visible));
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer theScrollViewer = sender as System.Windows.Controls.ScrollViewer;

            // A positive delta moves up one line, while zero or a negative delta moves down one.
            if (e.Delta > 0 )
            {
                theScrollViewer.LineUp();
            }
            else
            {
                theScrollViewer.LineDown();
            };
            // Handling the preview event stops the scroll viewer's own wheel scrolling, so each
            // wheel event moves exactly one line.
            e.Handled = true;
        }
    }
}
