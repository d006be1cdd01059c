/*
 * Lecture contest page view that hosts a Chromium web view and an incrementally loaded contest
 * list. It subscribes to the current view model's PropertyChanged in OnViewModelChanged and
 * unsubscribes in OnViewModelChanging, so only one view model drives the page at a time. When
 * ContestResult changes on an ended contest, the result is loaded into ChromWebView. Scrolling the
 * list to its bottom asks the view model for more entries, and showing the busy indicator scrolls
 * the list back to its first item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp.WinForms;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels.LectureContest;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.FrontPage
{
    /// <summary>
    /// LectureContestPageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LectureContestPageWindow : ClientContentView
    {
        private LectureContestPageViewModel _viewModel;
        private ChromiumWebBrowser _webBrowser;
        public LectureContestPageWindow()
        {
            // Third-party initialization runs before InitializeComponent, which builds the XAML
            // content including ChromWebView.
            ThirdPartDependencyInitializer.Initialize();
            this.InitializeComponent();
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            _viewModel = this.ViewModel as LectureContestPageViewModel;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        protected override void OnViewModelChanging()
        {
            base.OnViewModelChanging();
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property are ignored.
            if (e.PropertyName == "ContestResult")
            {
                string contestResult = _viewModel.ContestResult;
                // An empty result or an ongoing contest leaves the web view unchanged.
                if (!string.IsNullOrEmpty(contestResult) && _viewModel.IsEnd)
                {
                    ChromWebView.Load(contestResult);
                }
            }
        }

        private void ListBox_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scrollViewer = e.OriginalSource as ScrollViewer;
            // A list that fits without scrolling has a ScrollableHeight of 0 and never triggers
            // loading more.
            if (scrollViewer != null && scrollViewer.ScrollableHeight > 0)
            {
                // Only an exact match of offset and scrollable height counts as the bottom. The
                // IsBusy check keeps a load already under way from being requested again.
                if (scrollViewer.ScrollableHeight.Equals(scrollViewer.VerticalOffset) && _viewModel != null && !_viewModel.IsBusy)
                {
                    _viewModel.ShowMoreCommand.Execute(null);
                }
            }
        }

        private void BusyIndicator_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the indicator becomes visible, and the list then jumps to its
            // first entry.
            if ((bool)e.NewValue && LectureContestList.Items.Count > 0)
            {
                LectureContestList.ScrollIntoView(LectureContestList.Items[0]);
            }
        }
    }
}
