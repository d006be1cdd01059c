/*
 * Device list view. It scrolls its data grid back to the top when the view model reports a
 * refresh, and it requests the next page of devices when the grid is scrolled to the bottom.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using vCloud.Windows.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;


namespace vCloud.Windows.Views.BasicData
{
    /// <summary>
    /// Interaction logic for DeviceManagementView.xaml
    /// </summary>
    public partial class DeviceManagement : ClientContentView
    {
        public DeviceManagement()
        {
            InitializeComponent();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Subscribes to DataGridRefreshed whenever the new DataContext is a
        /// DeviceManagementViewModel; other types are ignored, and the base handler always runs
        /// afterward.
        /// </summary>
        protected override void OnViewModelChanged()
        {
            var viewModel = DataContext as DeviceManagementViewModel;
            if (viewModel != null)
            {
                viewModel.DataGridRefreshed += OnDataGridRefresh;
            }

            base.OnViewModelChanged();
        }

        private void OnDataGridRefresh(object sender, EventArgs e)
        {
            // The refresh event may be raised off the UI thread, so the scroll is marshalled to
            // the main dispatcher.
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                // Finds the ScrollViewer inside the grid's template; if none is found yet, nothing
                // happens.
                FindVisualChildHelper.FindVisualChild<ScrollViewer>(DataGridName)?.ScrollToTop();
            });
        }

        private void DataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scroll = e.OriginalSource as ScrollViewer;
            // Example: with ScrollableHeight 600 and VerticalOffset 600, the next page is
            // requested; if all rows fit, ScrollableHeight is 0 and no request is made.
            if (scroll != null &&
                scroll.ScrollableHeight > 0
                && scroll.ScrollableHeight.Equals(scroll.VerticalOffset))
            {
                var viewModel = DataContext as DeviceManagementViewModel;
                viewModel?.SearchMoreCommand.Execute(null);
            }
        }
    }
}
