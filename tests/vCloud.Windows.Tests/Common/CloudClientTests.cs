using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Client.Login;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords;
using Alsaren.vCloud.Protocol.Messages.Login;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The client's log-on, exam records and chat as AppManager joins them: the platform with the client's SQLite helper,
    /// the local store, the cloud client on a loopback server, then the exam record manager the Lorvizo tab uses.
    /// </summary>
    public class CloudClientTests : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<string> _asked = new ConcurrentQueue<string>();
        private readonly ConcurrentDictionary<string, ServerLeaf> _leaves = new ConcurrentDictionary<string, ServerLeaf>();
        private readonly List<string> _hints = new List<string>();
        private readonly Thread _acceptor;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));
        private readonly LocalDataManager _local;
        private readonly ClientManager _client;

        public CloudClientTests()
        {
            _listener.Start();
            _acceptor = new Thread(Accept) { IsBackground = true };
            _acceptor.Start();
            AppManager.Instance.Clear();
            string accountFolder = null;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("DbHelper", new DbHelper())
                .Answer("AccountIdFolder", args => accountFolder).Answer("set_AccountIdFolder", args => { accountFolder = (string)args[0]; return null; }).Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Answer("Port", ((IPEndPoint)_listener.LocalEndpoint).Port)
                .Answer("GetParameter", args => (string)args[0] == "SearchInterval" ? new EnumStringParameter() : null).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>()
                .Answer("ShowHintMessage", args => { _hints.Add((string)args[0]); return null; }).Object);
            AppManager.Instance.RegisterManager<IAccountManager>(new InterfaceDouble<IAccountManager>().Object);
            _local = new LocalDataManager();
            AppManager.Instance.RegisterManager<ILocalDataManager>(_local);
            _client = new ClientManager();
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
            _local.ClearCache();
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LoginGivesTheServersAnswerAndRefusesAWrongPassword()
        {
            Assert.Equal(LoginStatus.WrongPassword, _client.Login("doctor", "wrong", LoginSource.PersonalComputer));
            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
            Assert.Equal(new[] { "login doctor wrong", "login doctor secret" }, _asked.Where(a => a.StartsWith("login")));

            // Dropped by the server (password changed, log-on elsewhere): no log-on until a new connection.
            _client.SetLeafNull();
            Assert.Equal(LoginStatus.Unknown, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
        }

        [Fact]
        public async Task ExamRecordsArePagedFromTheServerAndKeptInTheAccountsDatabase()
        {
            var records = LoggedOnRecordManager();

            await records.GetLatestExamRecordsAsync();
            await records.GetMoreExamReocordsAsync(records.ExamRecords.Count);

            Assert.Equal(Enumerable.Range(1, 25).Select(i => "r" + i), records.ExamRecords.Select(r => r.Id));
            Assert.Equal(new[] { "records acc-1 0 20", "records acc-1 1 20" }, _asked.Where(a => a.StartsWith("records")));
            Assert.True(File.Exists(Path.Combine(_folder, "acc-1", "acc-1_V1.04.db")));
            Assert.Equal(25, _local.GetAll<ExamRecord>().Count());
            Assert.Equal("p7", _local.Get<ExamRecord>("r7").PatientId);
            Assert.Empty(_hints);
        }

        [Fact]
        public async Task WithoutTheServerExamRecordsComeFromTheLocalStoreByTheFilter()
        {
            var records = LoggedOnRecordManager();
            await records.GetLatestExamRecordsAsync();
            _client.SetLeafNull();

            var found = await records.GetExamRecordsAsync(Filter(null));
            var byKeyword = await records.GetExamRecordsAsync(Filter("p1"));

            Assert.Equal(new[] { "FailedToGetExamRecordFromServer", "FailedToGetExamRecordFromServer" }, _hints);
            Assert.Equal(new[] { "r1", "r3", "r4", "r5" }, found.Select(r => r.Id).OrderBy(id => id));
            Assert.Equal(new[] { "r1" }, byKeyword.Select(r => r.Id));
        }

        [Fact]
        public void ATextMessageISentComesBackFromTheServerAsIWroteIt()
        {
            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
            var arrived = new BlockingCollection<IChatMessage>();
            _client.MessageCenter.ChatMessagesArrived += (s, e) => { foreach (var m in e) arrived.Add(m); };

            _leaves.Values.Single().Push(new PushData("m-1",
                new ReceiveMessageNotification("table-1", "m-1", "acc-1", "acc-1", DateTime.UtcNow, "TEXT:see TEXT: here")));

            Assert.True(arrived.TryTake(out var message, 10000));
            var text = Assert.IsType<TextMessage>(message);
            Assert.True(text.IsFromSelf);
            Assert.Equal("see TEXT: here", text.Text);
        }

        private ExamRecordManager LoggedOnRecordManager()
        {
            var config = _local.AccountProfileConfig;
            config.AddOrUpate(1, "acc-1", "doctor", "secret", true, false);
            _local.Store(config);
            _local.LoadDataBeforeShowMainPage();
            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
            return new ExamRecordManager();
        }

        /// <summary>
        /// What the records view's filter holds: the last six and a half hours, organization org-a, terminals term-1
        /// and term-2.
        /// </summary>
        private static IExamRecordFilter Filter(string keyword)
        {
            return new InterfaceDouble<IExamRecordFilter>().Answer("Keyword", keyword).Answer("Count", 20)
                .Answer("StartTime", DateTime.Now.AddHours(-6.5)).Answer("EndTime", DateTime.Now.AddHours(1))
                .Answer("OrganizationDescriptions", new[] { "org-a" })
                .Answer("TerminalDescriptions", keyword == null ? new[] { "term-1" } : new[] { "term-2" }).Object;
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
                    _leaves[context.LeafId] = new CloudServerLeaf(context, _asked);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The server: doctor/secret logs on as acc-1; 25 exam records, odd ones of org-a, even ones of org-b, all on
        /// terminal term-2 but r4 on term-1.
        /// </summary>
        private class CloudServerLeaf : ServerLeaf
        {
            private readonly ConcurrentQueue<string> _asked;

            public CloudServerLeaf(ChannelContext context, ConcurrentQueue<string> asked) : base(context.LeafId, context.Mode, context)
            {
                _asked = asked;
            }

            protected override void OnMessageArrived(MessageArrivedEventArgs e)
            {
                var login = LoginRequest.Convert(e.Message);
                var records = GetRecordsRequest.Convert(e.Message);
                if (login != null)
                {
                    _asked.Enqueue($"login {login.Name} {login.Password}");
                    e.Reply(login.Password == "secret" ? new ClientLoginResult(LoginStatus.Success, "acc-1", "session-1")
                        : new ClientLoginResult(LoginStatus.WrongPassword, "", ""));
                }
                else if (records != null)
                {
                    _asked.Enqueue($"records {records.UserId} {records.PageIndex} {records.PageSize}");
                    var page = Enumerable.Range(1, 25).Skip(records.PageIndex * records.PageSize).Take(records.PageSize)
                        .Select(i => new ExamRecordMessage("r" + i, DateTime.UtcNow.AddHours(-i), i == 4 ? "term-1" : "term-2",
                            i % 2 == 1 ? "org-a" : "org-b", "p" + i, "r" + i, "Lee", "e" + i, "n" + i));
                    e.Reply(new GetRecordsSuccess(25, page, DateTime.UtcNow));
                }
                else base.OnMessageArrived(e);
            }
        }
    }
}
