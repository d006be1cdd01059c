/*
 * Base user control for window-control button groups. It exposes two Visibility dependency
 * properties, both defaulting to Visible, for derived views to set. It passes minimize and
 * maximize clicks to the nearest BaseWindow ancestor in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using vCloud.Windows.Helpers;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 窗口控制按钮基类
    /// </summary>
    public class CloseButtonGroupBaseView : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered as a dependency property so XAML can bind or style it; setting a value on an
        /// instance overrides the Visible default.
        /// </summary>
        public static readonly DependencyProperty MinMaxButtonVisibilityProperty =
            DependencyProperty.Register("MinMaxButtonVisibility", typeof(Visibility), typeof(CloseButtonGroupBaseView),
                new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty HideButtonVisibilityProperty =
            DependencyProperty.Register("HideButtonVisibility", typeof(Visibility), typeof(CloseButtonGroupBaseView),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 最大化按钮是否可见
        /// </summary>
        public Visibility MinMaxButtonVisibility
        {
            get { return (Visibility)GetValue(MinMaxButtonVisibilityProperty); }
            set { SetValue(MinMaxButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// 最小化按钮是否可见
        /// </summary>
        public Visibility HideButtonVisibility
        {
            get { return (Visibility)GetValue(HideButtonVisibilityProperty); }
            set { SetValue(HideButtonVisibilityProperty, value); }
        }

        #endregion

        #region Method

        protected void OnMinimumClick(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to find the hosting BaseWindow; if the lookup returns null,
            // the click does nothing.
            UIHelper.FindVisualParent<BaseWindow>(this)?.OnMinimumClick(sender, e);
        }

        protected void OnMaximumClick(object sender, RoutedEventArgs e)
        {
            // Uses the same null-tolerant lookup as OnMinimumClick, handing the click to the
            // window's own handler.
            UIHelper.FindVisualParent<BaseWindow>(this)?.OnMaximumClick(sender, e);
        }

        #endregion
    }
}
