using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The PC main window's menu (MainPageViewModel.MainMenuItems): an account with the Live feature gets the Live
    /// plugin App registers, listed as a menu item.
    /// </summary>
    public class LiveMenuTests : IDisposable
    {
        private EventHandler<CollectionChangedArgs<Feature>> _featuresChanged;

        public LiveMenuTests()
        {
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("LoginSource", LoginSource.PersonalComputer).Answer("MainDispatcher", dispatcher).Object);
            AppManager.Instance.RegisterManager<IAccountManager>(new InterfaceDouble<IAccountManager>()
                .Answer("add_FeatureCollectionChanged", args => { _featuresChanged = (EventHandler<CollectionChangedArgs<Feature>>)args[0]; return null; }).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<ILoginManager>(new InterfaceDouble<ILoginManager>().Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>().Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Object);
            AppManager.Instance.RegisterManager<ILiveUSManager>(new InterfaceDouble<ILiveUSManager>().Object);
        }

        public void Dispose()
        {
            ClientPluginContainer.Dispose();
            AppManager.Instance.Clear();
        }

        [Fact]
        public void TheLiveFeatureIsAMainMenuItem()
        {
            ClientPluginContainer.RegisterClientPluginCreator(PluginType.Live, () => new LiveTerminalPlugin());
            var main = new MainPageViewModel(LoginSource.PersonalComputer);

            _featuresChanged(null, new CollectionChangedArgs<Feature>(new Feature[0], new[] { new Feature("f-1", "Live") }));

            Assert.Equal(PluginType.Live, Assert.Single(main.MainMenuItems).PluginType);
        }
    }
}
