using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using vCloud.Server;
using Xunit;
using Account = vCloud.Server.Account;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The client's registration and exam records as it runs them (Common/CloudClientRun) on the cloud server stand-in.
    /// The server holds doctor/secret (acc-1, three terminals); 25 exam records, r1 an hour old … r25 25 hours old,
    /// odd ones at org-a, even ones at org-b, all on terminals described term-2 but r4 on term-1.
    /// </summary>
    public class CloudClientTests : IDisposable
    {
        private readonly CloudServerRun _server;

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
                    new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a", "t-b", "t-1" } }
                }, terminals,
                Enumerable.Range(1, 25).Select(i => new Record
                {
                    Id = "r" + i, CreateTime = DateTime.UtcNow.AddHours(-i), TerminalId = i == 4 ? "t-1" : i % 2 == 1 ? "t-a" : "t-b",
                    PatientId = "p" + i, FirstName = "r" + i, LastName = "Lee", ExamId = "e" + i, AccessionNumber = "n" + i
                }));
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// The register window (RegisterAccountWindow over RegisterAccountPageViewModel, opened from the log-on window;
        /// here on the client's connection while doctor is on, which its path does not read): the e-mail tab sends the
        /// code, the form is filled with it and submitted; the next start logs the new account on.
        /// </summary>
        [Fact]
        public void ARegisteredAccountLogsOnWithTheCodeSentToItsEmail()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                RegisterAccountPageViewModel register = null;
                EmailRegisterViewModel email = null;
                doctor.Ui(() =>
                {
                    register = new RegisterAccountPageViewModel();
                    email = (EmailRegisterViewModel)register.RegisterTabItems.Single();
                    email.EmailAddress = "intern@example.org";
                    email.SendVerifyCommand.Execute(null);
                });
                Assert.True(doctor.Until(() => email.RegistStatus == nameof(RegistAccountStatus.SendEmailSuccess)));
                doctor.Ui(() =>
                {
                    email.VerifyCode = _server.Server.Data.VerifyCodes["intern@example.org"];
                    email.AccountName = "intern";
                    email.Password = email.ConfirmPassword = "pw1234";
                    register.SubmitCommand.Execute(null);
                });
                Assert.True(doctor.Until(() => email.RegistStatus == nameof(RegistAccountStatus.RegistSuccessful)));
            }

            using (new CloudClientRun(_server, "intern", "pw1234"))
            {
            }
        }

        /// <summary>
        /// With the connection dropped as a replaced session or a changed password drops it (SetLeafNull), sending a
        /// register code, registering, checking a recovery code and setting a password answer as failed.
        /// </summary>
        [Fact]
        public void WithoutAConnectionRegisteringAndRecoveringAnswerFailed()
        {
            using (new CloudClientRun(_server, "doctor", "secret"))
            {
                var client = AppManager.Instance.GetManager<IvCloudClientManager>();
                client.SetLeafNull();

                Assert.Equal(RegistAccountStatus.RegistFail, client.SendVerifyCode("intern@example.org", RegistInfoCategory.FromEmail, "English"));
                Assert.Equal(RegistAccountStatus.RegistFail, client.RegistAccount("intern@example.org", "1234", "intern", "pw1234", RegistInfoCategory.FromEmail));
                Assert.Equal(RegistAccountStatus.RegistFail, client.CheckVerifyCode("doctor", "1234", "doctor@example.org", RegistInfoCategory.FromEmail));
                Assert.False(client.ChangeUserPassword("doctor", "pw1234"));
            }
        }

        /// <summary>
        /// The records page lists the server's latest records and keeps them; with the connection gone, its filter (the
        /// last six and a half hours, then also a patient's id in the search box) is answered from the local store.
        /// </summary>
        [Fact]
        public void WithoutTheServerExamRecordsComeFromTheLocalStoreByTheFilter()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                Assert.True(doctor.Until(() => records.ExamRecords.Count == 20));
                AppManager.Instance.GetManager<IvCloudClientManager>().SetLeafNull();

                doctor.Ui(() =>
                {
                    records.Filter.StartTime = DateTime.Now.AddHours(-6.5);
                    records.Filter.OnExecuteSearch();
                });
                Assert.True(doctor.Until(() => records.ExamRecords.Select(r => r.ExamRecord.Id).OrderBy(id => id).SequenceEqual(new[] { "r1", "r2", "r3", "r4", "r5", "r6" })));
                doctor.Ui(() =>
                {
                    records.SearchText = "p1";
                    records.Filter.OnExecuteSearch();
                });
                Assert.True(doctor.Until(() => records.ExamRecords.Select(r => r.ExamRecord.Id).SequenceEqual(new[] { "r1" })));
            }
        }
    }
}
