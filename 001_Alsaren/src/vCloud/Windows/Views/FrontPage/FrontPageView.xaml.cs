/*
 * Front page view that keeps the latest FrontPageViewModel from its data context and calls its
 * DoShow when an image is released after a left click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;
using vCloud.Windows.Views.Controls;

namespace vCloud.Windows.Views.FrontPage
{
    /// <summary>
    /// FrontPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FrontPageView : ClientContentView
    {
        private FrontPageViewModel _viewModel;
        public FrontPageView()
        {
            this.InitializeComponent();
        }

        protected override void OnViewModelChanged()
        {
            FrontPageViewModel vm = this.DataContext as FrontPageViewModel;
            // A data context of any other type leaves the previously cached view model in place
            // rather than clearing it.
            if (vm != null)
            {
                _viewModel = vm;
            }
            base.OnViewModelChanged();
        }

        private void Image_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks before any FrontPageViewModel has been assigned do nothing.
            if (_viewModel != null)
            {
                _viewModel.DoShow();
            }
        }
    }
}
