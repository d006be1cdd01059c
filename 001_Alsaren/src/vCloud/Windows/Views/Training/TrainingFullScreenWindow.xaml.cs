/*
 * Full-screen course window sized to the primary screen, with a chat panel that can be collapsed
 * and a separate indicator window. The hide-chat button and the indicator's click both toggle the
 * chat panel, rotate the button and report chat visibility to the view model. When new-message
 * notes are enabled, visibility changes show or hide the indicator and update the chat area's
 * visibility flags.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms; // 用于获取系统API 
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// 主界面课程直播全屏展示的窗体
    /// </summary>
    public partial class TrainingFullScreenWindow : BaseWindow
    {
        /// <summary>
        /// Its Clicked event is routed to the same toggle as the hide-chat button.
        /// </summary>
        private readonly ChatAreaIndicatorWindow _chatAreaIndicatorWindow;
        public TrainingFullScreenWindow()
        {
            _chatAreaIndicatorWindow = new ChatAreaIndicatorWindow();
            _chatAreaIndicatorWindow.Clicked += OnClicked;
            InitializeComponent();
            Rect workArea = SystemParameters.WorkArea; // 不包括任务栏的高度，
            double screenHeight = SystemParameters.PrimaryScreenHeight; // 获取屏幕的高度
            double workHeight = workArea.Height; // 获取屏幕的工作区高度

            // The bottom margin is the gap between screen height and work-area height. For
            // example, a 1080 screen with a 1040 work area gives 40, which keeps the chat panel
            // clear of the excluded strip while the window itself spans the full screen height.
            ChatGrid.Margin = new Thickness(0, 0, 0, screenHeight - workHeight);

            Left = workArea.Left;
            Top = workArea.Top;
            Width = workArea.Width;
            Height = screenHeight;
        }

        private void OnHideChatClick(object sender, RoutedEventArgs e)
        {
            // Each call flips the chat panel; when collapsed, the button is rotated 180 degrees.
            ChatGrid.Visibility = ChatGrid.Visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            var angle = 0;
            if (ChatGrid.Visibility == Visibility.Collapsed)
            {
                angle = 180;
            }

            HideChatButton.RenderTransform = new RotateTransform { Angle = angle };

            if (DataContext is TeacherCourseLivePageViewModel vm)
            {
                vm.ChatArea.IsExtendChatViewVisible = ChatGrid.Visibility == Visibility.Visible;
            }
        }

        private void OnMicImageButtonClick(object sender, RoutedEventArgs e)
        {
            MicPopup.IsOpen = true;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var trainingManager = AppManager.Instance.GetManager<ITrainingManager>();
            // With new-message notes disabled, this returns early, so the indicator is never shown
            // and the chat flags are left alone.
            if (!trainingManager.TeacherLive.EnableNewMessageNote)
            {
                return;
            }
            var isVisible = (bool) e.NewValue;
            if (DataContext is TeacherCourseLivePageViewModel vm)
            {
                // The indicator is bound to the chat area once, on the first visibility change
                // with a teacher view model.
                if (_chatAreaIndicatorWindow.DataContext == null)
                {
                    _chatAreaIndicatorWindow.DataContext = vm.ChatArea;
                }

                vm.ChatArea.IsExtendChatViewVisible = isVisible;
                vm.ChatArea.IsExtentChatViewIndicatorVisible = isVisible;
            }

            if (isVisible)
            {
                _chatAreaIndicatorWindow.Show();
            }
            else
            {
                _chatAreaIndicatorWindow.Hide();
            }
        }

        private void OnClicked(object sender, EventArgs e)
        {
            // The toggle handler ignores its arguments, so nulls are passed.
            OnHideChatClick(null,null);
        }
    }
}
