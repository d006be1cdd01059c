/*
 * Code-behind for a list user control that pages through its data: when the inner scroll viewer is
 * scrolled to the bottom, it runs the bound view model's ShowMoreCommand with a null parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// DistributedExamListView.xaml 的交互逻辑
    /// </summary>
    public partial class DistributedExamListView : UserControl
    {
        public DistributedExamListView()
        {
            InitializeComponent();
        }

        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // OriginalSource is the scroll viewer that raised this bubbling event. A
            // ScrollableHeight of 0 means the content already fits, so nothing is triggered then.
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ScrollableHeight > 0)
            {
                if (scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset))
                {
                    if (DataContext is DistributedExamListViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }

        }
    }
}
