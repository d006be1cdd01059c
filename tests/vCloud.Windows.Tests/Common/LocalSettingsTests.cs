using System;
using System.IO;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The client's settings and local store as AppManager joins them at start: the platform, the
    /// local data manager, then the system manager reading the Setting.conf the client ships.
    /// </summary>
    public class LocalSettingsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));

        public LocalSettingsTests()
        {
            Directory.CreateDirectory(_folder);
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("SettingHelper", new SettingFileHelper()).Object);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager());
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager());
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ServerSettingIsSplitIntoHostAndPort()
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            Assert.Equal("127.0.0.1", systemManager.ServerAddress);
            Assert.Equal(8096, systemManager.Port);
            Assert.Null(systemManager.GetParameter<IParameter>("Server"));
        }

        [Fact]
        public void LoginProfileIsStoredAndReadBackByTheNextStart()
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var config = localDataManager.AccountProfileConfig;
            config.AddOrUpate(7, "acc-1", "drli", "pa55:word", true, false);
            localDataManager.Store(config);

            var profile = new LocalDataManager().ProfileOfLastLogin;
            Assert.Equal("acc-1", profile.AccountId);
            Assert.Equal("drli", profile.AccountName);
            Assert.Equal("pa55:word", profile.AccountPassord);
            Assert.True(profile.IsRememberPassword);
            Assert.False(profile.AutoLogin);
        }
    }
}
