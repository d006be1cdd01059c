/*
 * Code-behind for the zoom, hide and close button group; when the client configuration reports the
 * cart system version, it collapses the min/max and hide buttons after the XAML is loaded.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 缩放、隐藏和关闭按钮组视图
    /// </summary>
    public partial class CloseButtonGroupView : CloseButtonGroupBaseView
    {
        /// <summary>
        /// 初始化按钮组
        /// </summary>
        public CloseButtonGroupView()
        {
            InitializeComponent();

            // The configuration is read once, in the constructor, so a later change does not
            // restore or hide the buttons.
            if (AppManager.Instance.GetManager<IClientConfigurationManager>().IsCartSystemVersion)
            {
                MinMaxButtonVisibility = Visibility.Collapsed;
                HideButtonVisibility = Visibility.Collapsed;
            }
        }
    }
}
