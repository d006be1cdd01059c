/*
 * Code-behind for a scrolling image picker window that loads more as the user scrolls. When the
 * scroll area reaches its bottom, the view runs ShowMoreCommand on the SelectExamImageViewModel in
 * its DataContext. The cancel button closes the window.
 */
namespace vCloud.Windows.Views.Teaching
{
    using System.Windows.Controls;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

    /// <summary>
    /// SelectExamImageView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectExamImageView
    {
        public SelectExamImageView()
        {
            InitializeComponent();
            this.CaptionElements = new System.Windows.FrameworkElement[] { this.Header };
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            if (scrollViewer != null)
            {
                // Guards against content that fits without scrolling: there both values are 0 and
                // would compare equal, so without this check every scroll event would run
                // ShowMoreCommand.
                if (scrollViewer.ScrollableHeight > 0)
                {
                    // Needs an exact match: with ScrollableHeight 800, a VerticalOffset of 800
                    // loads more, but 799.5 does not.
                    if (scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset))
                    {
                        var viewModel = this.DataContext as SelectExamImageViewModel;
                        if (viewModel != null)
                        {
                            viewModel.ShowMoreCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private void CancelButtonClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
