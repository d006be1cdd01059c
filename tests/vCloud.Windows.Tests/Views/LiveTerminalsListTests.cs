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
using vCloud.Windows.Tests.Displayers;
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
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Object);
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
    }
}
