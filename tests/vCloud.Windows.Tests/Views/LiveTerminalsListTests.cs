using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The live terminals window (LiveTerminalsWindow) over its page view model: opening it lists the
    /// manager's terminals, online ones first; once closed, the manager's changes no longer reach it.
    /// </summary>
    public class LiveTerminalsListTests : IDisposable
    {
        private readonly TestLiveManager _live = new TestLiveManager();

        public LiveTerminalsListTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new TestPlatform());
            AppManager.Instance.RegisterManager<ILiveUSManager>(_live);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void OpenWindowListsOnlineTerminalsFirstAndStopsFollowingWhenClosed()
        {
            var page = new ChooseTerminalPageViewModel();
            _live.Set(Terminal("off", false), Terminal("on", true));

            page.InitTerminals();
            Assert.Equal(new[] { "on", "off" }, page.Terminals.Select(t => t.Id));

            page.UnInitTerminals();
            _live.Set(Terminal("new", true));
            Assert.Equal(new[] { "on", "off" }, page.Terminals.Select(t => t.Id));

            page.InitTerminals();
            Assert.Equal(new[] { "new" }, page.Terminals.Select(t => t.Id));
        }

        private static TerminalInfo Terminal(string id, bool online)
        {
            return new TerminalInfo(id, id, online, id, "model", "org", "org", "token", "org", "user", true);
        }

        private class TestLiveManager : ILiveUSManager
        {
            public event EventHandler TerminalsChanged;
            public event EventHandler<IEnumerable<UrlNotification>> LiveUrlActived;
            public event Action<string, string> EndRecordingAtTheEndOfLiveEventHandler;
            public IReadOnlyList<TerminalInfo> Terminals { get; private set; } = new TerminalInfo[0];
            public string ExportFilePath { get; set; }
            public string PlayingTerminalId => null;

            public void Set(params TerminalInfo[] terminals)
            {
                Terminals = terminals;
                TerminalsChanged?.Invoke(this, EventArgs.Empty);
            }

            public void EndRecordingAtTheEndOfLive(string recordFolderCachePath, string startRecordTime) { }
            public Task<bool> RefreshTerminalsAsync(string searchWord, bool changed = false) => Task.FromResult(true);
            public void ShareTerminalVideo(ISharedTarget sharedTarget, string text, string terminalId, string terminalDisplayName) { }
            public Task<byte[]> GetCoverImage(string fileToken, bool isThumb) => Task.FromResult<byte[]>(null);
            public Task<bool> PlayTerminalVideoAsync(string terminalId, Action timeoutAction) => Task.FromResult(false);
            public Task CloseTerminalVideoAsync() => Task.CompletedTask;
            public Task<bool> Retry(Action timeoutAction) => Task.FromResult(false);
            public IEnumerable<string> GetUrlFromRequest(string userId, string terminalId) => new string[0];
            public void Dispose() { }
        }

        /// <summary>
        /// The host program's platform: only the main dispatcher is used, running each action at once.
        /// </summary>
        private class TestPlatform : IPlatformManager, IMainDispatcher
        {
            public Action<Action> UIInvoke { get; set; }
            public void Invoke(Action action) => action();
            public void BeginInvoke(Action action) => action();
            public void DoModalAction(Action action, string description = null) => action();
            public IMainDispatcher MainDispatcher => this;
            public IInteligentAudioManager InteligentAudioManager => null;
            public ISettingHelper SettingHelper => null;
            public OSType OSType => OSType.Windows;
            public LoginSource LoginSource => LoginSource.PC;
            public string VCloudFolder => null;
            public string AccountIdFolder { get; set; }
            public string ImageResourceFolder => null;
            public string RootFolderPath => null;
            public string TermsFolder => null;
            public string FontFolder => null;
            public string UserDefinedXmlTermsFolder => null;
            public string DefaultReportTemplatePath { get; set; }
            public string DefaultReportTemplateFolder { get; set; }
            public bool LockScreenBright { set { } }
            public float Scale => 1;
            public IDbHelper DbHelper => null;
            public IImageHelper ImageHelper => null;
            public IUserSettingHelper UserCommonSettingHelper => null;
            public IContactsHelper ContactsHelper => null;
            public IDialogHelper DialogHelper => null;
            public IKeyboardHelper KeyboardHelper => null;
            public IQrCodeImageCreator QrCodeImageCreator => null;
            public IPushHelper PushHelper => null;
            public ILivePlayManager LivePlayManager => null;
            public void InitializeCommon() { }
            public void ShowSplashWindow() { }
            public void LoadThemesResources() { }
            public void RegisterPluginCreators() { }
            public void RegisterPageCreators() { }
            public byte[] GetSystemIcon(SystemIcon systemIcon) => null;
            public IEnumerable<string> GetStorageDisk() => new string[0];
            public void ApplicationShutdown() { }
            public void ApplicationMoveToBackground() { }
            public void ApplicationRestart() { }
            public global::vCloud.Windows.Utilities.IDeviceManager DeviceManager => null;
            public bool IsCarotidOem => false;
            public void Dispose() { }
        }
    }
}
