using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using Newtonsoft.Json;
using vCloud.Server;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using Account = vCloud.Server.Account;
using Record = vCloud.Server.Record;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log-on, recover-password, share and records-filter pages as their bound views drive them, on the cloud
    /// server stand-in. It holds doctor/secret (acc-1, terminals t-a at org-a and t-b at org-b) and nurse/pass
    /// (acc-2, nurse@example.org), friends; records r1 (yesterday, t-a), r2 (yesterday, t-b) and r3 (three days ago, t-a).
    /// </summary>
    public class CloudPagesTests : IDisposable
    {
        private readonly CloudServerRun _server;
        private readonly List<ClientManager> _clients = new List<ClientManager>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));
        private readonly LocalDataManager _local;
        private readonly ClientManager _client;
        private readonly AccountManager _account;

        public CloudPagesTests()
        {
            var yesterday = DateTime.Today.AddDays(-1).AddHours(12).ToUniversalTime();
            _server = new CloudServerRun(new[]
                {
                    new Account { Id = "acc-1", Name = "doctor", Password = "secret", Terminals = { "t-a", "t-b" }, Friends = { "acc-2" } },
                    new Account { Id = "acc-2", Name = "nurse", Password = "pass", Email = "nurse@example.org", Friends = { "acc-1" } }
                },
                new[]
                {
                    new Terminal { Id = "t-a", Name = "A", Description = "term-a", OrganizationId = "o-a", OrganizationDescription = "org-a" },
                    new Terminal { Id = "t-b", Name = "B", Description = "term-b", OrganizationId = "o-b", OrganizationDescription = "org-b" }
                },
                new[]
                {
                    new Record { Id = "r1", CreateTime = yesterday, TerminalId = "t-a" },
                    new Record { Id = "r2", CreateTime = yesterday, TerminalId = "t-b" },
                    new Record { Id = "r3", CreateTime = yesterday.AddDays(-2), TerminalId = "t-a" }
                });
            AppManager.Instance.Clear();
            string accountFolder = null;
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("DbHelper", new DbHelper()).Answer("MainDispatcher", dispatcher)
                .Answer("LoginSource", LoginSource.PersonalComputer).Answer("ImageResourceFolder", "Resources.Images").Answer("SettingHelper", new SettingFileHelper())
                .Answer("AccountIdFolder", args => accountFolder).Answer("set_AccountIdFolder", args => { accountFolder = (string)args[0]; return null; }).Object);
            _local = new LocalDataManager();
            AppManager.Instance.RegisterManager<ILocalDataManager>(_local);
            // The shipped settings, their server's port pointed at the stand-in's.
            var settings = new SystemManager();
            settings.GetParameter<IntParameter>("Port").Value = _server.Server.Port;
            AppManager.Instance.RegisterManager<ISystemManager>(settings);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            _client = Client();
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
            _account = new AccountManager();
            AppManager.Instance.RegisterManager<IAccountManager>(_account);
        }

        public void Dispose()
        {
            _account.Dispose();
            foreach (var client in _clients) client.Dispose();
            _server.Dispose();
            _local.ClearCache();
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task TheLogOnPageTakesTheTypedAccountAndPasswordAndShowsTheRefusal()
        {
            var login = new LoginManager();
            AppManager.Instance.RegisterManager<ILoginManager>(login);
            var page = new LoginPageViewModel { AccountName = "doctor", Password = "wrong" };
            var closed = 0;
            page.ClosedRequest += (s, e) => closed++;

            await LogOn(login, page);
            Assert.Equal(LoginPageViewModel.LoginProccessStatus.InvalidateAccountOrPassword, page.Status);
            Assert.Equal(0, closed);

            page.Password = "secret";
            await LogOn(login, page);
            Assert.Equal(LoginPageViewModel.LoginProccessStatus.LoginSuccess, page.Status);
            Assert.Equal(1, closed);
            Assert.Equal("acc-1", _client.Account.AccountId);
        }

        [Fact]
        public async Task ThePasswordIsRecoveredWithTheCodeSentToTheAccountsEmail()
        {
            Assert.True(SpinWait.SpinUntil(() => _client.IsConnected, 10000));
            AppManager.Instance.RegisterManager<IRegisterAccountManager>(new RegisterAccountManager { CurrentRegistCategory = CurrentRegistCategory.Email });
            var page = new RecoverPasswordPageViewModel { AccountName = "nurse", RegistInfo = "nurse@example.org" };

            page.SendVerifyCommand.Execute(null);
            for (var i = 0; page.RecoverStatus == null && i < 1000; i++) await Task.Delay(10);
            Assert.Equal(nameof(RecoverPasswordStatus.SendVerifyCode), page.RecoverStatus);
            var code = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(_server.Folder, "verifycodes.json")))["nurse@example.org"];
            page.Password = page.ConfirmPassword = "new-pass";
            page.VerifyCode = "x" + code;
            Assert.Equal(RecoverPasswordStatus.VerifyResetCodeFail, await page.RecoverAsync());
            page.VerifyCode = code;
            Assert.Equal(RecoverPasswordStatus.Success, await page.RecoverAsync());

            Assert.Equal(LoginStatus.WrongPassword, _client.Login("nurse", "pass", LoginSource.PersonalComputer));
            Assert.Equal(LoginStatus.Success, _client.Login("nurse", "new-pass", LoginSource.PersonalComputer));
        }

        [Fact]
        public void AnImageSharedWithAFriendReachesHimAsAnImageMessageOfItsFile()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var nurse = Client();
                Assert.Equal(LoginStatus.Success, nurse.Login("nurse", "pass", LoginSource.PersonalComputer));
                var arrived = new BlockingCollection<IChatMessage>();
                nurse.MessageCenter.ChatMessagesArrived += (s, e) => { foreach (var m in e) arrived.Add(m); };
                var token = "127.0.0.1:" + _server.Server.Port + "/f-1";
                ShareLorvizoPageViewModel page = null;
                Assert.True(doctor.Until(() => AppManager.Instance.GetManager<IContactsManager>().ContactsAddresses.Any()));

                doctor.Ui(() =>
                {
                    page = new ShareLorvizoPageViewModel(ShareType.Image, System.Net.WebUtility.UrlEncode(token));
                    ((UserAddressViewModel)page.Addresses.Single()).Checked = true;
                    page.SendShareCommand.Execute(null);
                });

                Assert.True(arrived.TryTake(out var message, 10000));
                var image = Assert.IsType<ImageMessage>(message);
                Assert.Equal(token, image.ImageToken);
                Assert.Equal(token, image.PreviewImageToken);
            }
        }

        [Fact]
        public async Task TheRecordsFiltersDatesAndOrganizationsReachTheServersSearch()
        {
            var records = await LoggedOn();
            var filter = new FilterViewModel(records.ExamRecordFilter);
            await records.GetLatestExamRecordsAsync();
            Assert.Equal(new[] { "r1", "r2", "r3" }, records.ExamRecords.Select(r => r.Id).OrderBy(id => id));

            // Picked in the view: the last two days, organization org-b unchecked; then its Search button.
            filter.StartTime = DateTime.Today.AddDays(-2);
            filter.EndTime = DateTime.Today;
            filter.OrganizationOptions.Single(o => o.Description == "org-b").IsSelected = false;
            Task search = null;
            filter.SearchHandler += (s, e) => search = records.GetLatestExamRecordsAsync();
            filter.OnExecuteSearch();

            await search;
            Assert.Equal(new[] { "r1" }, records.ExamRecords.Select(r => r.Id));
        }

        private static async Task LogOn(LoginManager login, LoginPageViewModel page)
        {
            var done = new TaskCompletionSource<bool>();
            EventHandler<LoginArgs> handler = (s, e) => done.TrySetResult(true);
            login.Login += handler;
            page.LoginCommand.Execute(null);
            await done.Task;
            login.Login -= handler;
            for (var i = 0; page.IsBusy && i < 1000; i++) await Task.Delay(10);
        }

        /// <summary>
        /// Logged on as doctor, with what the main page loads once shown: the account's details from the server.
        /// </summary>
        private async Task<ExamRecordManager> LoggedOn()
        {
            var config = _local.AccountProfileConfig;
            config.AddOrUpate(1, "acc-1", "doctor", "secret", true, false);
            _local.Store(config);
            _local.LoadDataBeforeShowMainPage();
            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
            await _account.LoadDataAfterShowMainPageAsync();
            return new ExamRecordManager();
        }

        private ClientManager Client()
        {
            var client = new ClientManager();
            _clients.Add(client);
            return client;
        }
    }
}
