/*
 * Code-behind for a list view that runs its ClassManageViewModel's ShowMoreCommand when scrolled
 * to the bottom, and numbers the student grid's rows from one.
 */
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for ClassManageView.xaml
    /// </summary>
    public partial class ClassManageView : UserControl
    {
        public ClassManageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 滚动条刷新
        /// </summary>
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = e.OriginalSource as ScrollViewer;

            // This fires only on exact equality, e.g. ScrollableHeight 400 with VerticalOffset
            // 400. Content that fits the viewport has ScrollableHeight 0 and never fires.
            if (scroll != null && scroll.ScrollableHeight > 0)
            {
                if (scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
                {
                    if (DataContext is ClassManageViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }

        private void StudentList_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // LoadingRow is raised each time a row container is prepared, so the header is
            // recomputed from the current zero-based index: index 0 shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
