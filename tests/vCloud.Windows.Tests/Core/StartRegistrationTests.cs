using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The start's AppManager.Initialize, on the settings the client ships, registers the common managers the client's
    /// pages ask for, and the client's PlatformManager hands each start step on to App: the page creators once the UI
    /// manager is there (App's RegistPageCreators asks for it first), the plugin creators after the last manager. App's
    /// own steps (App.OnStartup's methods, in a WPF Application, making WPF windows) cannot load here, so each step
    /// only notes when it runs.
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
        public void InitializeRegistersEveryCommonManagerAndHandsTheStartStepsOnInOrder()
        {
            Directory.CreateDirectory(_folder);
            var steps = new List<string>();
            Action step(string name) => () => steps.Add(name);
            var platform = new PlatformManager(step("common"), step("splash"), step("themes"), _folder,
                () => { AppManager.Instance.GetManager<IDrawManager>(); steps.Add("plugins"); },
                () => { AppManager.Instance.GetManager<IUIManager>(); steps.Add("pages"); },
                null, null, null, null, null, null, null, step("restart"), null);

            AppManager.Instance.Start();
            AppManager.Instance.Initialize(platform);

            var app = AppManager.Instance;
            Assert.Equal(new[] { "common", "themes", "splash", "pages", "plugins" }, steps);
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
