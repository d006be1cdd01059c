/*
 * Code-behind for the course management list. It asks for more items when the grid is scrolled to
 * the bottom, and it opens or closes a per-course filter as the mouse moves between course panels
 * and the list box. The stackPanel field holds the last course panel the mouse entered or left,
 * and the click and list-box handlers act on that panel's view model. Leaving a panel schedules a
 * close about 30 ms later, and entering the list box cancels it by clearing isHide.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// CourseManageView.xaml 的交互逻辑
    /// </summary>
    public partial class CourseManageView : ClientContentView
    {
        /// <summary>
        /// Last course panel the mouse entered or left; it stays null until the mouse first reaches
        /// a panel.
        /// </summary>
        private StackPanel stackPanel;
        /// <summary>
        /// Set on leaving a course panel and cleared on entering the list box; SetPanel reads it
        /// after its delay.
        /// </summary>
        private bool isHide = false;
        public CourseManageView()
        {
            InitializeComponent();
        }

        private void DataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer scrollViewer)
            {
                var offsetY = scrollViewer.ScrollableHeight;
                if (offsetY > 0)
                {
                    // More items load only when the offset sits exactly at the bottom. With
                    // ScrollableHeight 500, an offset of 500 triggers it and 499.5 does not.
                    // Content that cannot scroll (0) never triggers it.
                    if (offsetY.Equals(scrollViewer.VerticalOffset))
                    {
                        if (DataContext is TrainingPageViewModel viewModel)
                        {
                            viewModel.ShowMoreCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private void MoreBtn_Click(object sender, RoutedEventArgs e)
        {
            if (stackPanel.DataContext is UsCourseViewModel viewModel)
            {
                viewModel.IsFilterOpen = true;
            }
        }

        private void ListBox_MouseEnter(object sender, MouseEventArgs e)
        {
            isHide = false;
        }

        /// <summary>
        /// Leaving the list box closes the filter at once, with no delay.
        /// </summary>
        private void ListBox_MouseLeave(object sender, MouseEventArgs e)
        {
            if (stackPanel.DataContext is UsCourseViewModel viewModel)
            {
                viewModel.IsFilterOpen = false;
            }
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            
            stackPanel = sender as StackPanel;
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            stackPanel = sender as StackPanel;
            if (stackPanel.DataContext is UsCourseViewModel viewModel)
            {
                isHide = true;
                SetPanel(viewModel);
            }
        }


        /// <summary>
        /// Waits about 30 ms on a thread-pool thread, then closes the filter only if isHide is
        /// still true. This gives the mouse time to move from the panel into the list box.
        /// </summary>
        private async void SetPanel(UsCourseViewModel viewModel)
        {
            await System.Threading.Tasks.Task.Run(new System.Action(() =>
            {
                System.Threading.Thread.Sleep(30);
                if (isHide)
                {
                    viewModel.IsFilterOpen = false;
                }
            }));
        }
    }
}
