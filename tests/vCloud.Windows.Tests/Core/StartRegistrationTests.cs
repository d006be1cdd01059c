using System;
using System.IO;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The start's AppManager.Initialize, on the settings the client ships, registers the common managers the client's
    /// pages ask for (App's own registrations run in App.OnStartup, a WPF Application, and cannot load here).
    /// </summary>
    public class StartRegistrationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InitializeRegistersEveryCommonManagerTheClientAsksFor()
        {
            Directory.CreateDirectory(_folder);
            var platform = new InterfaceDouble<IPlatformManager>().Answer("VCloudFolder", _folder).Answer("TermsFolder", _folder)
                .Answer("RootFolderPath", _folder).Answer("SettingHelper", new global::vCloud.Windows.Helpers.SettingFileHelper()).Object;

            AppManager.Instance.Start();
            AppManager.Instance.Initialize(platform);

            var app = AppManager.Instance;
            Assert.Same(platform, app.GetManager<IPlatformManager>());
            Assert.NotNull(app.GetManager<ILoginManager>());
            Assert.NotNull(app.GetManager<ILocalDataManager>());
            Assert.NotNull(app.GetManager<ISystemManager>());
            Assert.NotNull(app.GetManager<IUIManager>());
            Assert.NotNull(app.GetManager<IvCloudClientManager>());
            Assert.NotNull(app.GetManager<IAccountManager>());
            Assert.NotNull(app.GetManager<IRegisterAccountManager>());
            Assert.NotNull(app.GetManager<IMessageManager>());
            Assert.NotNull(app.GetManager<IGroupManager>());
            Assert.NotNull(app.GetManager<IContactsManager>());
            Assert.NotNull(app.GetManager<ILiveUSManager>());
            Assert.NotNull(app.GetManager<IScreenStatusManager>());
            Assert.NotNull(app.GetManager<IExamRecordManager>());
            Assert.NotNull(app.GetManager<IExamDataManager>());
            Assert.NotNull(app.GetManager<IDisplayChannelManager>());
            Assert.NotNull(app.GetManager<ILocalExamImageManager>());
            Assert.NotNull(app.GetManager<IReportManager>());
            Assert.NotNull(app.GetManager<IReportTemplateManager>());
            Assert.NotNull(app.GetManager<IDiagnosisTermManager>());
            Assert.NotNull(app.GetManager<ITrainingManager>());
            Assert.NotNull(app.GetManager<ITeachingManager>());
            Assert.NotNull(app.GetManager<IWorkOrderManager>());
            Assert.NotNull(app.GetManager<IDrawManager>());
            // App.OnStartup then follows these two settings.
            Assert.NotNull(app.GetManager<ISystemManager>().GetParameter<EnumStringParameter>("Language"));
            Assert.NotNull(app.GetManager<ISystemManager>().GetParameter<EnumStorageDiskParametrer>("StorageDisks"));
        }
    }
}
