using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using Newtonsoft.Json;
using vCloud.Server;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;
using Account = vCloud.Server.Account;
using ExamRecord = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.ExamRecord;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The client's log-on, registration and exam records as AppManager joins them: the platform with the
    /// client's SQLite helper, the local store, the cloud client on the cloud server stand-in, then the exam record
    /// manager the Lorvizo tab uses. The server holds doctor/secret (acc-1, three terminals);
    /// 25 exam records, r1 an hour old … r25 25 hours old, odd ones at org-a, even ones at org-b, all on terminals
    /// described term-2 but r4 on term-1.
    /// </summary>
    public class CloudClientTests : IDisposable
    {
        private readonly CloudServerRun _server;
        private readonly List<string> _hints = new List<string>();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));
        private readonly LocalDataManager _local;
        private readonly ClientManager _client;
        private readonly AccountManager _account;

        public CloudClientTests()
        {
            var terminals = new[]
            {
                new Terminal { Id = "t-a", Name = "A", Description = "term-2", OrganizationId = "o-a", OrganizationDescription = "org-a" },
                new Terminal { Id = "t-b", Name = "B", Description = "term-2", OrganizationId = "o-b", OrganizationDescription = "org-b" },
                new Terminal { Id = "t-1", Name = "One", Description = "term-1", OrganizationId = "o-b", OrganizationDescription = "org-b" }
            };
            _server = new CloudServerRun(new[]
                {
                    new Account { Id = "acc-1", Name = "doctor", Password = "secret", Terminals = { "t-a", "t-b", "t-1" } }
                }, terminals,
                Enumerable.Range(1, 25).Select(i => new Record
                {
                    Id = "r" + i, CreateTime = DateTime.UtcNow.AddHours(-i), TerminalId = i == 4 ? "t-1" : i % 2 == 1 ? "t-a" : "t-b",
                    PatientId = "p" + i, FirstName = "r" + i, LastName = "Lee", ExamId = "e" + i, AccessionNumber = "n" + i
                }));
            AppManager.Instance.Clear();
            string accountFolder = null;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("DbHelper", new DbHelper()).Answer("SettingHelper", new SettingFileHelper())
                .Answer("AccountIdFolder", args => accountFolder).Answer("set_AccountIdFolder", args => { accountFolder = (string)args[0]; return null; }).Object);
            _local = new LocalDataManager();
            AppManager.Instance.RegisterManager<ILocalDataManager>(_local);
            // The shipped settings, their server's port pointed at the stand-in's.
            var settings = new SystemManager();
            settings.GetParameter<IntParameter>("Port").Value = _server.Server.Port;
            AppManager.Instance.RegisterManager<ISystemManager>(settings);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>()
                .Answer("ShowHintMessage", args => { _hints.Add((string)args[0]); return null; }).Object);
            _client = new ClientManager();
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
            _account = new AccountManager();
            AppManager.Instance.RegisterManager<IAccountManager>(_account);
        }

        /// <summary>
        /// The client goes as the program's exit lets it go (its manager's Dispose stops the connection keeper and
        /// closes the leaf); then the server stops.
        /// </summary>
        public void Dispose()
        {
            _account.Dispose();
            _client.Dispose();
            _server.Dispose();
            _local.ClearCache();
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ARegisteredAccountLogsOnWithTheCodeSentToItsPhone()
        {
            Assert.Equal(RegistAccountStatus.SendVerifyCodeSuccess, _client.SendVerifyCode("13800000001", RegistInfoCategory.FromPhone, "English"));
            var code = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(_server.Folder, "verifycodes.json")))["13800000001"];

            Assert.Equal(RegistAccountStatus.RegistSuccessful, _client.RegistAccount("13800000001", code, "intern", "pw", RegistInfoCategory.FromPhone));
            Assert.Equal(LoginStatus.Success, _client.Login("intern", "pw", LoginSource.PersonalComputer));
        }

        [Fact]
        public async Task WithoutTheServerExamRecordsComeFromTheLocalStoreByTheFilter()
        {
            var records = await LoggedOnRecordManager();
            await records.GetLatestExamRecordsAsync();
            _client.SetLeafNull();

            // What the records view's filter holds: the last six and a half hours, then also a patient's id.
            var filter = records.ExamRecordFilter;
            filter.StartTime = DateTime.Now.AddHours(-6.5);
            var found = await records.GetExamRecordsAsync(filter);
            filter.Keyword = "p1";
            var byKeyword = await records.GetExamRecordsAsync(filter);

            Assert.Equal(new[] { "FailedToGetExamRecordFromServer", "FailedToGetExamRecordFromServer" }, _hints);
            Assert.Equal(new[] { "r1", "r2", "r3", "r4", "r5", "r6" }, found.Select(r => r.Id).OrderBy(id => id));
            Assert.Equal(new[] { "r1" }, byKeyword.Select(r => r.Id));
        }

        /// <summary>
        /// Logged on, with the record manager's filter reset as the records view's filter does it: the last week, the
        /// account's terminals.
        /// </summary>
        private async Task<ExamRecordManager> LoggedOnRecordManager()
        {
            var config = _local.AccountProfileConfig;
            config.AddOrUpate(1, "acc-1", "doctor", "secret", true, false);
            _local.Store(config);
            _local.LoadDataBeforeShowMainPage();
            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));
            await _account.LoadDataAfterShowMainPageAsync();
            var records = new ExamRecordManager();
            records.ExamRecordFilter.Reset();
            return records;
        }
    }
}
