/*
 * Seeds a CloudServerRun with two friend accounts, two terminals in different organizations and
 * three records, and drives the client's log-on, recover-password, share and records-filter view
 * models against it. Each test starts a CloudClientRun as one account. Two of them act through
 * onLogOnPage on the page shown before the client logs on with the name and password it was given,
 * so that log-on must succeed afterwards. The server is built per test instance and disposed after
 * it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using Newtonsoft.Json;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Account = vCloud.Server.Account;
using Record = vCloud.Server.Record;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log-on, recover-password, share and records-filter pages as their bound views drive them, in the running
    /// client (Common/CloudClientRun) on the cloud server stand-in. It holds doctor/secret (acc-1, terminals t-a at
    /// org-a and t-b at org-b) and nurse/pass (acc-2, nurse@example.org), friends; records r1 (yesterday, t-a), r2
    /// (yesterday, t-b) and r3 (three days ago, t-a).
    /// </summary>
    public class CloudPagesTests : IDisposable
    {
        private readonly CloudServerRun _server;

        public CloudPagesTests()
        {
            // Noon yesterday in local time, turned into UTC, keeps r1 and r2 on yesterday's local
            // date whatever the time zone; r3 lands three days back.
            var yesterday = DateTime.Today.AddDays(-1).AddHours(12).ToUniversalTime();
            _server = new CloudServerRun(new[]
                {
                    new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a", "t-b" }, Friends = { "acc-2" } },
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
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheLogOnPageTakesTheTypedAccountAndPasswordAndShowsTheRefusal()
        {
            // Sentinel values: if the callback never finishes, the asserts see None and -1 and
            // fail.
            var refused = LoginPageViewModel.LoginProccessStatus.None;
            var closed = 0;
            var closedOnRefusal = -1;
            using (var doctor = new CloudClientRun(_server, "doctor", "secret", onLogOnPage: async page =>
            {
                // Counts close requests, to tell whether the refusal closed the page.
                page.ClosedRequest += (s, e) => closed++;
                page.AccountName = "doctor";
                page.Password = "wrong";
                page.LoginCommand.Execute(null);
                while (page.IsBusy) await Task.Delay(10);
                refused = page.Status;
                // Snapshot at refusal time; the later count of 1 then comes from the client's own
                // successful log-on.
                closedOnRefusal = closed;
            }))
            {
                Assert.Equal(LoginPageViewModel.LoginProccessStatus.InvalidateAccountOrPassword, refused);
                Assert.Equal(0, closedOnRefusal);
                doctor.Ui(() =>
                {
                    // After the callback, the client's own log-on with "secret" ran on this same
                    // page, set LoginSuccess and closed it once.
                    Assert.Equal(LoginPageViewModel.LoginProccessStatus.LoginSuccess, ((LoginPageViewModel)doctor.Shown[typeof(ILoginPageViewModel)]).Status);
                    Assert.Equal(1, closed);
                });
                // The client manager now holds acc-1, the doctor's id.
                Assert.Equal("acc-1", AppManager.Instance.GetManager<IvCloudClientManager>().Account.AccountId);
            }
        }

        [Fact]
        public void ThePasswordIsRecoveredWithTheCodeSentToTheAccountsEmail()
        {
            var statuses = new List<string>();
            // The log-on view's link opens RecoverPasswordWindow, which makes its page so; the new password then logs on.
            using (new CloudClientRun(_server, "nurse", "new-pass", onLogOnPage: async page =>
            {
                // The page is built directly, with the account name and the email the server has
                // for it.
                var recover = new RecoverPasswordPageViewModel { AccountName = "nurse", RegistInfo = "nurse@example.org" };
                // Runs a command, then polls up to 500 times at 10 ms (about 5 s) for
                // RecoverStatus to change, and records whatever it is then; on a timeout the old
                // status is recorded and the final assert fails.
                async Task Run(ButtonCommand command)
                {
                    var before = recover.RecoverStatus;
                    command.Execute(null);
                    for (var i = 0; recover.RecoverStatus == before && i < 500; i++) await Task.Delay(10);
                    statuses.Add(recover.RecoverStatus);
                }

                await Run(recover.SendVerifyCommand);
                // The code is read from the verifycodes.json file in the server's folder, under
                // the account's email.
                var code = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(_server.Folder, "verifycodes.json")))["nurse@example.org"];
                recover.Password = recover.ConfirmPassword = "new-pass";
                // Prefixing "x" makes the code wrong, which should give VerifyResetCodeFail before
                // the right code is tried.
                recover.VerifyCode = "x" + code;
                await Run(recover.SubmitCommand);
                recover.VerifyCode = code;
                await Run(recover.SubmitCommand);
            }))
            {
                // Exactly these three statuses, in this order: sent, wrong code refused, reset.
                Assert.Equal(new[] { nameof(RecoverPasswordStatus.SendVerifyCode), nameof(RecoverPasswordStatus.VerifyResetCodeFail), nameof(RecoverPasswordStatus.Success) }, statuses);
            }
        }

        [Fact]
        public void AnImageSharedWithAFriendReachesHimAsAnImageMessageOfItsFile()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                // A bare manager for the nurse, disposed in finally even when an assert throws.
                var nurse = new ClientManager();
                try
                {
                    Assert.Equal(LoginStatus.Success, nurse.Login("nurse", "pass", LoginSource.PersonalComputer));
                    var arrived = new BlockingCollection<IChatMessage>();
                    // Arrivals are pushed into a BlockingCollection so the test thread can wait on
                    // them with a timeout.
                    nurse.MessageCenter.ChatMessagesArrived += (s, e) => { foreach (var m in e) arrived.Add(m); };
                    // The page gets this token URL-encoded, and the nurse's message must carry it
                    // decoded as both image and preview token.
                    var token = "127.0.0.1:" + _server.Server.Port + "/f-1";
                    ShareLorvizoPageViewModel page = null;
                    // The share page builds its address list from contacts, so it waits for them
                    // to load.
                    Assert.True(doctor.Until(() => AppManager.Instance.GetManager<IContactsManager>().ContactsAddresses.Any()));

                    doctor.Ui(() =>
                    {
                        page = new ShareLorvizoPageViewModel(ShareType.Image, System.Net.WebUtility.UrlEncode(token));
                        ((UserAddressViewModel)page.Addresses.Single()).Checked = true;
                        page.SendShareCommand.Execute(null);
                    });

                    // Waits up to 10 s for the first chat message to arrive.
                    Assert.True(arrived.TryTake(out var message, 10000));
                    var image = Assert.IsType<ImageMessage>(message);
                    Assert.Equal(token, image.ImageToken);
                    Assert.Equal(token, image.PreviewImageToken);
                }
                finally
                {
                    nurse.Dispose();
                }
            }
        }

        [Fact]
        public void TheRecordsFiltersDatesAndOrganizationsReachTheServersSearch()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                // Waits for all three records and the org-b option, so the filter below has
                // something to remove.
                Assert.True(doctor.Until(() => records.ExamRecords.Count == 3 && records.Filter.OrganizationOptions.Any(o => o.Description == "org-b")));

                // Picked in the filter view: the last two days, organization org-b unchecked; then its Search button.
                doctor.Ui(() =>
                {
                    // The range from two days ago to today drops r3 (three days ago); unchecking
                    // org-b drops r2 (terminal t-b), leaving only r1.
                    records.Filter.StartTime = DateTime.Today.AddDays(-2);
                    records.Filter.EndTime = DateTime.Today;
                    records.Filter.OrganizationOptions.Single(o => o.Description == "org-b").IsSelected = false;
                    records.Filter.OnExecuteSearch();
                });

                // Polls until the listed ids are exactly ["r1"].
                Assert.True(doctor.Until(() => records.ExamRecords.Select(r => r.ExamRecord.Id).SequenceEqual(new[] { "r1" })));
            }
        }
    }
}
