// Stand-in for CefSharp's browser-side interfaces and types (IWebBrowser, IBrowser, IFrame, the
// handlers a page hands the browser, load and address events, browser settings, the JavaScript
// object repository). The Chromium engine is an outside program that is not rebuilt: no page is
// ever loaded, so no frame or browser exists and no load event is raised; scripts evaluated get a
// failed response.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp.Enums;
using CefSharp.JavascriptBinding;

namespace CefSharp
{
    public enum CefState
    {
        Default = 0,
        Enabled = 1,
        Disabled = 2
    }

    public class BrowserSettings
    {
        public BrowserSettings()
        {
        }

        public BrowserSettings(bool autoDispose)
        {
            AutoDispose = autoDispose;
        }

        public bool AutoDispose { get; }

        public CefState WebSecurity { get; set; }

        public CefState UniversalAccessFromFileUrls { get; set; }

        public CefState Javascript { get; set; }
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
    }

    public class BindingOptions
    {
        /// <summary>
        /// DefaultBinder here gives options with no binder set, whereas in CefSharp it carries a
        /// DefaultBinder that turns script arguments into .NET objects.
        /// </summary>
        public static BindingOptions DefaultBinder => new BindingOptions();
    }

    public interface IJavascriptNameConverter
    {
    }

    public interface IJavascriptObjectRepository
    {
        IJavascriptNameConverter NameConverter { get; set; }

        JavascriptBindingSettings Settings { get; }

        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }

    /// <summary>The objects a page registers for its scripts, kept by name.</summary>
    public class JavascriptObjectRepository : IJavascriptObjectRepository
    {
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

        public IJavascriptNameConverter NameConverter { get; set; }

        public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();

        /// <summary>
        /// Register only stores the object under its name and ignores isAsync and options; no page
        /// script can ever reach it, unlike CefSharp, which binds registered objects so a page's
        /// scripts can call them.
        /// </summary>
        public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
        {
            if (_objects.ContainsKey(name))
            {
                throw new ArgumentException("Object already bound with name " + name, nameof(name));
            }
            _objects[name] = objectToBind;
        }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }

    public interface IJavascriptCallback : IDisposable
    {
        Task<JavascriptResponse> ExecuteAsync(params object[] parms);
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
        bool IsMain { get; }

        string Url { get; }

        Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null);
    }

    public interface IWebBrowser : IDisposable
    {
        string Address { get; }

        bool IsBrowserInitialized { get; }

        void Load(string url);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame?.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public string Url { get; }

        public int HttpStatusCode { get; }
    }

    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; }

        public IFrame Frame { get; }

        public CefErrorCode ErrorCode { get; }

        public string ErrorText { get; }

        public string FailedUrl { get; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
            CanReload = !isLoading;
        }

        public IBrowser Browser { get; }

        /// <summary>
        /// A page that has finished loading can be reloaded.
        /// </summary>
        public bool CanReload { get; }

        public bool CanGoBack { get; }

        public bool CanGoForward { get; }

        public bool IsLoading { get; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; }

        public string Address { get; }
    }

    public enum CefMenuCommand
    {
        NotFound = -1
    }

    [Flags]
    public enum CefEventFlags
    {
        None = 0
    }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IContextMenuParams
    {
    }

    public interface IRunContextMenuCallback : IDisposable
    {
        void Cancel();
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);

        bool OnContextMenuCommand(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags);

        void OnContextMenuDismissed(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame);

        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public class DownloadItem
    {
        public bool IsComplete { get; set; }

        public string OriginalUrl { get; set; }

        public string SuggestedFileName { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }

        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        void Cancel();
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);

        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IDragData
    {
    }

    public class DraggableRegion
    {
    }

    public interface IDragHandler
    {
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, DragOperationsMask mask);

        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions);
    }
}

namespace CefSharp.Enums
{
    [Flags]
    public enum DragOperationsMask : uint
    {
        None = 0
    }
}

namespace CefSharp.JavascriptBinding
{
    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }
}
