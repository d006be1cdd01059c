using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The carotid build's data settings, as App registers vCarotidLicenseRegistManager: backup and restore of the
    /// local server's data are offered only to an account with the server management permission.
    /// </summary>
    public class LicenseRegistTests : IDisposable
    {
        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void BackupAndRestoreAreOfferedOnlyWithTheServerManagementPermission(bool permission, int options)
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("IsCarotidOem", true).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<IClientConfigurationManager>(new InterfaceDouble<IClientConfigurationManager>()
                .Answer("HasServerManagementPermission", permission).Object);
            var group = new SettingOptionGroupViewModel();

            new vCarotidLicenseRegistManager().LoadDataSettings(group);

            Assert.Equal(options, group.SettingOptions.Count);
            Assert.All(group.SettingOptions, o => Assert.IsAssignableFrom<ControlOptionViewModel>(o));
        }
    }
}
