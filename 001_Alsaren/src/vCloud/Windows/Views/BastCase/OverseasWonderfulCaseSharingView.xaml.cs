/*
 * Hosts a Chromium browser that shows a web page of shared cases and links that page to the
 * desktop client. A JsBindObject is exposed to page script as "jsObj". When the page passes case
 * JSON back through it, selected fields are copied into a string dictionary and the client's video
 * management view is opened with them. The browser is built on each DataContext change from the
 * view model's URL and kept almost zero-size until it reports it can reload. Buttons and the
 * MyCase checkbox reload the page or load variants of the base URL with extra query parameters.
 * Visibility of the top buttons follows the current address and the account's features.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp;
using CefSharp.WinForms;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase;
using System.Windows.Forms.Integration;
using ContextMenu=System.Windows.Forms.ContextMenu;

namespace vCloud.Windows.Views.BastCase
{
    /// <summary>
    /// Bridge object that page script calls through the "jsObj" name to pass a case JSON string
    /// into .NET, where it is re-raised as an event.
    /// </summary>
    public class JsBindObject
    {
        public JsBindObject()
        {


        }
        public event EventHandler<string> EditCaseMessageNotification;

        /// <summary>
        /// Called from JavaScript. The name keeps its .NET spelling in script because the
        /// repository's NameConverter is set to null.
        /// </summary>
        public void EditCaseMessageNotificationArrived(string json)
        {
            EditCaseMessageNotification?.Invoke(this, json);
        }
    }

    /// <summary>
    /// Interaction logic for OverseasWonderfulCaseSharingView.xaml
    /// </summary>
    public partial class OverseasWonderfulCaseSharingView: ClientContentView
    {
        #region Fields

        private AccountDetail currentAccountDetail;
        private IPlatformManager _platformManager;

        private OverseasWonderfulCaseListViewModel _viewModel;
        private readonly JsBindObject _jsBindObject;
        private ChromiumWebBrowser _chromWebView;
        #endregion
        #region Constructors

        public OverseasWonderfulCaseSharingView()
        {
            Utilities.ThirdPartDependencyInitializer.Initialize();
            InitializeComponent();

            _jsBindObject = new JsBindObject();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            currentAccountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            _jsBindObject.EditCaseMessageNotification += OnEditCaseMessageNotification;
            this.RefreshBtn.Visibility = Visibility.Hidden;
            this.ReturnBtn.Visibility = Visibility.Hidden;
        }

        #endregion
        /// <summary>
        /// Keeps only the whitelisted keys. For example {"Title":"A","Extra":1,"Age":30} becomes
        /// Title="A" and Age="30". Array or object values such as ImageTokens are stored as their
        /// JSON text. The JSON must be an object, and the cast happens outside the try, so only a
        /// failure inside RunVideoManagement is turned into the hint message.
        /// </summary>
        private void OnEditCaseMessageNotification(object sender, string e)
        {
            Logger.WriteLineInfo("OverseasWonderfulCaseSharingView OnEditCaseMessageNotification 1 Date.Now:" + DateTime.Now.ToString("yyyyMMdd HHmmss fff"));
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            JObject jObject = (JObject)JsonConvert.DeserializeObject(e);
            foreach (var item in jObject)
            {
                if (item.Key == "Title" || item.Key == "GenderType" || item.Key == "Age" || item.Key == "BodyPart" || item.Key == "Description" || item.Key == "PosterToken" || item.Key == "ImageTokens" || item.Key == "VideoToken" || item.Key == "Conclusion" || item.Key == "Category" || item.Key == "Id")
                {
                    paramDic.Add(item.Key, item.Value.ToString());
                }
            }
            try
            {
                // Opens video management with both flags set and the collected fields as its
                // parameters.
                AppManager.Instance.GetManager<IvCloudClientManager>().RunVideoManagement(true, true, paramDic);
            }
            catch (Exception ex)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("打开上传病例界面失败");
            }
        }
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.DataContext as OverseasWonderfulCaseListViewModel;
            if (viewModel == null)
            {
                return;
            }
            _viewModel = viewModel;
            // The browser is created on each DataContext change and is skipped if the new context
            // is not an OverseasWonderfulCaseListViewModel.
            _chromWebView = new ChromiumWebBrowser(_viewModel.WonderfulCaseListViewModel.Url)
            {
                BrowserSettings = new BrowserSettings { WebSecurity = CefState.Enabled, }
            };
            // Legacy binding lets the page use jsObj without first calling a bind function.
            // Registering with isAsync false exposes the method as a synchronous call from script.
            CefSharpSettings.WcfEnabled = true;
            _chromWebView.JavascriptObjectRepository.NameConverter = null;
            _chromWebView.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            _chromWebView.JavascriptObjectRepository.Register("jsObj", _jsBindObject, isAsync: false, options: new BindingOptions());

            // These CefSharp events are raised off the UI thread. That is why the handlers marshal
            // UI changes through MainDispatcher.Invoke.
            _chromWebView.LoadingStateChanged += OnLoadingStateChanged;
            _chromWebView.AddressChanged += OnAddressChanged;
            _chromWebView.FrameLoadEnd += OnCefLoadEndChanged;
            // Row 1 and column 0 are set to 1 pixel here and reset to 1* in OnLoadingStateChanged,
            // so the browser area stays collapsed until the page can be reloaded.
            Host.Child = _chromWebView;
            SetGridSize(GridUnitType.Pixel);
            // The audit button is shown only when the current account has a feature named
            // "AuditShareCase". A null account or feature list hides it.
            if (currentAccountDetail?.Features?.FirstOrDefault(x => x.Name == "AuditShareCase") != null)
            {
                AuditBtn.Visibility = Visibility.Visible;
            }
            else
            {
                AuditBtn.Visibility = Visibility.Hidden;
            }
        }

        private void OnCefLoadEndChanged(object sender, FrameLoadEndEventArgs e)
        {
        }
        /// <summary>
        /// CanReload marks that a page has loaded far enough to reload. The grid is then widened
        /// from 1 pixel to 1* on the UI thread.
        /// </summary>
        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            if (e.CanReload)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    SetGridSize(GridUnitType.Star);
                });
            }
        }
        /// <summary>
        /// Reloads whatever page the hosted browser shows; it does nothing before a browser has
        /// been created.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (Host.Child is ChromiumWebBrowser chromWebView)
            {
                chromWebView.Reload();
            }
        }

        private void OnAddressChanged(object sender, AddressChangedEventArgs e)
        {
            if (e.Address != _viewModel.WonderfulCaseListViewModel.Url && !e.Address.Contains("my"))
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                });

            }
            // The top button row is hidden while the address contains "entrycase.html" and shown
            // for any other address. This is checked on every navigation.
            if (e.Address.Contains("entrycase.html"))
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    this.TopBtnList.Visibility = Visibility.Hidden;
                });
            }
            else
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    this.TopBtnList.Visibility = Visibility.Visible;
                });

            }

        }

        /// <summary>
        /// Returns to the unfiltered list URL, hides Return and clears the MyCase checkbox. The
        /// Refresh button's visibility is left as it is.
        /// </summary>
        private void Return_Click(object sender, RoutedEventArgs e)
        {
            var url = _viewModel?.WonderfulCaseListViewModel.Url;
            SetViewUIState(url);
            this.ReturnBtn.Visibility = Visibility.Hidden;
            this.MyCase.IsChecked = false;
        }
        /// <summary>
        /// Appends "&amp;my=1", so the base URL must already carry a query string. For example
        /// "list?x=1" becomes "list?x=1&amp;my=1".
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetViewUIState($"{_viewModel?.WonderfulCaseListViewModel.Url}&my=1");
            this.RefreshBtn.Visibility = Visibility.Visible;
            this.ReturnBtn.Visibility = Visibility.Visible;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SetViewUIState(_viewModel?.WonderfulCaseListViewModel.Url);
            this.RefreshBtn.Visibility = Visibility.Hidden;
            this.ReturnBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// MyCase is unchecked before the audit URL is loaded and the buttons are shown, so any
        /// unchecked handling runs first and cannot override the audit view.
        /// </summary>
        private void OnAuditClick(object sender, RoutedEventArgs e)
        {
            this.MyCase.IsChecked = false;
            SetViewUIState($"{_viewModel?.WonderfulCaseListViewModel.Url}&audit=1");
            this.RefreshBtn.Visibility = Visibility.Visible;
            this.ReturnBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Loads only when the host holds a browser. A null URL from a missing view model is passed
        /// on unchanged.
        /// </summary>
        private void SetViewUIState(string url)
        {
            if (Host.Child is ChromiumWebBrowser chromWebView)
            {
                chromWebView.Load(url);
            }
        }

        /// <summary>
        /// Expects the grid to have at least two rows and one column. Pixel gives row 1 and column
        /// 0 a size of 1 pixel, and Star gives them 1*.
        /// </summary>
        public void SetGridSize(GridUnitType gridUnitType)
        {
            var rowGridLength = new GridLength(1, gridUnitType);
            grid.RowDefinitions[1].Height = rowGridLength;

            var GridLength = new GridLength(1, gridUnitType);
            grid.ColumnDefinitions[0].Width = GridLength;
        }
    }
}
