/*
 * Code-behind for the contacts view that passes mouse-wheel scrolling from the list to the outer
 * ScrollViewer and sets a fixed view width based on the main window's width.
 */
namespace vCloud.Windows.Views.Community
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// ContactsView.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsView
    {
        /// <summary>
        /// 初始化 ContactsView 的实例。
        /// </summary>
        public ContactsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 在列表上滚动鼠标滚轮时执行，滚动外层的滚动视图。
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="MouseWheelEventArgs"/></param>
        private void OnListBoxPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var delta = e.Delta;
            var offset = this.ScrollViewer.VerticalOffset;
            // A wheel delta is positive when rolling up, so subtracting it scrolls up; for
            // example, an offset of 200 and a delta of 120 give 80.
            this.ScrollViewer.ScrollToVerticalOffset(offset - delta);
        }

        private void ContactsView_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null != Application.Current.MainWindow)
            {
                // When the main window is narrower than 1500, the view is 300 wide; otherwise it
                // is 450.
                this.Width = MainWindow.Instance.ActualWidth < 1500 ? 300 : 450;
            }
        }
    }
}
