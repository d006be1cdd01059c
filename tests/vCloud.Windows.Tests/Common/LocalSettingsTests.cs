using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The client's settings and local store as AppManager joins them at start: the platform, the
    /// local data manager, then the system manager reading Setting.conf.
    /// </summary>
    public class LocalSettingsTests : IDisposable
    {
        private readonly TestPlatform _platform = new TestPlatform();

        public LocalSettingsTests()
        {
            Directory.CreateDirectory(_platform.VCloudFolder);
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(_platform);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new LocalDataManager());
            AppManager.Instance.RegisterManager<ISystemManager>(new SystemManager());
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_platform.VCloudFolder, true);
        }

        [Fact]
        public void ServerSettingIsSplitIntoHostAndPort()
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            Assert.Equal("127.0.0.1", systemManager.ServerAddress);
            Assert.Equal(9100, systemManager.Port);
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

        /// <summary>
        /// The host program's platform: its folders under the temp folder and its Setting.conf.
        /// </summary>
        private class TestPlatform : IPlatformManager, ISettingHelper
        {
            public string VCloudFolder { get; } = Path.Combine(Path.GetTempPath(), "vcloud-" + Guid.NewGuid().ToString("N"));

            public ISetting Read()
            {
                return new SectionParameters
                {
                    Id = "Setting.conf",
                    Sections = SerializableParameterStruct.AnalysisSettingInfo("{\"ConnectInfo\":{\"Server\":\"127.0.0.1:9100\"}}")
                };
            }

            public ISettingHelper SettingHelper => this;
            public OSType OSType => OSType.Windows;
            public LoginSource LoginSource => LoginSource.PC;
            public string AccountIdFolder { get; set; }
            public string ImageResourceFolder => VCloudFolder;
            public string RootFolderPath => VCloudFolder;
            public string TermsFolder => VCloudFolder;
            public string FontFolder => VCloudFolder;
            public string UserDefinedXmlTermsFolder => VCloudFolder;
            public string DefaultReportTemplatePath { get; set; }
            public string DefaultReportTemplateFolder { get; set; }
            public bool LockScreenBright { set { } }
            public float Scale => 1;
            public IMainDispatcher MainDispatcher => null;
            public IInteligentAudioManager InteligentAudioManager => null;
            public IDbHelper DbHelper => null;
            public IImageHelper ImageHelper => null;
            public IUserSettingHelper UserCommonSettingHelper => null;
            public IContactsHelper ContactsHelper => null;
            public IDialogHelper DialogHelper => null;
            public IKeyboardHelper KeyboardHelper => null;
            public IQrCodeImageCreator QrCodeImageCreator => null;
            public IPushHelper PushHelper => null;
            public ILivePlayManager LivePlayManager => null;
            public void InitializeCommon() { }
            public void ShowSplashWindow() { }
            public void LoadThemesResources() { }
            public void RegisterPluginCreators() { }
            public void RegisterPageCreators() { }
            public byte[] GetSystemIcon(SystemIcon systemIcon) => null;
            public IEnumerable<string> GetStorageDisk() => new string[0];
            public void ApplicationShutdown() { }
            public void ApplicationMoveToBackground() { }
            public void ApplicationRestart() { }
            public global::vCloud.Windows.Utilities.IDeviceManager DeviceManager => null;
            public bool IsCarotidOem => false;
            public void Dispose() { }
        }
    }
}
