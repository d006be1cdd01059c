/*
 * Window for choosing a video type that makes its checkboxes behave as a single choice. When a box
 * is checked, every option in SelectVideoTypeViewModel.VideoCategoryOptions whose Name differs
 * from that box's Content is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// SelectVideoTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectVideoTypeWindow : ModalWindow
    {
        public SelectVideoTypeWindow():base(true)
        {
            InitializeComponent();
        }


        /// <summary>
        /// check事件（为了实现单选）
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (DataContext is SelectVideoTypeViewModel viewModel)
            {
                if (sender is CheckBox checkBox)
                {
                    foreach (var video in viewModel.VideoCategoryOptions)
                    {
                        // Only the other options are cleared; this handler runs on check, so
                        // unchecking a box leaves every option unselected.
                        if (video.Name != checkBox.Content)
                        {
                            video.IsSelect = false;
                        }
                    }
                }
            }
        }
    }
}
