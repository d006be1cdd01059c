/*
 * Drives the main window after start-up: the constructor hooks account, client and plugin events
 * and then starts the login flow. From then on the menu, tool buttons and chat page follow
 * whichever plugins are available. OnPluginCollectionChanged is called first with every plugin
 * already available, and again whenever the plugin container changes. Account feature changes are
 * mapped to plugin types in OnFeatureCollectionChanged and handed to the container. After a login,
 * local data is loaded before the main page is shown and server data after it, and a relogin
 * reloads the server data. Changes to bound properties made from event handlers go through the
 * platform's main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.ReportTemplate.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// 主页面视图模型
    /// </summary>
    public class MainPageViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Each constant both creates a tool command and, when its plugin is removed, finds that
        /// command again by its Description, so the two uses must stay equal.
        /// </summary>
        private const string SystemSetting = "SystemSetting";
        private const string EntryEditor = "EntryEditor";
        private const string ReportTemplate = "ReportTemplate";

        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Set from the constructor argument and used only to decide which plugins become tool
        /// buttons or the chat page; the login flow reads LoginSource from the platform manager
        /// instead.
        /// </summary>
        private readonly LoginSource _loginSource;
        private readonly IAccountManager _accountManager;
        /// <summary>
        /// Maps account feature names to plugin types, compared case-sensitively; a feature whose
        /// name is not a key here never switches a plugin on or off.
        /// </summary>
        private readonly Dictionary<string, PluginType> _plugins;
        private string _userName;
        private byte[] _accountHeadIconSource;
        /// <summary>
        /// 显示个人中心命令
        /// </summary>
        public ICommand ShowPersonalCenterCommand { get; }

        /// <summary>
        /// Raised with a window's handle when that window is to be shown on the second screen.
        /// </summary>
        public event EventHandler<IntPtr> ShowSecondScreen;

        /// <summary>
        /// 用户头像
        /// </summary>
        public byte[] AccountHeadIconSource
        {
            get { return _accountHeadIconSource; }
            // Raises the change notification on every assignment, even when the same array is set
            // again.
            private set
            {
                _accountHeadIconSource = value;
                OnPropertyChanged(() => AccountHeadIconSource);
            }
        }

        /// <summary>
        /// 交流页面
        /// </summary>
        public ChatPageViewModel ChatPage { get; private set; }

        /// <summary>
        /// The front page's menu entry, while the front page plugin is available.
        /// </summary>
        internal FrontPageViewModel FrontPage => MainMenuItems.OfType<FrontPageViewModel>().FirstOrDefault();

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            private set
            {
                _userName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// 导航功能菜单项
        /// </summary>
        public ObservableCollection<IMainMenuItemViewModel> MainMenuItems { get; }

        /// <summary>
        /// 工具按钮集合
        /// </summary>
        public ObservableCollection<ImageCommand> ToolCommands { get; private set; }

        private string _connectionStatusDescription;

        /// <summary>
        /// 连接状态信息
        /// </summary>
        public string ConnectionStatusDescription
        {
            get { return _connectionStatusDescription; }
            set
            {
                // Notifies only on a real change, unlike UserName and AccountHeadIconSource, which
                // notify on every set.
                if (_connectionStatusDescription != value)
                {
                    _connectionStatusDescription = value;
                    OnPropertyChanged(() => ConnectionStatusDescription);
                }
            }
        }

        /// <summary>
        /// 初始化<see cref="MainPageViewModel"/>的新实例
        /// </summary>
        public MainPageViewModel(LoginSource loginSource = LoginSource.MobileDevice, string[] startArgs = null)
        {
            // ClearCache is always the first tool button; plugin-driven buttons are appended after
            // it.
            ToolCommands =
                new ObservableCollection<ImageCommand>
                {
                    new ImageCommand("ClearCache", OnExecuteClearCache, "ClearCache")
                };
            // Stays hidden until a personal-computer login sets IsVisible; the relogin and offline
            // handlers do nothing while it is false.
            IsVisible = false;
            MainMenuItems = new ObservableCollection<IMainMenuItemViewModel>();
            _plugins = new Dictionary<string, PluginType>
            {
                {"Community", PluginType.Community},
                {"Lorvizo", PluginType.Lorvizo},
                {"Live", PluginType.Live},
                {"WorkOrderStystem", PluginType.WorkOrderStystem},
                {"DiagnosisTerm", PluginType.DiagnosisTerm },
                {"Training", PluginType.Training }
            };
            _loginSource = loginSource;
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            // Handlers are attached before the login page is shown, so account details and feature
            // changes raised during that login already reach this view model.
            _accountManager.AccountDetailUpdated += OnAccountDetailUpdated;
            _accountManager.FeatureCollectionChanged += OnFeatureCollectionChanged;
            ClientPluginContainer.PluginCollectionChanged += OnPluginCollectionChanged;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            // ShowLoginPage is async void: it runs synchronously only up to its first await, after
            // which the constructor carries on while the login is still pending.
            ShowLoginPage(startArgs);
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _vCloudClientManager.AccountRelogining += OnConnectionOffLine;
            _vCloudClientManager.AccountRelogin += OnAccountRelogin;
            // Seeds the menu and tool buttons with the plugins loaded before the subscription,
            // treating all of them as added and none as removed.
            OnPluginCollectionChanged(null,
                new CollectionChangedArgs<IClientPlugin>(null, ClientPluginContainer.AvailablePlugins));
            ShowPersonalCenterCommand = new RelayCommand(OnShowPersonalCenterCommand);
        }

        /// <summary>
        /// Builds the confirmation text from the translated template, adding a bracketed list of
        /// the plugin data that will also be lost. With both Community and Lorvizo present the
        /// suffix is "(chat, lorvizo)"; with neither it is empty, so the template gets an empty
        /// argument.
        /// </summary>
        private void OnExecuteClearCache(object o1)
        {
            var content = TranslateHelper.Translate("DeleteLocalCache");
            var contentToAdd = string.Empty;
            if (ClientPluginContainer.AvailablePlugins.Any(x => x.Type == PluginType.Community))
            {
                contentToAdd = TranslateHelper.Translate("LocalChatMessage");
            }

            if (ClientPluginContainer.AvailablePlugins.Any(x => x.Type == PluginType.Lorvizo))
            {
                contentToAdd += string.IsNullOrEmpty(contentToAdd)
                    ? TranslateHelper.Translate("LorvizoCahche")
                    : $",{TranslateHelper.Translate("LorvizoCahche")}";
            }

            if (!string.IsNullOrEmpty(contentToAdd))
            {
                contentToAdd = $"({contentToAdd})";
            }

            if (_uiManager.ShowMessageBox("Warning", string.Format(content, contentToAdd),
                    MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
            {
                // The cache is cleared only on Yes; any other answer closes the prompt and leaves
                // the cache alone.
                ClearCacheHelper.ClearCache();
            }
        }

        /// <summary>
        /// Shows the page of the first menu entry as the default page.
        /// </summary>
        public void ShowHomePage(bool isDefaultPage)
        {
            // Nothing happens when the menu is empty or isDefaultPage is false; otherwise the
            // first entry's own ClickCommand decides which page opens.
            var homeMenuItem = MainMenuItems.FirstOrDefault();
            if (isDefaultPage && homeMenuItem != null)
            {
                homeMenuItem.ClickCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handler of the SystemSetting tool button; it always opens the page with isDefaultPage
        /// false.
        /// </summary>
        private void OnShowSystemSettingPage(object o)
        {
            ShowSystemSettingPage();
        }

        /// <summary>
        /// 显示系统设置页面
        /// </summary>
        /// <param name="isDefaultPage"></param>
        public async void ShowSystemSettingPage(bool isDefaultPage = false)
        {
            // The method is async void, so this catch is the only place a failure of the lookup or
            // the page display is seen; the failure is logged, not rethrown.
            try
            {
                // Nothing is shown when no System plugin is available or its view model is not a
                // SystemSettingViewModel.
                if (ClientPluginContainer.AvailablePlugins.FirstOrDefault(x => x.Type == PluginType.System)?.ViewModel is SystemSettingViewModel systemSetting)
                {
                    // The tab is chosen before the page is shown, so it opens on the tab that
                    // matches isDefaultPage.
                    systemSetting.SetSelectedTabItem(isDefaultPage);
                    await _uiManager.ShowPageAsync<ISystemSettingPageViewModel>(systemSetting);
                }

            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Show system setting page ex :{0}", e));
            }
        }

        private async void OnShowTermWindow(object o)
        {
            try
            {
                // Does nothing when no DiagnosisTerm plugin is available; it is reached only
                // through the EntryEditor button, which is added only on the personal-computer
                // path.
                if (ClientPluginContainer.AvailablePlugins.FirstOrDefault(x => x.Type == PluginType.DiagnosisTerm)?.ViewModel is TermsViewViewModel termsSettingVM)
                {
                    // Cached: the plugin keeps this one view model, which the next page shown (the item editor
                    // included) would otherwise dispose, unhooking it from the term manager's changes for good.
                    await _uiManager.ShowPageAsync<ITermsViewViewModel>(termsSettingVM, true, true);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Show term window ex :{0}", e));
            }
        }

        /// <summary>
        /// 显示报告模板页面
        /// </summary>
        /// <param name="o"></param>
        private async void OnShowReportTemplateWindow(object o)
        {
            try
            {
                // Passes false as the second argument, where the term and personal-center pages
                // pass true.
                if (ClientPluginContainer.AvailablePlugins.FirstOrDefault(x => x.Type == PluginType.ReportTemplate)?.ViewModel is ReportTemplatePageViewModel reportTemplateVM)
                {
                    await _uiManager.ShowPageAsync<IReportTemplatePageViewModel>(reportTemplateVM, false, true);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Show report template window ex :{0}", e));
            }
        }

        /// <summary>
        /// 显示登录页面
        /// </summary>
        /// <param name="startArgs"></param>
        private async void ShowLoginPage(string[] startArgs)
        {
            try
            {
                // Mobile devices try an automatic login with the last saved profile; every other
                // source shows the login page, without IsAutoLogin set, and then runs
                // AfterOnLogin.
                if (_platformManager.LoginSource == LoginSource.MobileDevice)
                {
                    var loginProfile = GetLastLoginProfile();
                    // A missing profile, or one with AutoLogin off, falls back to the login page,
                    // with IsAutoLogin set true on its view model.
                    if (loginProfile == null || !loginProfile.AutoLogin)
                    {
                        var loginPageViewModel = new LoginPageViewModel(startArgs) { IsAutoLogin = true };
                        await _uiManager.ShowPageAsync<ILoginPageViewModel>(loginPageViewModel, false, true);
                    }
                    else
                    {
                        // Local data is loaded before the login call and server data only once the
                        // login manager reports Logined, so a failed automatic login leaves only
                        // local data loaded.
                        LoadLocalDataBeforeShowMainPage();
                        var loginManager = AppManager.Instance.GetManager<ILoginManager>();
                        await loginManager.LoginAsync(0, loginProfile.AccountName, loginProfile.AccountPassord, _platformManager.LoginSource, true, true, true);
                        if (loginManager.Logined)
                        {
                            // Not awaited; LoadDataAfterShowMainPage catches and logs its own
                            // failures.
                            LoadDataAfterShowMainPage();
                        }
                    }
                }
                else
                {
                    var loginPageViewModel = new LoginPageViewModel(startArgs);
                    await _uiManager.ShowPageAsync<ILoginPageViewModel>(loginPageViewModel, false, true);
                    // Runs once the login page's task completes; AfterOnLogin itself checks the
                    // login source and Logined, and does nothing if either check fails.
                    AfterOnLogin();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("ShowLoginPage ex: {0}", e));
            }
        }

        /// <summary>
        /// 个人中心页面
        /// </summary>
        /// <param name="o"></param>
        private async void OnShowPersonalCenterCommand(object o)
        {
            try
            {
                var myPageViewModel = ClientPluginContainer.AvailablePlugins.FirstOrDefault(x => x.Type == PluginType.My)?.ViewModel as MyPageViewModel;
                // Cached, as the records page is: the My plugin keeps this one view model, which the next page shown
                // would otherwise dispose (unhooking its account details and terminals for good).
                await _uiManager.ShowPageAsync<IMyPageViewModel>(myPageViewModel, true);
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("OnShowPersonalCenterCommand ex :{0}", e));
            }
        }

        /// <summary>
        /// 获取上次登录成功的配置文件
        /// </summary>
        /// <returns></returns>
        private AccountProfile GetLastLoginProfile()
        {
            // AccountProfileConfig is assumed to be set; a missing AccountProfileItem or
            // ProfileOfLastLogin yields null, which ShowLoginPage treats as no saved login.
            var accountProfileItem = AppManager.Instance.GetManager<ILocalDataManager>().AccountProfileConfig.AccountProfileItem;
            if (accountProfileItem?.ProfileOfLastLogin != null)
            {
                return accountProfileItem.ProfileOfLastLogin;
            }

            return null;
        }

        /// <summary>
        /// 页面关闭
        /// </summary>
        protected override void OnClosedRequest()
        {
            var manager = AppManager.Instance.GetManager<IPlatformManager>();
            // Only on mobile devices must the user confirm the log-off before the base close
            // proceeds; declining leaves the page open.
            if (manager.LoginSource == LoginSource.MobileDevice)
            {
                if (ConfirmLogOff())
                {
                    base.OnClosedRequest();
                }
            }
            else
            {
                base.OnClosedRequest();
            }
        }

        /// <summary>
        /// 确认退出登录
        /// </summary>
        public bool ConfirmLogOff()
        {
            // Any result other than Yes counts as a refusal.
            if (_uiManager.ShowMessageBox("Logoff", "LogOffConfirm", MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
            {
                return true;
            }

            return false;
        }

        public override void Dispose()
        {
            // Detaches the five handlers the constructor attached, so the account manager, client
            // manager and plugin container stop calling into this view model once it is disposed.
            _accountManager.FeatureCollectionChanged -= OnFeatureCollectionChanged;
            _accountManager.AccountDetailUpdated -= OnAccountDetailUpdated;
            _vCloudClientManager.AccountRelogining -= OnConnectionOffLine;
            _vCloudClientManager.AccountRelogin -= OnAccountRelogin;
            ClientPluginContainer.PluginCollectionChanged -= OnPluginCollectionChanged;
        }

        private void OnAccountDetailUpdated(object sender, AccountDetailUpdatedArgs args)
        {
            // The avatar changes only when the update carries a SmallAvatar item; otherwise the
            // current image stays.
            var smallAvatarItem =
                args.Items.FirstOrDefault(i => i.AccountItemType == AccountItemType.SmallAvatar);
            if (smallAvatarItem != null)
            {
                AccountHeadIconSource = smallAvatarItem.GetValue<byte[]>();
            }

            // The display name prefers NickName. A missing or empty nickname falls back to the
            // UserName item, and when neither is present the name stays as it was. For example,
            // NickName "" with UserName "u1" shows "u1".
            var displayItem = args.Items.FirstOrDefault(i => i.AccountItemType == AccountItemType.NickName);
            if (displayItem == null || string.IsNullOrEmpty(displayItem.GetValue<string>()))
            {
                displayItem = args.Items.FirstOrDefault(i => i.AccountItemType == AccountItemType.UserName);
            }
            if (displayItem != null)
            {
                UserName = displayItem.GetValue<string>();
            }
        }

        private void OnAccountRelogin(object sender, EventArgs eventArgs)
        {
            // Acts only while the main page is visible. It clears the status text on the main
            // dispatcher and reloads server data; the reload is not awaited, since
            // LoadDataAfterShowMainPage logs its own failures.
            if (IsVisible)
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    ConnectionStatusDescription = string.Empty;
                });
                LoadDataAfterShowMainPage();
            }
        }

        private void OnConnectionOffLine(object sender, EventArgs eventArgs)
        {
            // Going offline before the main page is shown changes nothing; afterwards the status
            // text is set on the main dispatcher until OnAccountRelogin clears it.
            if (!IsVisible)
            {
                return;
            }

            _platformManager.MainDispatcher.Invoke(() =>
            {
                ConnectionStatusDescription = "AccountRelogining";
            });
        }

        private void OnFeatureCollectionChanged(object sender, CollectionChangedArgs<Feature> collectionChangedArgs)
        {
            // Each added or removed feature whose name is a key of _plugins becomes a plugin type
            // to activate or deactivate, and other features are skipped. For example, a feature
            // named Live among the added items puts PluginType.Live in the active list. Both
            // lists, possibly empty, go to the plugin container in one call.
            var addItems = collectionChangedArgs.AddedItems;
            var removeItems = collectionChangedArgs.RemovedItems;
            var activePluginTypes = new List<PluginType>();
            var deActivePluginTypes = new List<PluginType>();
            foreach (var feature in addItems)
            {
                if (!_plugins.ContainsKey(feature.Name))
                {
                    continue;
                }

                activePluginTypes.Add(_plugins[feature.Name]);
            }

            foreach (var feature in removeItems)
            {
                if (!_plugins.ContainsKey(feature.Name))
                {
                    continue;
                }

                deActivePluginTypes.Add(_plugins[feature.Name]);
            }

            ClientPluginContainer.SychronizePlugins(activePluginTypes, deActivePluginTypes);
        }

        /// <summary>
        /// 登陆后页面初始化
        /// </summary>
        private async void AfterOnLogin()
        {
            // Runs only for the personal-computer login source; on any other source it returns
            // without doing anything.
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                try
                {
                    var loginManager = AppManager.Instance.GetManager<ILoginManager>();
                    if (loginManager.Logined)
                    {
                        Logger.WriteLineInfo("Begin MainPageViewModel OnLogin ");
                        // Order matters: local data first, then the page is made visible, then
                        // server data. The relogin handlers, which check IsVisible, therefore
                        // start reacting only after local data exists.
                        LoadLocalDataBeforeShowMainPage();
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            IsVisible = true;
                        });
                        // Without a connection the server data is skipped here; a later
                        // AccountRelogin event loads it through OnAccountRelogin, which now passes
                        // its IsVisible check.
                        if (_vCloudClientManager.IsConnected)
                        {
                            await LoadDataAfterShowMainPage();
                        }

                        // The menu now holds the account's features: its first entry's page is shown.
                        ShowHomePage(true);

                        Logger.WriteLineInfo("End MainPageViewModel OnLogin ");
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineInfo($"MainPage OnLogin ex: {ex} ");
                }
            }
        }

        /// <summary>
        /// 显示主页面前加载用户配置
        /// </summary>
        public void LoadLocalDataBeforeShowMainPage()
        {
            // Synchronous loads in a fixed order, with the local data manager first; unlike
            // LoadDataAfterShowMainPage, any exception here propagates to the caller.
            AppManager.Instance.GetManager<ILocalDataManager>().LoadDataBeforeShowMainPage();
            _accountManager.LoadDataBeforeShowMainPage();
            AppManager.Instance.GetManager<ISystemManager>().LoadDataBeforeShowMainPage();
            AppManager.Instance.GetManager<ITeachingManager>().LoadDataBeforeShowMainPage();
            AppManager.Instance.GetManager<IContactsManager>().LoadDataBeforeShowMainPage();
            AppManager.Instance.GetManager<IGroupManager>().LoadDataBeforeShowMainPage();
            AppManager.Instance.GetManager<IMessageManager>().LoadDataBeforeShowMainPage();
        }

        /// <summary>
        /// 显示完主页后加载用户数据
        /// </summary>
        public async Task LoadDataAfterShowMainPage()
        {
            try
            {
                // Awaited one after another: contacts start only after the account data, and
                // messages after contacts. The first failure skips the rest and is logged rather
                // than thrown.
                await _accountManager.LoadDataAfterShowMainPageAsync();
                await AppManager.Instance.GetManager<IContactsManager>().LoadDataAfterShowMainPageAsync();
                await AppManager.Instance.GetManager<IMessageManager>().LoadDataAfterShowMainPageAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLineInfo($"LoadDataAfterShowMainPage ex: {ex} ");
            }
        }

        /// <summary>
        /// 插件集合改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPluginCollectionChanged(object sender, CollectionChangedArgs<IClientPlugin> e)
        {
            // Removals are handled before additions and by plugin type, whatever the login source.
            // System, DiagnosisTerm and ReportTemplate remove their tool button if it exists,
            // Community clears ChatPage, and any other plugin's view model is taken out of the
            // menu.
            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    if (item.Type == PluginType.System)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            var systemSettingCommand = ToolCommands.FirstOrDefault(c => c.Description == SystemSetting);
                            if (systemSettingCommand != null)
                            {
                                ToolCommands.Remove(systemSettingCommand);
                            }
                        });
                        continue;
                    }

                    if (item.Type == PluginType.DiagnosisTerm)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            var systemSettingCommand = ToolCommands.FirstOrDefault(c => c.Description == EntryEditor);
                            if (systemSettingCommand != null)
                            {
                                ToolCommands.Remove(systemSettingCommand);
                            }
                        });
                        continue;
                    }

                    if (item.Type == PluginType.ReportTemplate)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            var systemSettingCommand = ToolCommands.FirstOrDefault(c => c.Description == ReportTemplate);
                            if (systemSettingCommand != null)
                            {
                                ToolCommands.Remove(systemSettingCommand);
                            }
                        });
                        continue;
                    }

                    if (item.Type == PluginType.Community)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            // Notifies explicitly because ChatPage is an auto-property with no
                            // change notification of its own.
                            ChatPage = null;
                            OnPropertyChanged(() => ChatPage);
                        });
                        continue;
                    }

                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        // A plugin whose view model is not a menu item is ignored here.
                        if (item.ViewModel is IMainMenuItemViewModel menuItem)
                        {
                            MainMenuItems.Remove(menuItem);
                        }
                    });
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var item in e.AddedItems)
                {
                    // On the personal-computer path the Logger plugin is left out, and System,
                    // DiagnosisTerm, ReportTemplate and Community become tool buttons or the chat
                    // page instead of menu entries. On other sources these types fall through to
                    // the menu logic below.
                    if (_loginSource == LoginSource.PersonalComputer)
                    {
                        if (item.Type == PluginType.Logger)
                        {
                            continue;
                        }

                        if (item.Type == PluginType.System)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ToolCommands.Add(new ImageCommand(SystemSetting, OnShowSystemSettingPage,
                                    SystemSetting));
                            });
                            continue;
                        }

                        if (item.Type == PluginType.DiagnosisTerm)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ToolCommands.Add(new ImageCommand(EntryEditor, OnShowTermWindow,
                                    EntryEditor));
                            });
                            continue;
                        }

                        if (item.Type == PluginType.ReportTemplate)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ToolCommands.Add(new ImageCommand(ReportTemplate, OnShowReportTemplateWindow,
                                    ReportTemplate));
                            });
                            continue;
                        }

                        if (item.Type == PluginType.Community)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                // ChatPage becomes null when the Community plugin's view model is
                                // not a ChatPageViewModel.
                                ChatPage = item.ViewModel as ChatPageViewModel;
                                OnPropertyChanged(() => ChatPage);
                            });
                            continue;
                        }
                    }

                    // Plugins without a menu-item view model get no entry.
                    if (!(item.ViewModel is IMainMenuItemViewModel mainMenuItem))
                    {
                        continue;
                    }

                    // An empty menu takes the first entry directly, because the ordering loop
                    // below would not run at all.
                    if (MainMenuItems.Count == 0)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            MainMenuItems.Add(mainMenuItem);
                        });
                        continue;
                    }

                    // Keeps the menu sorted in PluginType order: the new entry goes before the
                    // first entry whose type is equal or later, otherwise at the end. With types
                    // A, C listed and B arriving, i = 0 fails and i = 1 succeeds, giving A, B, C;
                    // a later D fails every test and is appended on the last pass. The loop walks
                    // a snapshot, so an insert does not change its count.
                    var menuItemVms = MainMenuItems.ToList();
                    for (var i = 0; i < menuItemVms.Count; i++)
                    {
                        // An equal type is placed before the existing one, so entries of the same
                        // type end up newest first.
                        if (mainMenuItem.PluginType <= menuItemVms[i].PluginType)
                        {
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                MainMenuItems.Insert(i, mainMenuItem);
                            });
                            break;
                        }

                        // Appending is reached only on the last pass, after every existing entry's
                        // type has compared earlier than the new one.
                        if (i != menuItemVms.Count - 1)
                        {
                            continue;
                        }

                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            MainMenuItems.Add(mainMenuItem);
                        });
                        break;
                    }
                }
            }
        }
    }
}
