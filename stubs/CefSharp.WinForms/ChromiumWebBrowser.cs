// Stand-in for CefSharp.WinForms.ChromiumWebBrowser, the Chromium browser as a Windows Forms
// control. The Chromium engine is not rebuilt: the control keeps the address it is told to load
// and the handlers and objects it is given, but no browser process starts, so it never becomes
// initialized, raises no load, address or frame event, runs no script, and an evaluated script
// answers failed.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public ChromiumWebBrowser()
            : this(string.Empty)
        {
        }

        public ChromiumWebBrowser(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }

        public bool IsBrowserInitialized { get; private set; }

        public BrowserSettings BrowserSettings { get; set; }

        public IContextMenuHandler MenuHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public IDragHandler DragHandler { get; set; }

        public IJavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler IsBrowserInitializedChanged;

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public event EventHandler<LoadErrorEventArgs> LoadError;

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public event EventHandler<AddressChangedEventArgs> AddressChanged;

        public void Load(string url)
        {
            Address = url;
        }

        public void Reload()
        {
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine: the script did not run." });
        }

        /// <summary>No page is loaded, so there is no main frame.</summary>
        public IFrame GetMainFrame()
        {
            return null;
        }
    }
}
