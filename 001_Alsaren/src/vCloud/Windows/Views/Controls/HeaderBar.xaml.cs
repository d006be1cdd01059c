/*
 * The top bar of the application. A DispatcherTimer started in the constructor writes the local
 * date and time into TimeTextBlock once a second until Close stops it. HideCloseButtons collapses
 * the close button group.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// 应用顶部bar
    /// </summary>
    public partial class HeaderBar : UserControl
    {
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public HeaderBar()
        {
            InitializeComponent();
            _timer = new DispatcherTimer();
            _timer.Tick += UpdateCurrentTime;
            _timer.Interval = TimeSpan.FromSeconds(1);
            // The first tick comes one second after construction, so the time text is first
            // written at that point.
            _timer.Start();
        }

        public void HideCloseButtons()
        {
            BtnCloseGroup.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 更新系统时间
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void UpdateCurrentTime(object sender, EventArgs e)
        {
            var time = DateTime.Now;
            // Produces a 24-hour timestamp such as 2000-01-31 13:05:09.
            TimeTextBlock.Text = $"{time:yyyy-MM-dd HH:mm:ss}";
        }

        public void Close()
        {
            // The timer keeps ticking until this method is called.
            _timer.Stop();
        }
    }
}
