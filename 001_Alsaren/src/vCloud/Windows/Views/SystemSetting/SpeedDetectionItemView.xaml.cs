/*
 * Controls which part of the network check view is shown. Clicking the start button swaps it for
 * the result list. When the view reappears with a NetworkTestItem whose Quality is no longer
 * Unknown, the list is shown straight away.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace vCloud.Windows.Views.SystemSetting
{
    /// <summary>
    /// SpeedDetectionItemView.xaml 的交互逻辑
    /// </summary>
    public partial class SpeedDetectionItemView : Grid
    {
        public SpeedDetectionItemView()
        {
            this.InitializeComponent();
        }

        private void StartTestBtn_Click(object sender, RoutedEventArgs e)
        {
            this.StartTestBtn.Visibility = Visibility.Collapsed;
            this.ResultList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Acts only when the view is shown with a known result. Otherwise the current visibility
        /// is kept, so this handler never hides the list again.
        /// </summary>
        private void Grid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var visible = (bool)e.NewValue;
            if (visible)
            {
                if (this.DataContext is NetworkTestItem networkTestItem && networkTestItem.Quality != Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces.Quality.Unknown)
                {
                    this.StartTestBtn.Visibility = Visibility.Collapsed;
                    this.ResultList.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
