using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D;
using vCloud.Windows.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The page view models of the remote service live, probe application setting and carotid display
    /// windows, as their windows use them.
    /// </summary>
    public class AfterSalesCarotidPagesTests : IDisposable
    {
        private readonly TestLiveManager _live = new TestLiveManager();

        public AfterSalesCarotidPagesTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ILiveUSManager>(_live);
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("LivePlayManager", new LivePlayerManager()).Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void RemoteServiceTerminalGoesLiveWithItsOwnAddressesUntilThePageCloses()
        {
            var page = new RemoteServiceLiveViewModel(new TerminalInfo("t1", "t1", true, "t1", "model", "org", "org", "token", "org", "user", true));

            _live.Open(new UrlNotification { Id = "t2", LiveUrl = "rtmp://127.0.0.1/t2" });
            Assert.False(page.TerminalPlayer.IsLive);
            _live.Open(new UrlNotification { Id = "t1", LiveUrl = "rtmp://127.0.0.1/t1" });
            Assert.True(page.TerminalPlayer.IsLive);

            page.Dispose();
            Assert.False(page.TerminalPlayer.IsLive);
            _live.Open(new UrlNotification { Id = "t1", LiveUrl = "rtmp://127.0.0.1/t1" });
            Assert.False(page.TerminalPlayer.IsLive);
        }

        [Fact]
        public void FinishingARenameKeepsTheTypedNameOrGivesBackTheLastOne()
        {
            var application = new ApplicationViewModel("Carotid", true);

            application.Name = "Carotid L";
            application.FinishRenameCommand.Execute(null);
            application.Name = "  ";
            application.FinishRenameCommand.Execute(null);

            Assert.Equal("Carotid L", application.Name);
        }

        [Fact]
        public void CarotidDisplayPageMakesItsPanelOnceAcrossDataContextChanges()
        {
            var page = new CarotidDisplayPageViewModel();
            var made = 0;
            Func<ICarotid3DDisplayPanelViewModel> create = () => { made++; return new TestPanel(); };

            page.CreateDisplayPanelViewModel(create);
            var panel = page.DisplayPanelViewModel;
            page.CreateDisplayPanelViewModel(create);

            Assert.Equal(1, made);
            Assert.Same(panel, page.DisplayPanelViewModel);
        }

        private class TestPanel : ViewModel, ICarotid3DDisplayPanelViewModel
        {
        }

        private class TestLiveManager : ILiveUSManager
        {
            public event EventHandler TerminalsChanged;
            public event EventHandler<IEnumerable<UrlNotification>> LiveUrlActived;
            public event Action<string, string> EndRecordingAtTheEndOfLiveEventHandler;
            public IReadOnlyList<TerminalInfo> Terminals => new TerminalInfo[0];
            public string ExportFilePath { get; set; }
            public string PlayingTerminalId => null;

            public void Open(params UrlNotification[] urls) => LiveUrlActived?.Invoke(this, urls);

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
