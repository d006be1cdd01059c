using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Tests.Displayers;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The cloud client as App starts it (AppManager.Initialize on the client's PlatformManager, its shipped settings,
    /// over a new data folder), its server setting pointed at the server stand-in as the server setting does, and its
    /// main page logged on through the log-on page as the account given. No window opens here: a page shown is kept
    /// under its page key (Shown); the log-on page's show types the account and logs on and ends as the page closes.
    /// </summary>
    internal sealed class CloudClientRun : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "vcloud-client-" + Guid.NewGuid().ToString("N"));

        public Dictionary<Type, IPageViewModel> Shown { get; } = new Dictionary<Type, IPageViewModel>();

        public MainPageViewModel MainPage { get; }

        public CloudClientRun(CloudServerRun server, string account, string password)
        {
            Directory.CreateDirectory(_folder);
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.Start();
            AppManager.Instance.Initialize(new PlatformManager(() => { }, () => { }, () => { }, _folder, () => { }, RegisterPages, dispatcher,
                new DbHelper(), new ImageHelper(), new QrCodeImageCreator(), null, null, null, () => { }, null));
            var serverConfig = new ServerConfig(AppManager.Instance.GetManager<ISystemManager>());
            serverConfig.AddServerAddress("127.0.0.1:" + server.Server.Port);
            serverConfig.DedaultServerUrl = serverConfig.ServerUrls.Last();
            AppManager.Instance.GetManager<IvCloudClientManager>().ResetClientLeafWithLock();

            Page<ILoginPageViewModel>(async page =>
            {
                var login = (LoginPageViewModel)page;
                var closed = new TaskCompletionSource<bool>();
                login.ClosedRequest += (s, e) => closed.TrySetResult(true);
                login.AccountName = account;
                login.Password = password;
                login.LoginCommand.Execute(null);
                await Task.WhenAny(closed.Task, Task.Delay(10000));
            });
            MainPage = new MainPageViewModel(LoginSource.PersonalComputer);
            var accounts = AppManager.Instance.GetManager<IAccountManager>();
            if (!SpinWait.SpinUntil(() => accounts.CurrentAccountDetail?.Name == account, 10000))
            {
                throw new TimeoutException($"{account} is not logged on.");
            }
        }

        /// <summary>
        /// The page shown under the key T once it is (within 10 s), or null.
        /// </summary>
        public TPage WaitShown<T, TPage>() where T : IPageViewModel where TPage : class
        {
            TPage page = null;
            SpinWait.SpinUntil(() => { lock (Shown) return (page = Shown.TryGetValue(typeof(T), out var p) ? p as TPage : null) != null; }, 10000);
            return page;
        }

        public void Dispose()
        {
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
                // The account's database may still be closing.
            }
        }

        private void RegisterPages()
        {
            var ui = AppManager.Instance.GetManager<IUIManager>();
            ui.RegisterHintMessageIndicatorCreator(() => new InterfaceDouble<IHintMessageIndicator>().Object);
            Page<IContactProfilePageViewModel>(null);
            Page<IChatTablePageViewModel>(null);
            Page<IAddFriendsPageViewModel>(null);
            Page<ITrainingPageViewModel>(null);
            Page<ICourseDetailPageViewModel>(null);
            Page<ITeachingPageViewModel>(null);
            Page<IChooseTerminalPageViewModel>(null);
        }

        private void Page<T>(Func<IPageViewModel, Task> show) where T : IPageViewModel
        {
            AppManager.Instance.GetManager<IUIManager>().RegisterPageCreator<T>(() => new ShownPage(page =>
            {
                lock (Shown) Shown[typeof(T)] = page;
                return show?.Invoke(page) ?? Task.CompletedTask;
            }));
        }

        private sealed class ShownPage : IPage
        {
            private readonly Func<IPageViewModel, Task> _show;

            public ShownPage(Func<IPageViewModel, Task> show)
            {
                _show = show;
            }

            public IPageViewModel ViewModel { get; set; }

            public Task ShowPageAsync() => _show(ViewModel);

            public void ShowPage() => _show(ViewModel);

            public void SetOnwer(IPage onwer)
            {
            }
        }
    }
}
