/*
 * Code-behind that ties the view to its ExercisesBankViewModel. It follows DataContext changes to
 * move its DataCleared subscription, scrolls MainScrollViewer back to the top when that event
 * fires, and runs ShowMoreCommand once the inner list is scrolled to its exact bottom. The
 * subscription must follow DataContext so that only the current view model can reset the scroll
 * position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace vCloud.Windows.Views.Teaching
{
    /// <summary>
    /// ExercisesBankView.xaml 的交互逻辑
    /// </summary>
    public partial class ExercisesBankView : UserControl
    {
        private ExercisesBankViewModel _viewModel;

        public ExercisesBankView()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old view model first stops a replaced view model from still
            // scrolling this view and from keeping a reference to it.
            if (e.OldValue is ExercisesBankViewModel oldViewModel)
            {
                oldViewModel.DataCleared -= OnDataCleared;
            }
            if (e.NewValue is ExercisesBankViewModel viewModel)
            {
                _viewModel = viewModel;

                _viewModel.DataCleared += OnDataCleared;
            }
        }

        private void OnDataCleared(object sender, EventArgs e)
        {
            // The scroll is marshalled to the main dispatcher because the event may be raised off
            // the UI thread. Invoke blocks the raiser until the scroll is done.
            AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Common.Interfaces.IPlatformManager>().MainDispatcher.Invoke(() =>
            {

                MainScrollViewer.ScrollToTop();
            });

        }
        private void DataGridName_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The handler fires only when VerticalOffset equals ScrollableHeight exactly, and only
            // if there is something to scroll.
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ScrollableHeight > 0)
            {
                if (scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset))
                {
                    if (DataContext is ExercisesBankViewModel viewModel)
                    {
                        viewModel.ShowMoreCommand.Execute(null);
                    }
                }
            }

        }
    }
}
