/*
 * A modal window that lists exam records. It scrolls its data grid back to the top whenever the
 * view model raises ExamRecordRefresh. It asks for more records when the user scrolls to the
 * bottom. OnViewModelChanged subscribes to the refresh event through _viewModel, and
 * OnClosedRequest unsubscribes using the same reference.
 */
using vCloud.Windows.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using System;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Interaction logic for ExamRecordsWindow.xaml
    /// </summary>
    public partial class ExamRecordsWindow : ModalWindow
    {
        private ExamRecordsPageViewModel _viewModel;

        public ExamRecordsWindow() : base(true, null)
        {
            InitializeComponent();
            CaptionElements = new[] { Header };
        }

        protected override void OnViewModelChanged()
        {
            _viewModel = ViewModel as ExamRecordsPageViewModel;
            if (_viewModel != null)
            {
                _viewModel.ExamRecordRefresh += OnExamRecordRefresh;
            }

            base.OnViewModelChanged();
        }

        /// <summary>
        /// Invoke runs the scroll synchronously on the main dispatcher, so the thread that raised
        /// the event waits until it finishes.
        /// </summary>
        private void OnExamRecordRefresh(object sender, EventArgs e)
        {
            //检测记录已刷新，将数据表滚动到顶部
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                // If the grid has no ScrollViewer in its visual tree, nothing happens.
                ExamDataGrid.FindVisualChild<ScrollViewer>()?.ScrollToTop();
            });
        }

        private void ExamDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Requiring ScrollableHeight above zero skips content that fits without scrolling,
            // where an offset of 0 would equal a height of 0 and wrongly load more.
            if (e.OriginalSource is ScrollViewer scrollViewer && scrollViewer.ScrollableHeight > 0)
            {
                // Equal values mean the viewport is at the bottom; for example, a height of 500
                // and an offset of 500 runs SearchMoreCommand through DataContext.
                if (scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset))
                {
                    if (DataContext is ExamRecordsPageViewModel viewModel)
                    {
                        viewModel.SearchMoreCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Detaching here stops the view model's event from keeping this closed window referenced.
        /// </summary>
        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            if (_viewModel != null)
            {
                _viewModel.ExamRecordRefresh -= OnExamRecordRefresh;
            }

            base.OnClosedRequest(sender, eventArgs);
        }
    }
}
