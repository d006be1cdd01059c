using System;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log-on view asks the client configuration whether the log-on was the account's first on this client
    /// (a carotid system or all-in-one then has the password changed): only an account with no stored profile is.
    /// </summary>
    public class FirstLoginTests : IDisposable
    {
        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void OnlyTheFirstLogOnOfAnAccountIsTheFirstLogin()
        {
            AppManager.Instance.Clear();
            var profiles = new AccountProfileConfig();
            var accountId = "a1";
            var account = new InterfaceDouble<IAccount>().Answer("AccountId", args => accountId).Object;
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>()
                .Answer("Login", LoginStatus.Success).Answer("Account", account).Object);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new InterfaceDouble<ILocalDataManager>()
                .Answer("AccountProfileConfig", profiles).Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Object);
            AppManager.Instance.RegisterManager<IAccountManager>(new InterfaceDouble<IAccountManager>().Object);
            var login = new LoginManager();
            AppManager.Instance.RegisterManager<ILoginManager>(login);
            var configuration = new ClientConfigurationManager(AppDomain.CurrentDomain.BaseDirectory);

            login.LoginAsync(1, "doctor", "secret1", LoginSource.PersonalComputer).Wait();
            Assert.True(configuration.IsFirstLogin);

            login.LoginAsync(1, "doctor", "secret1", LoginSource.PersonalComputer).Wait();
            Assert.False(configuration.IsFirstLogin);

            accountId = "a2";
            login.LoginAsync(1, "nurse", "secret2", LoginSource.PersonalComputer).Wait();
            Assert.True(configuration.IsFirstLogin);
        }
    }
}
