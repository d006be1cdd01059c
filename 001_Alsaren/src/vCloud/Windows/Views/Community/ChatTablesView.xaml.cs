namespace vCloud.Windows.Views.Community
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// ChatTablesView.xaml 的交互逻辑
    /// </summary>
    public partial class ChatTablesView
    {
        /// <summary>
        /// 初始化 ChatTablesView 的实例。
        /// </summary>
        public ChatTablesView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 设置宽度 
        /// </summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="SizeChangedEventArgs"/></param>
        private void ChatTablesView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null != Application.Current.MainWindow)
            {
                // Width follows the main window, not this control. Below 1500 the list is 300
                // wide, otherwise 450, so a 1200-wide window gives 300.
                this.Width = MainWindow.Instance.ActualWidth < 1500 ? 300 : 450;
            }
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
            // A positive delta means the wheel turned up, so subtracting it scrolls the outer
            // viewer up. For example, a delta of 120 at offset 300 gives 180.
            this.ScrollViewer.ScrollToVerticalOffset(offset - delta);
        }
    }
}
