/*
 * Hosts a CefSharp WinForms browser inside a WPF WindowsFormsHost to show a case list page whose
 * URL comes from TeachingWonderfulCaseSharingViewModel. The browser is created when that view
 * model arrives as DataContext. Grid row 1 and column 0 stay 1 pixel in size until a load reports
 * it can reload, and then switch to star sizing. Browser events arrive off the WPF thread and are
 * marshalled through the platform manager's MainDispatcher. A check box switches between the list
 * URL and its "&my=1" variant, and the return button reloads whichever one matches the check box.
 */
namespace vCloud.Windows.Views.Teaching
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using CefSharp;
    using CefSharp.WinForms;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
    using vCloud.Windows.Utilities;

    /// <summary>
    /// WonderfulCaseSharingView.xaml 的交互逻辑
    /// </summary>
    public partial class WonderfulCaseSharingView
    {
        private IPlatformManager _platformManager;
        private TeachingWonderfulCaseSharingViewModel _viewModel;
        /// <summary>
        /// Address last loaded through SetViewUIState, or navigated to by the browser when it is
        /// neither the list URL nor an address containing "my".
        /// </summary>
        private string CurrentUrl;

        public WonderfulCaseSharingView()
        {
            ThirdPartDependencyInitializer.Initialize();
            InitializeComponent();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // The refresh button stays hidden until the MyCase check box is checked.
            this.RefreshBtn.Visibility = Visibility.Hidden;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as TeachingWonderfulCaseSharingViewModel;
            if (viewModel == null)
            {
                return;
            }

            this._viewModel = viewModel;
            // Appends to the view model's own Url, so every later use of it carries the flag,
            // including the check box and return handlers. For example, a list URL U becomes
            // U&isTeaching=1, and the checked variant becomes U&isTeaching=1&my=1.
            this._viewModel.WonderfulCaseListViewModel.Url += "&isTeaching=1";
            var browser = new ChromiumWebBrowser(this._viewModel.WonderfulCaseListViewModel.Url);
            browser.LoadingStateChanged += this.OnLoadingStateChanged;
            browser.AddressChanged += this.OnAddressChanged;
            this.Host.Child = browser;

            // Pixel sizing shrinks the browser cell to 1 by 1 pixel while the first page loads;
            // OnLoadingStateChanged later restores star sizing.
            this.SetGridSize(GridUnitType.Pixel);
        }

        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.CanReload)
            {
                this._platformManager.MainDispatcher.Invoke(() =>
                {
                    this.SetGridSize(GridUnitType.Star);
                });
            }
        }

        private void OnAddressChanged(object sender, AddressChangedEventArgs e)
        {
            // Uses a plain String.Contains, so any address containing "my" anywhere is skipped,
            // not only the &my=1 parameter.
            if (e.Address != this._viewModel.WonderfulCaseListViewModel.Url && !e.Address.Contains("my"))
            {
                this._platformManager.MainDispatcher.Invoke(() =>
                {
                    this.CurrentUrl = e.Address;
                });
            }

            // The top button list is hidden on any page whose address contains entrycase.html and
            // shown on every other page.
            if (e.Address.Contains("entrycase.html"))
            {
                this._platformManager.MainDispatcher.Invoke(() =>
                {
                    this.TopBtnList.Visibility = Visibility.Collapsed;
                });
            }
            else
            {
                this._platformManager.MainDispatcher.Invoke(() =>
                {
                    this.TopBtnList.Visibility = Visibility.Visible;
                });
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing until DataContextChanged has put a browser into Host.
            var chromiumWebBrowser = this.Host.Child as ChromiumWebBrowser;
            if (chromiumWebBrowser != null)
            {
                chromiumWebBrowser.Reload();
            }
        }

        private void Return_Click(object sender, RoutedEventArgs e)
        {
            string url = this._viewModel?.WonderfulCaseListViewModel.Url;
            if (this.MyCase.IsChecked.Value)
            {
                url = this._viewModel?.WonderfulCaseListViewModel.Url + "&my=1";
            }

            this.SetViewUIState(url);
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.SetViewUIState(this._viewModel?.WonderfulCaseListViewModel.Url + "&my=1");
            this.RefreshBtn.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.SetViewUIState(this._viewModel?.WonderfulCaseListViewModel.Url);
            this.RefreshBtn.Visibility = Visibility.Hidden;
        }

        private void SetViewUIState(string url)
        {
            var browser = this.Host.Child as ChromiumWebBrowser;
            browser?.Load(url);
            this.CurrentUrl = url;
        }

        /// <summary>
        /// 设置Grid的大小为指定的单位
        /// </summary>
        public void SetGridSize(GridUnitType gridUnitType)
        {
            // Expects grid to have at least two rows and one column. The value 1 means 1 pixel
            // with Pixel and one share of the free space with Star.
            this.grid.RowDefinitions[1].Height = new GridLength(1, gridUnitType);
            this.grid.ColumnDefinitions[0].Width = new GridLength(1, gridUnitType);
        }
    }
}
