using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.ReportGenerator;
using vCloud.Windows.Common;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;
using vCloud.Windows.Tests.Displayers;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The cloud client as App starts it (AppManager.Initialize on the client's PlatformManager with App's registrations
    /// and helpers, its shipped settings, over a new data folder, its log there), its server setting pointed at the server stand-in as
    /// the server setting does, and its main page logged on through the log-on page as the account given. No window
    /// opens here: a page shown is kept under its page key (Shown); the log-on page's show types the account and logs on
    /// and ends as the page closes. What runs on the UI thread there runs here under one lock (Ui).
    /// </summary>
    internal sealed class CloudClientRun : IDisposable
    {
        private readonly string _folder;
        private readonly bool _keepFolder;
        private readonly object _ui = new object();
        private readonly SynchronizationContext _context;

        public Dictionary<Type, IPageViewModel> Shown { get; } = new Dictionary<Type, IPageViewModel>();

        public MainPageViewModel MainPage { get; private set; }

        /// <summary>
        /// The hint messages shown, in order.
        /// </summary>
        public ConcurrentQueue<string> Hints { get; } = new ConcurrentQueue<string>();

        /// <param name="folder">The client's data folder as a client started before left it (kept then), or null
        /// for a new one, deleted as the client goes.</param>
        /// <param name="onLogOnPage">What the user does on the log-on page before the account given logs on, or null.</param>
        public CloudClientRun(CloudServerRun server, string account, string password, string folder = null, Func<LoginPageViewModel, Task> onLogOnPage = null)
        {
            _folder = folder ?? Path.Combine(Path.GetTempPath(), "vcloud-run-" + Guid.NewGuid().ToString("N"));
            _keepFolder = folder != null;
            Directory.CreateDirectory(_folder);
            // App's constructor: the common folder and a log engine, which writes the client's logs there.
            CommonInitializer.Initialize(Path.Combine(_folder, AppManager.FlyinsonoFolderName));
            _context = new UiContext(this);
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { Ui((Action)args[0]); return null; }).Object;
            PlatformManager platform = null;
            platform = new PlatformManager(AppRegistrations.RegisterClientConfiguration, () => { }, () => { }, _folder,
                () => AppRegistrations.RegisterPluginCreators(platform), RegisterPages, dispatcher, new DbHelper(), new ImageHelper(),
                new QrCodeImageCreator(), new PushHelper(), new MediaPlayer(), new LivePlayerManager(), () => { }, new ReportPreviewImagesGenerater());
            AppManager.Instance.Start();
            AppManager.Instance.Initialize(platform);
            var serverConfig = new ServerConfig(AppManager.Instance.GetManager<ISystemManager>());
            serverConfig.AddServerAddress("127.0.0.1:" + server.Server.Port);
            serverConfig.DedaultServerUrl = serverConfig.ServerUrls.Last();
            AppManager.Instance.GetManager<IvCloudClientManager>().ResetClientLeafWithLock();

            Page<ILoginPageViewModel>(async page =>
            {
                var login = (LoginPageViewModel)page;
                if (onLogOnPage != null) await onLogOnPage(login);
                var closed = new TaskCompletionSource<bool>();
                login.ClosedRequest += (s, e) => closed.TrySetResult(true);
                login.AccountName = account;
                login.Password = password;
                login.LoginCommand.Execute(null);
                await Task.WhenAny(closed.Task, Task.Delay(10000));
            });
            Ui(() => MainPage = new MainPageViewModel(LoginSource.PersonalComputer));
            var accounts = AppManager.Instance.GetManager<IAccountManager>();
            if (!SpinWait.SpinUntil(() => accounts.CurrentAccountDetail?.Name == account, 10000))
            {
                throw new TimeoutException($"{account} is not logged on.");
            }
        }

        /// <summary>
        /// Runs the action as the client's one UI thread would (what the client hands its main dispatcher runs so too):
        /// under one lock, with a context that runs under it again what the action awaits.
        /// </summary>
        public void Ui(Action action)
        {
            var context = SynchronizationContext.Current;
            lock (_ui)
            {
                SynchronizationContext.SetSynchronizationContext(_context);
                try
                {
                    action();
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }
        }

        /// <summary>
        /// Whether the condition, read as on the UI thread, holds within 10 s.
        /// </summary>
        public bool Until(Func<bool> condition)
        {
            var holds = false;
            return SpinWait.SpinUntil(() => { Ui(() => holds = condition()); return holds; }, 10000);
        }

        /// <summary>
        /// The page shown under the key T once it is (within 10 s), or null.
        /// </summary>
        public TPage WaitShown<T, TPage>() where T : IPageViewModel where TPage : class
        {
            TPage page = null;
            Until(() => (page = Shown.TryGetValue(typeof(T), out var p) ? p as TPage : null) != null);
            return page;
        }

        /// <summary>
        /// The client goes as App lets it go (its managers, then the plugins); the plugins made go with it.
        /// </summary>
        public void Dispose()
        {
            MainPage.Dispose();
            ClientPluginContainer.ClearCache();
            AppManager.Instance.DisposeAllManagers();
            ClientPluginContainer.Dispose();
            AppManager.Instance.Start();
            try
            {
                if (!_keepFolder) Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
                // The account's database may still be closing.
            }
        }

        private void RegisterPages()
        {
            var ui = AppManager.Instance.GetManager<IUIManager>();
            ui.RegisterHintMessageIndicatorCreator(() => new InterfaceDouble<IHintMessageIndicator>().Answer("Show", args => { Hints.Enqueue((string)args[0]); return null; }).Object);
            Page<IContactProfilePageViewModel>(null);
            Page<IChatTablePageViewModel>(null);
            Page<IAddFriendsPageViewModel>(null);
            Page<IAddGroupMemberPageViewModel>(null);
            Page<IDeleteGroupMemberPageViewModel>(null);
            Page<IGroupInfoPageViewModel>(null);
            Page<ITeachingPageViewModel>(null);
            Page<IUsCoursePageViewModel>(null);
            Page<ITerminalsPageViewModel>(null);
            Page<ITerminalVideoPageViewModel>(null);
            Page<IShareTerminalsPageViewModel>(null);
            Page<ILiveUsCoursePageViewModel>(null);
            Page<IStudentLiveCoursePageViewModel>(null);
            Page<IAlsarenDisplayPageViewModel>(null);
            Page<ILorvizoPageViewModel>(null);
            Page<IReportEditorPageViewModel>(null);
            Page<IShareExamRecordToFriendsPageViewModel>(null);
            Page<IShareExamRecordPageViewModel>(null);
            Page<IReportsListViewModel>(null);
            Page<ICarotidDisplayPageViewModel>(null);
            Page<ITermsViewViewModel>(null);
            Page<ITermItemEditorWindowViewModel>(null);
            Page<IReportQrCodePageViewModel>(null);
            Page<IAlterPasswordPageViewModel>(null);
            Page<IAlterTerminalImageViewModel>(null);
            Page<IGalleryPageViewModel>(null);
            Page<IPreviewTerminalCoverPageViewModel>(null);
            // A modal window (as AutoFinishRecordSettingWindow): its show returns as the page closes.
            Page<IAutoFinishRecordSettingViewModel>(page =>
            {
                var closed = new TaskCompletionSource<bool>();
                ((BasePageViewModel)page).ClosedRequest += (s, e) => closed.TrySetResult(true);
                return closed.Task;
            });
        }

        private void Page<T>(Func<IPageViewModel, Task> show) where T : IPageViewModel
        {
            AppManager.Instance.GetManager<IUIManager>().RegisterPageCreator<T>(() => new ShownPage(page =>
            {
                Ui(() => Shown[typeof(T)] = page);
                return show?.Invoke(page) ?? Task.CompletedTask;
            }));
        }

        /// <summary>
        /// The UI thread's context: what is awaited there goes on under the UI lock.
        /// </summary>
        private sealed class UiContext : SynchronizationContext
        {
            private readonly CloudClientRun _run;
            private readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();

            public UiContext(CloudClientRun run)
            {
                _run = run;
            }

            /// <summary>
            /// In the order posted, as the UI thread's queue runs them.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                _posted.Enqueue(() => d(state));
                ThreadPool.QueueUserWorkItem(_ => _run.Ui(() => { if (_posted.TryDequeue(out var next)) next(); }));
            }

            public override void Send(SendOrPostCallback d, object state) => _run.Ui(() => d(state));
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
