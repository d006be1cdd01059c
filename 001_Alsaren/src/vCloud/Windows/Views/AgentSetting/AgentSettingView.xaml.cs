/*
 * Hosts a CefSharp WinForms browser inside this WPF control to show the agent settings page whose
 * URL comes from the vBox control manager. The browser and the manager are static, so every
 * instance of the view shares one browser. The browser is created or rebuilt when the control
 * loads, and the URL is loaded when the browser first reports it is initialized. After that, URL
 * changes from the manager reload it. When a page finishes loading, a 200 status is reported back
 * to the manager on the main dispatcher, and the page's language and height scripts are run. The
 * constructor also shows the WAN IP taken from the soft route connection manager when that manager
 * is in use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

using CefSharp;
using CefSharp.WinForms;

using vCloud.Windows.CartSystem;

using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

using Control = System.Windows.Forms.Control;

namespace vCloud.Windows.Views.AgentSetting
{
    /// <summary>
    /// AgentSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class AgentSettingView : UserControl
    {
        /// <summary>
        /// Shared by all instances; it is resolved and subscribed to VBoxUrlChanged only once,
        /// during the first constructor call.
        /// </summary>
        private static IVBoxControlManager _vBoxControlManager;
        /// <summary>
        /// One browser shared by every instance; Initialize reuses it unless it never finished
        /// initializing.
        /// </summary>
        private static ChromiumWebBrowser _chrome;
        private readonly VBoxJsBindObject _jsBindObject;
        /// <summary>
        /// Serializes LoadUrl so that the initial load and a URL-change load cannot interleave
        /// their Load calls.
        /// </summary>
        private readonly object _urlLocker = new object();
        /// <summary>
        /// Per-instance guard so only the first initialization event loads the manager's current
        /// URL.
        /// </summary>
        private bool _initialized;

        public AgentSettingView()
        {
            InitializeComponent();

            if (_vBoxControlManager == null)
            {
                _vBoxControlManager = AppManager.Instance.GetManager<IVBoxControlManager>();
                _vBoxControlManager.VBoxUrlChanged += OnVBoxUrlChanged;
            }

            // The handler removes itself the first time the view becomes hidden, so later
            // visibility changes are ignored.
            IsVisibleChanged += OnIsVisibleChanged;

            // The cast yields null for any other connection manager type, and the WAN IP text is
            // then left as the XAML sets it.
            var manager = AppManager.Instance.GetManager<IInternetConnectManager>() as SoftRouteConnectManager;
            if (manager != null)
            {
                string ipFromRoute = manager.GetIpFromRoute();
                WanIpTextBlock.Text = ipFromRoute;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
            {
                // Hides the WinForms host, which would otherwise keep drawing over other WPF
                // content.
                Host.Visibility = Visibility.Hidden;
                IsVisibleChanged -= OnIsVisibleChanged;
            }
        }

        private void LoadUrl(bool isInitialized, string url)
        {
            lock (_urlLocker)
            {
                // A URL is loaded only if it is non-blank and the browser is initialized;
                // otherwise both values are logged as an error.
                if (!string.IsNullOrWhiteSpace(url) & isInitialized)
                {
                    Logger.WriteLineInfo("Load url " + url);
                    _chrome.Load(url);
                }
                else
                {
                    Logger.WriteLineError(string.Format("No url or chrome not initialized while load vbox setting url {0}{1}", url, isInitialized));
                }
            }
        }

        private void OnIsBrowserInitializedChanged(object sender, EventArgs e)
        {
            if (!_initialized)
            {
                _initialized = true;
                // The browser is known to be initialized here, so true is passed instead of
                // reading IsBrowserInitialized.
                LoadUrl(true, _vBoxControlManager.VBoxUrl);
            }
        }

        private void Initialize()
        {
            if (_chrome == null)
            {
                CreateBrowser();
            }
            else
            {
                // A browser that exists but never initialized is disposed and replaced rather than
                // reused.
                if (!_chrome.IsBrowserInitialized)
                {
                    DisposeBrowser();
                    CreateBrowser();
                }
            }

            // Attaches the shared browser to this instance's host each time the control loads.
            Host.Child = _chrome;
        }
        private void CreateBrowser()
        {
            // Web security is left enabled, and the custom menu handler removes the right-click
            // context menu.
            _chrome = new ChromiumWebBrowser { BrowserSettings = new BrowserSettings(false) { WebSecurity = CefState.Enabled } };
            _chrome.MenuHandler = new MenuHandler();
            CefSharpSettings.WcfEnabled = true;
            // Clearing the name converter and enabling legacy binding expose the callback object
            // as "vBoxCallback" to page script without converting member names.
            _chrome.JavascriptObjectRepository.NameConverter = null;
            _chrome.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            _chrome.JavascriptObjectRepository.Register("vBoxCallback", new VBoxJsBindObject(), false, new BindingOptions());
            _chrome.FrameLoadEnd += OnChromeFrameLoadEnd;
            _chrome.LoadError += OnLoadError;
            _chrome.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
        }

        private void OnLoadError(object sender, LoadErrorEventArgs e)
        {
          Logger.WriteLineInfo($"Url load error happens {e?.FailedUrl},{e?.ErrorCode},{e?.ErrorText}");
        }

        private void DisposeBrowser()
        {
            try
            {
                if (_chrome != null)
                {
                    // Handlers are detached before Dispose so the old browser cannot call back
                    // into this view; any exception is only logged.
                    _chrome.FrameLoadEnd -= OnChromeFrameLoadEnd;
                    _chrome.IsBrowserInitializedChanged -= OnIsBrowserInitializedChanged;
                    _chrome.LoadError -= OnLoadError;
                    _chrome.Dispose();
                    _chrome = null;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo("DisposeBrowser:" + ex.ToString());
            }
        }

        private void OnChromeFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            Logger.WriteLineInfo("Agent setting chrome load ended");
            var languageName = TranslateHelper.CurrentLanguage;
            // Only an exact 200 counts as success; other statuses are logged and not reported to
            // the manager.
            bool success = e.HttpStatusCode == 200;
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            if (success)
            {
                Logger.WriteLineInfo($"Agent setting chrome load success with status {e.HttpStatusCode}");
                platformManager.MainDispatcher.Invoke(() =>
                {
                    _vBoxControlManager.RaisePageLoadedSuccess(200);
                });
            }
            else
            {
                Logger.WriteLineInfo($"Agent setting chrome load failed with status {e.HttpStatusCode}");
            }

            // Runs even on a failed load, so the page's chgLang and fullHight functions are always
            // called with the current language.
            _chrome.ExecuteScriptAsync("chgLang('" + languageName + "');fullHight();");
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Ignored until a browser exists; the handler then switches to this control's dispatcher
        /// before loading.
        /// </summary>
        private void OnVBoxUrlChanged(object sender, string e)
        {
            Logger.WriteLineInfo("Agent setting chrome OnVBoxUrlChanged");
            if (_chrome != null)
            {
                Dispatcher.Invoke(() =>
                {
                    var url = e;
                    if (string.IsNullOrWhiteSpace(e))
                    {
                        // A blank URL becomes about:blank, which clears the page instead of being
                        // rejected by LoadUrl.
                        url = "about:blank";
                    }


                    Logger.WriteLineInfo("Url Changed:" + url);

                    LoadUrl(_chrome.IsBrowserInitialized, url);
                });
            }
        }


    }
}
