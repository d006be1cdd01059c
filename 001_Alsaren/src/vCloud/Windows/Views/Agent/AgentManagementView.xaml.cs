/*
 * Agent list view that asks its view model for more rows whenever the data grid is scrolled to the
 * very bottom.
 */
using System.Windows;
using System.Windows.Controls;

using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels;

namespace vCloud.Windows.Views.Agent
{
    /// <summary>
    /// AgentManagementView.xaml 的交互逻辑
    /// </summary>
    public partial class AgentManagementView : ClientContentView
    {
        public AgentManagementView()
        {
            InitializeComponent();
        }

        private void DataGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Fires only when there is something to scroll and the offset sits at the end, e.g.
            // ScrollableHeight 800 and VerticalOffset 800; a grid whose rows all fit has
            // ScrollableHeight 0 and never triggers paging.
            if (e.OriginalSource is ScrollViewer scroll &&
                scroll.ScrollableHeight > 0
                && scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
            {
                if (DataContext is AgentManagementViewModel viewModel)
                {
                    viewModel.ShowMoreCommand.Execute(null);
                }
            }
        }
    }
}
