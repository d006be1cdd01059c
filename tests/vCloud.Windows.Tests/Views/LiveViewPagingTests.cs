using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The live page (LiveView over TerminalsPageViewModel): a load lists the first 20 terminals and tells the view
    /// to scroll to the top; scrolling to the end (ShowMoreCommand) adds the next page until all are shown.
    /// </summary>
    public class LiveViewPagingTests : IDisposable
    {
        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void LoadShowsFirstPageAndShowMoreAddsTheRest()
        {
            var terminals = Enumerable.Range(0, 25)
                .Select(i => new TerminalInfo("t" + i, "t" + i, true, "t" + i, "model", "org", "org", "token", "org", "user", true))
                .ToList();
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<IAccountManager>(new InterfaceDouble<IAccountManager>().Object);
            AppManager.Instance.RegisterManager<ILiveUSManager>(new InterfaceDouble<ILiveUSManager>()
                .Answer("Terminals", terminals).Answer("RefreshTerminalsAsync", Task.FromResult(true))
                .Answer("GetCoverImage", Task.FromResult<byte[]>(null)).Object);

            var page = new TerminalsPageViewModel();
            var refreshed = 0;
            page.TerminalsRefreshed += (s, e) => refreshed++;

            page.RefreshTerminalsCommand.Execute(true);
            Assert.Equal(1, refreshed);
            Assert.Equal(20, page.Terminals.Count);
            Assert.True(page.ShowMoreCommand.IsVisible);

            page.ShowMoreCommand.Execute(null);
            Assert.Equal(25, page.Terminals.Count);
            Assert.False(page.ShowMoreCommand.IsVisible);
        }
    }
}
