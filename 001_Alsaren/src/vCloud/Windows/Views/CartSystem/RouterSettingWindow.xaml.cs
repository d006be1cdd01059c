/*
 * A modal window that hosts a CefSharp WinForms browser showing a fixed router address. The
 * browser is built on Loaded and loads the page only after it reports initialization. On Unloaded
 * its handlers are removed and it is disposed, so each opening of the window gets a fresh browser.
 */
using System.Windows;
using CefSharp;
using CefSharp.WinForms;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.CartSystem
{
    /// <summary>
    /// RouterSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RouterSettingWindow : ModalWindow
    {
        #region Fields
        /// <summary>
        /// Although static, it is replaced on every Loaded and cleared on every Unloaded.
        /// </summary>
        private static ChromiumWebBrowser _chrome;
        #endregion
        #region Constructor
        public RouterSettingWindow() : base(true)
        {
            InitializeComponent();
            // This runs before the Loaded handler creates any browser.
            ThirdPartDependencyInitializer.Initialize();
            Loaded += OnLoaded;
            Unloaded += OnUnLoaded;

        }
        #endregion

        #region Events
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _chrome = new ChromiumWebBrowser
            {
                BrowserSettings = new BrowserSettings
                {
                    WebSecurity = CefState.Enabled
                }
            };
            var binder = BindingOptions.DefaultBinder;
            _chrome.FrameLoadEnd += OnChromeFrameLoadEnd;
            _chrome.LoadError += OnLoadError;
            _chrome.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
            // The WinForms browser control is placed inside the WPF host element.
            Host.Child = _chrome;
        }

        private void OnIsBrowserInitializedChanged(object sender, System.EventArgs e)
        {
            // Navigation waits for this event because the browser cannot load a page before it is
            // initialized.
            _chrome.Load("http://10.10.10.1");
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            // This is null when the window unloads without having loaded, or after an earlier
            // unload.
            if (_chrome != null)
            {
                _chrome.FrameLoadEnd -= OnChromeFrameLoadEnd;
                _chrome.LoadError -= OnLoadError;
                _chrome.IsBrowserInitializedChanged -= OnIsBrowserInitializedChanged;
                _chrome.Dispose();
                _chrome = null;
            }
        }

        private void OnChromeFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            Logger.WriteLineInfo("Url Load End");
        }

        private void OnLoadError(object sender, LoadErrorEventArgs e)
        {
            // Load errors are only logged; the window stays open.
            Logger.WriteLineInfo($"Router Url load error happens {e?.FailedUrl},{e?.ErrorCode},{e?.ErrorText}");
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }


}
