/*
 * Builds the account "my page" and keeps it in step with the account manager. The constructor
 * subscribes to the account-detail-updated event, creates the child page view models once, and
 * wires commands that show those same instances through the UI manager. Each update event is
 * routed by login source. A PC login builds or refreshes the DetailItems list, while a mobile
 * login copies values onto AvatarInfo. Visitor accounts then have their detail, add-terminal and
 * change-password commands hidden. Dispose undoes the event subscription and asks two child pages
 * to drop theirs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal;
using Alsaren.vCloud.Protocol.Infrastructures;


namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    public class MyPageViewModel : BasePageViewModel
    {
        private readonly IAccountManager _accountManager;
        private readonly IPlatformManager _platformManager;
        private readonly IUIManager _uiManager;



        /// <summary>
        /// Filled only on a PC login. It holds at most one entry per AccountItemType, since lookups
        /// match Name against the type. The avatar entry goes first and the other entries follow in
        /// the order they first arrive.
        /// </summary>
        public ObservableCollection<DetailItemViewModel> DetailItems { get; }


        /// <summary>
        /// Filled only on a mobile login. Its DetailCommand is hidden for visitor accounts.
        /// </summary>
        public MyPageItemAvatarViewModel AvatarInfo { get; private set; }
        /// <summary>
        /// The child pages are built once and handed to ShowPageAsync on every open, so their state
        /// carries over between visits.
        /// </summary>
        public MyTerminalPageViewModel MyTerminalPage { get; }
        public SystemInfoPageViewModel MobileSystemInfo { get; }
        public SystemSettingPageViewModel MobileSystemSetting { get; }

        public MyQrCodePageViewModel MyQrCode { get; }

        public RelayCommand ShowQrCode { get; }
        public RelayCommand ShowSystemInfo { get; }
        public RelayCommand ShowSystemSetting { get; }
        public RelayCommand ShowMyTerminal { get; }

        public ButtonCommand ChangePasswordCommand { get; }

        public MyPageViewModel()
        {
            ChangePasswordCommand =
                new ButtonCommand(OnExecuteChangePassword, "ChangePassword");
            DetailItems = new ObservableCollection<DetailItemViewModel>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            // Until Dispose removes this handler, the account manager keeps a reference to this
            // view model and keeps calling it.
            _accountManager.AccountDetailUpdated += OnAccountDetailUpdated;
            AvatarInfo = new MyPageItemAvatarViewModel();

            ShowQrCode = new RelayCommand(OnShowQrCode);
            ShowSystemInfo = new RelayCommand(OnShowSystemInfo);
            ShowSystemSetting = new RelayCommand(OnShowSystemSetting);
            ShowMyTerminal = new RelayCommand(OnShowMyTerminal);
            MyTerminalPage = new MyTerminalPageViewModel();
            MobileSystemInfo = new SystemInfoPageViewModel();
            MobileSystemSetting = new SystemSettingPageViewModel();
            MyQrCode = new MyQrCodePageViewModel();
        }

        /// <summary>
        /// A new AlterPasswordViewModel is created on every click, unlike the other pages, which
        /// reuse one instance.
        /// </summary>
        private void OnExecuteChangePassword(object o)
        {
            var page = new AlterPasswordViewModel();
            _uiManager.ShowPageAsync<IAlterPasswordPageViewModel>(page, false, false);
        }

        private void OnShowQrCode()
        {
            _uiManager.ShowPageAsync<IMyQrCodePageViewModel>(MyQrCode);
        }

        private void OnShowSystemInfo()
        {
            _uiManager.ShowPageAsync<ISystemInfoPageViewModel>(MobileSystemInfo);
        }

        private void OnShowSystemSetting()
        {
            _uiManager.ShowPageAsync<ISystemSettingPageViewModel>(MobileSystemSetting);
        }

        private void OnShowMyTerminal()
        {
            _uiManager.ShowPageAsync<IMyTerminalPageViewModel>(MyTerminalPage);
        }
        
        private void OnAccountDetailUpdated(object sender, AccountDetailUpdatedArgs args)
        {
            try
            {
                // Null or empty updates return here, and the finally block still clears IsLoading.
                if (args.Items == null || !args.Items.Any())
                {
                    return;
                }
                // A login source other than these two updates no fields, but the visitor check
                // below still runs.
                switch (_platformManager.LoginSource)
                {
                    case LoginSource.PersonalComputer:
                        UpdatePcAccount(args);
                        break;
                    case LoginSource.MobileDevice:
                        UpdateMobileAccount(args);
                        break;
                }
                // Nothing in this class sets these commands visible again, so after one visitor
                // update they stay hidden.
                if (_accountManager.IsVisitor)
                {
                    AvatarInfo.DetailCommand.IsVisible = false;
                    MyTerminalPage.AddCommand.IsVisible = false;
                    MyTerminalPage.IsVisitorMode = true;
                    ChangePasswordCommand.IsVisible = false;
                }
            }
            finally
            {
                // Runs on every path, including early return and exceptions, so the loading state
                // never stays set.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Only the four listed types are copied, and Gender, Hospital and Department are ignored.
        /// A later item of the same type in one update overwrites an earlier one. No dispatcher is
        /// used here, unlike the PC path.
        /// </summary>
        private void UpdateMobileAccount(AccountDetailUpdatedArgs args)
        {
            foreach (var item in args.Items)
            {
                switch (item.AccountItemType)
                {
                    case AccountItemType.SmallAvatar:
                        AvatarInfo.SmallAvator = item.GetValue<byte[]>();
                        break;
                    case AccountItemType.UserName:
                        AvatarInfo.Name = item.GetValue<string>();
                        break;
                    case AccountItemType.NickName:
                        AvatarInfo.NickName = item.GetValue<string>();
                        break;
                    case AccountItemType.FullName:
                        AvatarInfo.FullName = item.GetValue<string>();
                        break;
                }
            }
        }

        private void UpdatePcAccount(AccountDetailUpdatedArgs args)
        {
            foreach (var item in args.Items)
            {
                // A type already present is updated in place and not added twice.
                var itemVm = DetailItems.FirstOrDefault(x => x.Name == item.AccountItemType);
                if (itemVm == null)
                {
                    // Types not listed below leave this null, so they are skipped and never shown.
                    DetailItemViewModel accountDetailItem = null;
                    switch (item.AccountItemType)
                    {
                        case AccountItemType.SmallAvatar:
                            accountDetailItem = new AvatarViewModel(item);
                            break;
                        case AccountItemType.NickName:
                        case AccountItemType.UserName:
                        case AccountItemType.FullName:
                        case AccountItemType.Gender:
                        case AccountItemType.Hospital:
                        case AccountItemType.Department:
                            accountDetailItem = new TextItemViewModel(item);
                            break;
                    }

                    if (accountDetailItem != null)
                    {
                        // Collection changes go through the main dispatcher, so the bound list is
                        // changed on that thread. For example, if NickName arrives and then
                        // SmallAvatar, the list ends up as Avatar followed by NickName.
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            if (accountDetailItem is AvatarViewModel)
                            {
                                //Avatar需要插入最上面
                                DetailItems.Insert(0, accountDetailItem);
                            }
                            else
                            {
                                DetailItems.Add(accountDetailItem);
                            }
                        });
                    }
                }
                else
                {
                    // UserName is not listed here, so an existing UserName row keeps its first
                    // value. The casts rely on the creation branch having made an AvatarViewModel
                    // only for SmallAvatar and a TextItemViewModel for the text types.
                    switch (item.AccountItemType)
                    {
                        case AccountItemType.SmallAvatar:
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ((AvatarViewModel)itemVm).ImageBytes = item.GetValue<byte[]>();
                            });
                            break;
                        case AccountItemType.NickName:
                        case AccountItemType.FullName:
                        case AccountItemType.Gender:
                        case AccountItemType.Hospital:
                        case AccountItemType.Department:
                            _platformManager.MainDispatcher.Invoke(() =>
                            {
                                ((TextItemViewModel)itemVm).Value = item.GetValue<string>();
                            });
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Both RemoveRegisteredEvent calls and the unsubscribe are needed so that the managers
        /// stop calling into a disposed page.
        /// </summary>
        public override void Dispose()
        {
            MyTerminalPage.RemoveRegisteredEvent();
            MyQrCode.RemoveRegisteredEvent();
            _accountManager.AccountDetailUpdated -= OnAccountDetailUpdated;
        }

        private bool _isLoading;

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }
    }
}
