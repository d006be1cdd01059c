/*
 * Code-behind for the training course list view. It scrolls the active course list to the top when
 * the view model raises CourseRefresh and redirects mouse wheel input to the ListBox under the
 * pointer. It also asks the view model for more items when a list is scrolled to the bottom, and
 * centres a clicked category button in the horizontal scroller. The CourseRefresh subscription is
 * added when the view model is assigned and removed when the view is closed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
//using Alsaren.vCloud.Client.AudioResources;
//using Alsaren.vCloud.Common.Client.Shared.Common.Platforms;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using System.Windows.Forms.Integration;
using vCloud.Windows.Views.Training.CoursePlayback;
//using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.CallBacks;
using System.Windows.Interop;
//using vCloud.Windows.Views.Content;
//using Alsaren.vCloud.Common.Client.Commons.ViewModels;
//using Alsaren.IUS.Common.Client.Views;
//using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ScreenWindow;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Views.Training
{
    /// <summary>
    /// TrainingView.xaml 的互動邏輯
    /// </summary>
    public partial class TrainingView : ClientContentView
    {
        public ICommand MouseWheelCommand { get; set; }

        /// <summary>
        /// Cached so that OnClosedRequest can remove the same handler that OnViewModelChanged
        /// added.
        /// </summary>
        TrainingPageViewModel _viewModel;

        public TrainingView()
        {
            InitializeComponent();
            // The command expects the MouseWheelEventArgs as its parameter; any other parameter is
            // ignored.
            MouseWheelCommand = new RelayCommand(OnPreviewMouseWheel);
        }

        protected override void OnViewModelChanged()
        {
            _viewModel = this.ViewModel as TrainingPageViewModel;
            if (_viewModel != null)
            {
                _viewModel.CourseRefresh += OnCourseRefresh;
            }
            base.OnViewModelChanged();
        }

        protected override void OnClosedRequest(object sender, EventArgs eventArgs)
        {
            if (_viewModel != null)
            {
                _viewModel.CourseRefresh -= OnCourseRefresh;
            }

            base.OnClosedRequest(sender, eventArgs);
        }

        /// <summary>
        /// Runs on the main dispatcher because the refresh event may be raised from another thread.
        /// It picks the list that matches the selected tab's filter, or the past course list when
        /// the tab is not a CourseTabItemViewModel; any other filter leaves sv null, so nothing
        /// scrolls.
        /// </summary>
        private void OnCourseRefresh(object sender, EventArgs e)
        {
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                ScrollViewer sv = null;
                if (_viewModel.SelectedTabItem is CourseTabItemViewModel tab)
                {
                    switch (tab.CourseFilter)
                    {
                        case CourseFilter.Subscribed:
                            sv = FindVisualChildHelper.FindVisualChild<ScrollViewer>(SubscribedCourseList);
                            break;
                        case CourseFilter.UnSubscribed:
                            sv = FindVisualChildHelper.FindVisualChild<ScrollViewer>(UnSubscribedCourseList);
                            break;
                    }
                }
                else
                {
                    sv = FindVisualChildHelper.FindVisualChild<ScrollViewer>(PastCourseList);
                }
                sv?.ScrollToTop();
            });
        }

        /// <summary>
        /// Finds the ListBox that contains the element under the pointer and re-raises the wheel
        /// input on it as a new MouseWheel event with that ListBox as source, so the ListBox
        /// handles the wheel itself.
        /// </summary>
        private void OnPreviewMouseWheel(object e)
        {
            var eventArgsFromString = e as MouseWheelEventArgs;
            if (eventArgsFromString == null)
            {
                return;
            }

            var targetListBox = UIHelper.FindVisualParent<ListBox>(eventArgsFromString.OriginalSource as DependencyObject);
            if (targetListBox == null)
            {
                return;
            }

            var wheelEventArgs = new MouseWheelEventArgs(eventArgsFromString.MouseDevice, eventArgsFromString.Timestamp, eventArgsFromString.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = targetListBox
            };
            targetListBox.RaiseEvent(wheelEventArgs);
        }

        /// <summary>
        /// 捲動到最底部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollableHeight must be above zero, so a list whose content fits without scrolling
            // does not load more. The end test uses exact equality: ScrollableHeight 500 with
            // VerticalOffset 500 triggers ShowMore, while an offset of 499.5 does not.
            var scrollViewer = e.OriginalSource as ScrollViewer;
            var isScrollbarToVisibility = scrollViewer != null && scrollViewer.ScrollableHeight > 0;
            var isScrollinToEnd = scrollViewer != null && scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset);
            if (isScrollbarToVisibility && isScrollinToEnd)
            {
                if (DataContext is TrainingPageViewModel viewModel)
                {
                    viewModel.ShowMoreCommand.Execute(null);
                }
            }
        }

        #region vm command
        /// <summary>
        /// Scrolls the category strip so the clicked button sits in its centre. Example: with
        /// HorizontalOffset 100 and the button 250 from the viewport's left, childPoint.X is 350;
        /// with a viewport of 400 and a button of 80, X = 350 - 200 + 40 = 190. X is then clamped
        /// to 0..(ExtentWidth - ActualWidth). Here sv is the named scroller element, not the local
        /// variable in OnCourseRefresh.
        /// </summary>
        private void CategoryButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as RadioButton;
            if (button != null)
            {
                var buttonX = sv.HorizontalOffset;
                var point = new Point(buttonX, 0);  //x为水平位置的偏移量
                var childPoint = button.TransformToVisual(sv).Transform(point);
                var X = childPoint.X - sv.ActualWidth / 2 + button.ActualWidth / 2;
                var maxX = sv.ExtentWidth - sv.ActualWidth;
                var minX = 0;
                if (X > maxX)
                {
                    X = maxX;
                }

                if (X < minX)
                {
                    X = minX;
                }

                sv.ScrollToHorizontalOffset(X);
            }
        }
        #endregion
    }
}
