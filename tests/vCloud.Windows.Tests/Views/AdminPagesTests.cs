using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Admin;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using ClientAccount = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;
using SalesTerminal = Alsaren.vCloud.Protocol.Messages.Client.AfterSales.TerminalMessage;
using SalesRequest = Alsaren.vCloud.Protocol.Messages.Client.AfterSales.FindTerminalsBySalesUserRequest;
using SalesResult = Alsaren.vCloud.Protocol.Messages.Client.AfterSales.FindTerminalsBySalesUserResult;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The user, device, agent and after-sales terminal pages: a click on the menu entry shows the page and lists
    /// what the server answers to the page's find message; scrolling to the end asks for the next page.
    /// </summary>
    public class AdminPagesTests : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<string> _asked = new ConcurrentQueue<string>();
        private readonly Dictionary<string, ServerLeaf> _leaves = new Dictionary<string, ServerLeaf>();
        private readonly Thread _acceptor;
        private readonly ClientManager _client;

        public AdminPagesTests()
        {
            _listener.Start();
            _acceptor = new Thread(Accept) { IsBackground = true };
            _acceptor.Start();
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Answer("Port", ((IPEndPoint)_listener.LocalEndpoint).Port).Object);
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("MainDispatcher", dispatcher).Answer("VCloudFolder", System.IO.Path.GetTempPath()).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Answer("ShowPageAsync", Task.CompletedTask).Object);
            _client = new ClientManager();
            ((ClientAccount)_client.Account).Initialize("admin1", _client.Leaf);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
        }

        /// <summary>
        /// The client goes as the program's exit lets it go (its manager's Dispose stops the connection keeper and
        /// closes the leaf); the server stops listening and closes its leaves.
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
            _listener.Stop();
            _acceptor.Join();
            foreach (var leaf in _leaves.Values) leaf.Close();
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
            Assert.Equal(new[] { "users admin1 1", "users admin1 2" }, _asked);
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
            Assert.Equal(new[] { "sales admin1" }, _asked);
        }

        private static void WaitUntil(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
            Assert.True(done());
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var context = ChannelContext.Accept(new TcpConnection(_listener.AcceptTcpClient()));
                    if (_leaves.TryGetValue(context.LeafId, out var leaf))
                    {
                        if (context is InputChannelContext input) leaf.AddInputChannel(input);
                        else leaf.UpdateOutputChannel((OutputChannelContext)context);
                        continue;
                    }
                    _leaves[context.LeafId] = new AdminServerLeaf(context, _asked);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The server: 25 users, 3 terminals and 2 agents for admin1, 45 after-sales terminals.
        /// </summary>
        private class AdminServerLeaf : ServerLeaf
        {
            private readonly ConcurrentQueue<string> _asked;

            public AdminServerLeaf(ChannelContext context, ConcurrentQueue<string> asked) : base(context.LeafId, context.Mode, context)
            {
                _asked = asked;
            }

            protected override void OnMessageArrived(MessageArrivedEventArgs e)
            {
                var users = FindUserInfoesRequest.Convert(e.Message);
                var terminals = FindTerminalsByAdminRequest.Convert(e.Message);
                var sales = SalesRequest.Convert(e.Message);
                if (users != null)
                {
                    _asked.Enqueue($"users {users.AdminId} {users.PageIndex}");
                    var result = new FindUserInfoesResult(25);
                    foreach (var i in Enumerable.Range(1, 25).Skip((users.PageIndex - 1) * users.PageSize).Take(users.PageSize))
                        result.Add(new UserInfoMessage("u" + i, "", "", "", "", "id" + i, DateTime.Now, "admin1", UserPermissions.Low));
                    e.Reply(result);
                }
                else if (terminals != null)
                {
                    var result = new FindTerminalsByAdminResult(3);
                    foreach (var i in Enumerable.Range(1, 3))
                        result.Add(new TerminalMessage("id" + i, "", DateTime.Now, "t" + i, "sn", "model", "o", "org", true));
                    e.Reply(result);
                }
                else if (FindAdminsRequest.Convert(e.Message) != null)
                {
                    var result = new FindAdminsResult(2);
                    foreach (var i in Enumerable.Range(1, 2))
                        result.Add(new AdminInfoMessage(AdminType.SystemAdmin, "a" + i, "", "", "", "", "", "id" + i, DateTime.Now));
                    e.Reply(result);
                }
                else if (sales != null)
                {
                    _asked.Enqueue($"sales {sales.UserId}");
                    var result = new SalesResult();
                    foreach (var i in Enumerable.Range(1, 45))
                        result.Add(new SalesTerminal("id" + i, "s" + i, "", "org", TerminalAfterSalesState.Online, "1.0", "model", ""));
                    e.Reply(result);
                }
                else base.OnMessageArrived(e);
            }
        }
    }
}
