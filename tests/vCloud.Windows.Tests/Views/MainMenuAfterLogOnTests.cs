using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The client as App starts it (AppManager.Initialize over the PlatformManager with App's registrations that make no
    /// window), pointed at the cloud server stand-in by its Port setting, makes the main page as MainWindow does: the
    /// log-on page is shown and, once the right log-on closes it, the main page is visible, its menu lists the account's
    /// features and its first entry's page is shown. App's page creators make WPF windows, which can't load here: the
    /// log-on window and the Live page are stood in for.
    /// </summary>
    public class MainMenuAfterLogOnTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[]
        {
            new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Training", "Live" } }
        });
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mainmenu-" + Guid.NewGuid().ToString("N"));
        private MainPageViewModel _main;

        public void Dispose()
        {
            _main?.Dispose();
            ClientPluginContainer.ClearCache();
            ClientPluginContainer.Dispose();
            ((LocalDataManager)AppManager.Instance.GetManager<ILocalDataManager>()).ClearCache();
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ARightLogOnShowsTheMainPageWithTheAccountsFeaturesAsItsMenu()
        {
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            PlatformManager platform = null;
            platform = new PlatformManager(AppRegistrations.RegisterClientConfiguration, () => { }, () => { }, _folder,
                () => AppRegistrations.RegisterPluginCreators(platform), () => { }, dispatcher, new DbHelper(), null, null, null, null, null, () => { }, null);
            AppManager.Instance.Start();
            AppManager.Instance.Initialize(platform);
            AppManager.Instance.GetManager<ISystemManager>().GetParameter<IntParameter>("Port").Value = _server.Server.Port;
            AppManager.Instance.GetManager<IvCloudClientManager>().ResetClientLeafWithLock();
            var logOnWindow = new Page(true);
            var livePage = new Page(false);
            AppManager.Instance.GetManager<IUIManager>().RegisterPageCreator<ILoginPageViewModel>(() => logOnWindow);
            AppManager.Instance.GetManager<IUIManager>().RegisterPageCreator<ITerminalsPageViewModel>(() => livePage);

            _main = new MainPageViewModel(LoginSource.Manual);
            var logOn = (LoginPageViewModel)logOnWindow.ViewModel;
            logOn.AccountName = "doctor";
            logOn.Password = "secret";
            logOn.LoginCommand.Execute(null);

            Assert.Same(livePage.Shown.Task, await Task.WhenAny(livePage.Shown.Task, Task.Delay(10000)));
            Assert.True(_main.IsVisible);
            Assert.Equal(new[] { "Live", "Training" }, _main.MainMenuItems.Select(m => m.PluginType.ToString()));
            Assert.Same(_main.MainMenuItems[0], await livePage.Shown.Task);
        }

        /// <summary>
        /// Stands in for a client window (WPF): a show hands on its view model; a modal one's show ends when its page
        /// asks to close.
        /// </summary>
        private sealed class Page : IPage
        {
            private readonly bool _modal;
            private readonly TaskCompletionSource<bool> _closed = new TaskCompletionSource<bool>();
            private IPageViewModel _viewModel;

            public Page(bool modal)
            {
                _modal = modal;
            }

            public TaskCompletionSource<IPageViewModel> Shown { get; } = new TaskCompletionSource<IPageViewModel>();

            public IPageViewModel ViewModel
            {
                get { return _viewModel; }
                set { _viewModel = value; _viewModel.ClosedRequest += (s, e) => _closed.TrySetResult(true); }
            }

            public Task ShowPageAsync()
            {
                Shown.TrySetResult(ViewModel);
                return _modal ? _closed.Task : Task.CompletedTask;
            }

            public void ShowPage() => throw new NotSupportedException();

            public void SetOnwer(IPage onwer)
            {
            }
        }
    }
}
