using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log-on view asks the client configuration whether the log-on was the account's first on this client
    /// (a carotid system or all-in-one then has the password changed): the client started again on its data folder
    /// (Common/CloudClientRun, on the cloud server stand-in), only an account with no stored profile there is.
    /// </summary>
    public class FirstLoginTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-1", Name = "doctor", Password = "secret" },
            new Account { Id = "acc-2", Name = "nurse", Password = "pass" }
        });
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-first-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void OnlyTheFirstLogOnOfAnAccountIsTheFirstLogin()
        {
            Assert.True(FirstLogin("doctor", "secret"));
            Assert.False(FirstLogin("doctor", "secret"));
            Assert.True(FirstLogin("nurse", "pass"));
        }

        private bool FirstLogin(string account, string password)
        {
            using (var client = new CloudClientRun(_server, account, password, _folder))
            {
                var first = false;
                client.Ui(() => first = AppManager.Instance.GetManager<IClientConfigurationManager>().IsFirstLogin);
                return first;
            }
        }
    }
}
