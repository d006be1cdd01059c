using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using Account = vCloud.Server.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The user, device, agent and after-sales terminal pages: a click on the menu entry shows the page and lists
    /// what the server answers to the page's find message; scrolling to the end asks for the next page.
    /// </summary>
    public class AdminPagesTests : IDisposable
    {
        private readonly CloudServerRun _server;
        private readonly ClientManager _client;

        /// <summary>
        /// The server holds admin1 with 25 users, 3 terminals it administers and 45 it looks after, and 2 agents.
        /// </summary>
        public AdminPagesTests()
        {
            _server = new CloudServerRun(new[] { new Account { Id = "admin-1", Name = "admin1", Password = "pw" } }
                    .Concat(Enumerable.Range(1, 25).Select(i => new Account { Id = "id" + i, Name = "u" + i, AdminId = "admin-1" }))
                    .Concat(Enumerable.Range(1, 2).Select(i => new Account { Id = "ag" + i, Name = "a" + i, AdminType = AdminType.SystemAdmin })),
                Enumerable.Range(1, 3).Select(i => new Terminal { Id = "t" + i, Name = "t" + i, AdminId = "admin-1" })
                    .Concat(Enumerable.Range(1, 45).Select(i => new Terminal { Id = "s" + i, Name = "s" + i, SalesUserId = "admin-1" })));
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Answer("Port", _server.Server.Port).Object);
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("MainDispatcher", dispatcher).Answer("VCloudFolder", System.IO.Path.GetTempPath()).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Answer("ShowPageAsync", Task.CompletedTask).Object);
            _client = new ClientManager();
            Assert.Equal(LoginStatus.Success, _client.Login("admin1", "pw", LoginSource.PersonalComputer));
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
        }

        /// <summary>
        /// The client goes as the program's exit lets it go (its manager's Dispose stops the connection keeper and
        /// closes the leaf); then the server stops.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
            AppManager.Instance.Clear();
        }

        [Fact]
        public void UserPageListsTheAdminsUsersPageByPage()
        {
            var page = new UserManagementViewModel();
            var refreshed = 0;
            page.DataGridRefreshed += (s, e) => refreshed++;

            page.ClickCommand.Execute(null);
            WaitUntil(() => page.Users.Count == 20 && refreshed == 1);
            page.SearchMoreCommand.Execute(null);
            WaitUntil(() => page.Users.Count == 25);
            page.SearchMoreCommand.Execute(null);

            Assert.Equal("u1", page.Users[0].Name);
            Assert.Equal("u25", page.Users[24].Name);
            Assert.Equal(25, page.Users.Count);
        }

        [Fact]
        public void DevicePageListsTheAdminsTerminals()
        {
            var page = new DeviceManagementViewModel();
            page.ClickCommand.Execute(null);
            WaitUntil(() => page.Terminals.Count == 3);
            Assert.Equal(new[] { "t1", "t2", "t3" }, page.Terminals.Select(t => t.Name));
            Assert.False(page.SearchMoreCommand.IsVisible);
        }

        [Fact]
        public void AgentPageListsTheAgents()
        {
            var page = new AgentManagementViewModel();
            page.ClickCommand.Execute(null);
            WaitUntil(() => page.Agents.Count == 2);
            Assert.Equal(new[] { "a1", "a2" }, page.Agents.Select(a => a.Name));
        }

        [Fact]
        public void AfterSalesPageShowsTheOneAnswerTwentyAtATime()
        {
            var page = new AfterSalesPageViewModel();
            page.ClickCommand.Execute(null);
            WaitUntil(() => page.Terminals.Count == 20);
            page.SearchMoreCommand.Execute(null);
            page.SearchMoreCommand.Execute(null);
            WaitUntil(() => page.Terminals.Count == 45);
            Assert.False(page.SearchMoreCommand.IsVisible);
        }

        private static void WaitUntil(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }
    }
}
