/*
 * Code-behind for a list that runs its StudentExamInfosViewModel's ShowMoreCommand whenever a
 * scroll viewer inside reaches the bottom.
 */
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// Interaction logic for StudentExamInfosView.xaml
    /// </summary>
    public partial class StudentExamInfoView : UserControl
    {
        public StudentExamInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 滚动条刷新
        /// </summary>
        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = e.OriginalSource as ScrollViewer;

            // A ScrollableHeight of 0 means the content fits, so nothing loads. Otherwise the
            // command runs only when VerticalOffset equals it exactly, e.g. 320 and 320.
            if (scroll != null && scroll.ScrollableHeight > 0)
            {
                if (scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
                {
                    if (DataContext is StudentExamInfosViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }
        }
    }
}
