/*
 * Builds the black window-control button group from its XAML, then collapses both optional button
 * groups when the client configuration manager reports the cart system version.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// BlackCloseButtonGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class BlackCloseButtonGroupView : CloseButtonGroupBaseView
    {
        public BlackCloseButtonGroupView()
        {
            InitializeComponent();

            // 在购物车模式下不显示窗口控制按钮
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                // Set after InitializeComponent so these values replace the Visible defaults from
                // the base class's property metadata.
                MinMaxButtonVisibility = Visibility.Collapsed;
                HideButtonVisibility = Visibility.Collapsed;
            }
        }
    }
}
