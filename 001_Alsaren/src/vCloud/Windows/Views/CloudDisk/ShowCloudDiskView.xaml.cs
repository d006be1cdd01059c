/*
 * Shows a cloud-disk web page in a CefSharp browser that is kept in static fields and reused
 * across view instances. The constructor rebuilds the browser only when none exists, the old one
 * was disposed, or the server address or user name has changed. Otherwise the existing control is
 * moved into this view's host. DownLoadFileHandler picks a file name and saves into the user's
 * Downloads folder, and MenuHandler removes every context-menu entry.
 */
using CefSharp;
using CefSharp.WinForms;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Views.CloudDisk
{
    /// <summary>
    /// ShowCloudDiskView.xaml 的交互逻辑
    /// </summary>
    public partial class ShowCloudDiskView : ClientContentView
    {
        /// <summary>
        /// Shared by every instance; each new view reparents this same control into its own host.
        /// </summary>
        public static ChromiumWebBrowser _chromiumWebBrowser;
        public static string _browserKey;  //最近一次的网站key = 服务器IP地址_服务器用户用户名

        public ShowCloudDiskView()
        {
            this.InitializeComponent();
            var clientServerConfig = AppManager.Instance.GetManager<IClientServerConfigManager>();
            var AccountManager = AppManager.Instance.GetManager<IAccountManager>();
            string sLang = TranslateHelper.CurrentLanguage;
            string address = clientServerConfig.ServerAddress;
            string currentUser = AccountManager.CurrentAccountDetail.Name;
            // For example, address "S" and user "U" give key "S_U", so a different user on the
            // same server forces a new browser.
            string key = address + "_" + currentUser;
            if (_chromiumWebBrowser == null || _chromiumWebBrowser.IsDisposed || _browserKey != key)
            {
                if (_chromiumWebBrowser != null)
                {
                    // The old browser is disposed before its replacement is made, so only one
                    // exists at a time.
                    _chromiumWebBrowser.Dispose();
                }
                ThirdPartDependencyInitializer.Initialize();
                _chromiumWebBrowser = new ChromiumWebBrowser();
                // The query carries the current user name and UI language; the page path and port
                // are fixed.
                _chromiumWebBrowser.Load("http://" + address + ":9997/Views/index.html?currId=0&currUser=" + currentUser + "&lang=" + sLang);
                _chromiumWebBrowser.Focus();
                _chromiumWebBrowser.AllowDrop = true;
                _chromiumWebBrowser.DownloadHandler = new DownLoadFileHandler();
                _chromiumWebBrowser.MenuHandler = new MenuHandler();

                _browserKey = key;
            }
            CefSharpBrowserHost.Child = _chromiumWebBrowser;
        }

        private class DownLoadFileHandler : IDownloadHandler
        {
            #region IDownloadHandler
            /// <summary>
            /// Runs only while the callback is still live, and the using block disposes the
            /// callback after Continue.
            /// </summary>
            public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
            {
                if (!callback.IsDisposed)
                {
                    using (callback)
                    {
                        string fileName = string.Empty;
                        // The text after "?fileName=" wins. For example, a URL ending
                        // "?fileName=a%2Fb.txt" gives "a%2Fb.txt", which decodes to "a/b.txt" with
                        // leaf "b.txt". Any text after it, such as further parameters, stays in
                        // the name.
                        int index = downloadItem.OriginalUrl.IndexOf("?fileName=");
                        if (index > -1)
                        {
                            fileName = downloadItem.OriginalUrl.Substring(index).Replace("?fileName=", "");
                            fileName = GetLeafName(System.Net.WebUtility.UrlDecode(fileName));
                        }
                        // Falls back to the browser's suggested name when the URL has no name or
                        // it reduces to empty.
                        if (string.IsNullOrWhiteSpace(fileName))
                        {
                            fileName = GetLeafName(downloadItem.SuggestedFileName);
                        }
                        var downloadsFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Downloads");
                        // The true argument asks CefSharp to show the save dialog, with the
                        // Downloads path offered as the default.
                        callback.Continue(System.IO.Path.Combine(downloadsFolder, fileName), true);
                    }
                }
            }

            /// <summary>
            /// Keeps the text after the last '/', '\' or ':' and trims spaces; e.g. "C:\x\y.pdf "
            /// gives "y.pdf". With no separator, LastIndexOfAny returns -1 and the whole name is
            /// kept. A name made only of dots, such as "..", gives empty.
            /// </summary>
            private static string GetLeafName(string name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return string.Empty;
                }
                name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\', ':' }) + 1).Trim();
                return name.Trim('.').Length == 0 ? string.Empty : name;
            }

            public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
            {
                // This is called on each download update, and the hint appears once an update
                // reports completion.
                if (downloadItem.IsComplete)
                {
                    AppManager.Instance.GetManager<IUIManager>().ShowHintMessage(TranslateHelper.Translate("Finish"));
                }
            }
            #endregion
        }

        private class MenuHandler : IContextMenuHandler
        {
            #region IContextMenuHandler
            public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
            {
                // Emptying the model leaves nothing to show, so right-clicking the page gives no
                // menu entries.
                model.Clear();
            }

            public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
            {
                // Returning false leaves command handling to the default path.
                return false;
            }

            public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
            {
            }

            public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
            {
                // Returning false leaves menu display to the default path, which now has an empty
                // model.
                return false;
            }
            #endregion
        }
    }
}
