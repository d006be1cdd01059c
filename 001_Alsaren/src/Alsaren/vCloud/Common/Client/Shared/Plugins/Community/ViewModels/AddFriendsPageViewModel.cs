/*
 * Backs a page where the user searches for people and groups by keyword and then sends a friend or
 * join request, opens a chat, or opens a profile from a scanned account code. The search bar view
 * model is given GetFilterData to run searches, and its PropertyChanged event is handled here to
 * show or clear results as the text changes. GetFilterData runs the user and group searches, wraps
 * the hits in address view models, flags the ones already added and publishes them as
 * SearchResult. Choosing an item sets SelectedAddress, which enables the add commands.
 * OnApplyAsync then sends the request to the group manager or the contacts manager, depending on
 * the selected view model's type. The managers are fetched once from the AppManager singleton in
 * the constructor, and Dispose detaches the search bar handler.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.ComponentModel;
    using global::System.Linq;
    using global::System.Windows.Input;

    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
    using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
    using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
    using Alsaren.vCloud.Protocol.Infrastructures;

    internal class AddFriendsPageViewModel : BasePageViewModel, IAddFriendsPageViewModel
    {
        /// <summary>
        /// Contacts, group and UI managers are resolved once in the constructor and shared by every
        /// handler below.
        /// </summary>
        private readonly IContactsManager _contactsManager;

        private readonly IGroupManager _groupManager;

        private readonly IUIManager _uiManager;

        /// <summary>
        /// Set by the search bar handler to true whenever the search text holds anything other than
        /// whitespace.
        /// </summary>
        private bool _isSearchResultViewVisible;

        /// <summary>
        /// Guards GetFilterData so that a search started while another is still awaiting returns at
        /// once instead of running in parallel.
        /// </summary>
        private bool _isLoading;
        private bool _isSearchResultEmpty;

        private bool _isQrCodeInvalid;
        private IAddressViewModel _selectedAddress;
        private string _sendVerifyMessage;

        /// <summary>
        /// Scratch list that GetFilterData clears and refills on each search before copying it into
        /// a new SearchResult collection.
        /// </summary>
        private IList<IAddressViewModel> _addressViewModels;

        public bool IsSearchResultViewVisible
        {
            get
            {
                return _isSearchResultViewVisible;
            }

            set
            {
                // Raising the change only when the value differs keeps the view from getting
                // redundant notifications; the other flag setters follow the same pattern.
                if (_isSearchResultViewVisible != value)
                {
                    _isSearchResultViewVisible = value;
                    OnPropertyChanged("IsSearchResultViewVisible");
                }
            }
        }



        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }

            private set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged("IsLoading");
                }
            }
        }

        public bool IsSearchResultEmpty
        {
            get
            {
                return _isSearchResultEmpty;
            }

            private set
            {
                if (_isSearchResultEmpty != value)
                {
                    _isSearchResultEmpty = value;
                    OnPropertyChanged("IsSearchResultEmpty");
                }
            }
        }

        public bool IsQrCodeInvalid
        {
            get
            {
                return _isQrCodeInvalid;
            }

            private set
            {
                if (_isQrCodeInvalid != value)
                {
                    _isQrCodeInvalid = value;
                    OnPropertyChanged("IsQrCodeInvalid");
                }
            }
        }

        /// <summary>
        /// Replaced wholesale at the end of each search rather than filled item by item, so
        /// GetFilterData raises the change for it by hand.
        /// </summary>
        public ObservableCollection<IAddressViewModel> SearchResult { get; private set; }

        public IAddressViewModel SelectedAddress
        {
            get
            {
                return _selectedAddress;
            }

            // Unlike the flag setters, this always notifies, and it re-queries both add commands
            // because CanAddCommandExecuted depends only on whether a selection exists.
            set
            {
                _selectedAddress = value;
                OnPropertyChanged(() => SelectedAddress);
                AddFriendCommand.OnCanExecuteChanged();
                AddGroupCommand.OnCanExecuteChanged();
            }
        }

        public PrimarySearchBarViewModel SearchViewModel { get; }

        public ICommand ShowQrCodeCommand { get; }

        public ICommand ShowMobileContactCommand { get; }

        public ButtonCommand AddFriendCommand { get; }

        public ButtonCommand AddGroupCommand { get; }

        public string SendVerifyMessage
        {
            get { return _sendVerifyMessage; }
            set
            {
                _sendVerifyMessage = value;
                OnPropertyChanged(() => SendVerifyMessage);
            }
        }

        public ICommand ClearVerifyMessageCommand { get; }

        public ICommand SendMessageCommand { get; }

        public ICommand StartGroupChatCommand { get; }

        public AddFriendsPageViewModel()
        {
            _addressViewModels = new List<IAddressViewModel>();
            SearchResult = new ObservableCollection<IAddressViewModel>();
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            // The search bar gets GetFilterData to invoke; the bar's own trigger logic lives in
            // PrimarySearchBarViewModel.
            SearchViewModel = new PrimarySearchBarViewModel(GetFilterData);

            // This subscription is removed in Dispose; without that the search bar would keep a
            // reference to this page.
            SearchViewModel.PropertyChanged += OnPropertyChanged;

            ShowMobileContactCommand =
                new ButtonCommand(OnShowMobileContact);

            // Both add commands share OnApplyAsync and the same CanExecute check. The handler
            // branches on the selected view model's type, not on which command fired.
            AddFriendCommand =
                new ButtonCommand(
                    OnApplyAsync,
                    "ApplyFriend",
                    CanAddCommandExecuted);

            AddGroupCommand =
                new ButtonCommand(
                    OnApplyAsync,
                    "ApplyGroup",
                    CanAddCommandExecuted);

            ClearVerifyMessageCommand = new RelayCommand(
                () =>
                {
                    SendVerifyMessage = null;
                });

            SendMessageCommand = new ButtonCommand(OnSendMessage, "SendMessage");

            StartGroupChatCommand = new ButtonCommand(OnStartGroupChat, "SendMesasge");
            var lastSendVerifyMessage = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail.DisplayName;

            SendVerifyMessage = string.Format(TranslateHelper.Translate("AddFriendsVerifyMessageFormat"), lastSendVerifyMessage);
        }

        /// <summary>
        /// Being async void, any failure must be caught here, because a caller cannot observe it.
        /// The name search can return several users, so the exact account id picks the match; with
        /// no match only the "AccountNotExist" hint is shown.
        /// </summary>
        public async void OnScanAccountQrcode(string accountId, string accountName)
        {
            try
            {
                IEnumerable<LocalUserAddress> users = await _contactsManager.SearchUserAddress(accountName);
                LocalUserAddress user = users.FirstOrDefault(x => x.Id == accountId);
                IUIManager uiManager = AppManager.Instance.GetManager<IUIManager>();
                if (user != null)
                {
                    byte[] imageData;
                    // Falls back to the default avatar image when the found user has no
                    // small-avatar bytes.
                    if (user.SmallAvatar.Any())
                    {
                        imageData = user.SmallAvatar;
                    }
                    else
                    {
                        imageData = LoadImageHelper.LoadDefaultUserAvatar();
                    }
                    await uiManager.ShowPageAsync<IContactProfilePageViewModel>(new ContactProfilePageViewModel(accountId, accountName, imageData, false));
                }
                else
                {
                    uiManager.ShowHintMessage("AccountNotExist");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Scan account qrcode error : {e}");
            }
        }

        /// <summary>
        /// Returns the last-login profile from the local account profile config, or null when
        /// either the config item or its last-login profile is missing.
        /// </summary>
        private Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AccountProfile GetLastLoginProfile()
        {
            var profile = AppManager.Instance.GetManager<ILocalDataManager>().AccountProfileConfig.AccountProfileItem;
            if (profile?.ProfileOfLastLogin != null)
            {
                return profile.ProfileOfLastLogin;
            }
            return null;
        }

        /// <summary>
        /// A chat opens only if the selected group is among the groups the user already belongs to;
        /// otherwise nothing happens. The page is closed before the group detail is fetched, and a
        /// null detail leaves it closed with no chat shown.
        /// </summary>
        private async void OnStartGroupChat(object obj)
        {
            try
            {
                var joinGroup = _groupManager.Groups.FirstOrDefault(d => d.Id == (SelectedAddress.GetAddress() as LocalGroupAddress).Id);
                if (joinGroup != null)
                {
                    OnClosedRequest();
                    var groupDetail = await _groupManager.GetGroupDetailAsync(joinGroup.Id);
                    var messageManager = AppManager.Instance.GetManager<IMessageManager>();
                    if (groupDetail != null)
                    {
                        await ChatTablePageCreator.ShowChatTablePage(messageManager.CreateGroupChat(groupDetail));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Start Group Chat error : {e}");
            }
        }

        private async void OnSendMessage(object obj)
        {
            try
            {
                var messageManager = AppManager.Instance.GetManager<IMessageManager>();
                // Only user search results are handled; a selected group makes this command do
                // nothing.
                if (SelectedAddress is UserAddressViewModel || SelectedAddress is FindUserAddressViewModel)
                {
                    CreateChatTableOutcome creationOutcome =
                            await messageManager.CreateOneToOneChatAsync(SelectedAddress.GetAddress() as LocalUserAddress);
                    switch (creationOutcome.CreateChatTableStatus)
                    {
                        case CreateChatTableStatus.Success:
                            OnClosedRequest();
                            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                            // After a successful creation the chat page is opened only for a PC
                            // login; other login sources just close this page.
                            if (platformManager.LoginSource == LoginSource.PersonalComputer)
                            {
                                await ChatTablePageCreator.ShowChatTablePage(creationOutcome.ChatTable);
                            }

                            break;
                        case CreateChatTableStatus.HasInvalidUsers:
                            _uiManager.ShowHintMessage("HasInvalidUsers");
                            break;
                        case CreateChatTableStatus.NotFriends:
                            _uiManager.ShowHintMessage("NotExistingInFriendsListOfOther");
                            break;
                        case CreateChatTableStatus.Fail:
                            _uiManager.ShowHintMessage("CreateChatTableFailed");
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"On SendMessage in addfriendPageView error : {e}");
            }
        }

        /// <summary>
        /// CanExecute for both add commands; re-evaluated from the SelectedAddress setter.
        /// </summary>
        private bool CanAddCommandExecuted(object arg)
        {
            return SelectedAddress != null;
        }

        private async void OnApplyAsync(object obj)
        {
            try
            {
                ApplyResultInfo result;
                if (SelectedAddress is GroupAddressViewModel)
                {
                    var verifyMessage = $"{string.Format(TranslateHelper.Translate("ApplyGroupVerifyMessageFormat"), (SelectedAddress as GroupAddressViewModel).Name)}{_sendVerifyMessage}";
                    result = await _groupManager.ApplyJoinIntoGroupAsync((SelectedAddress).Id, verifyMessage);
                }
                else
                {
                    result = await _contactsManager.ApplyContactAsync(SelectedAddress.Id, _sendVerifyMessage);
                }

                // Starts as the failure tip so that any result not matched below still reports
                // failure.
                var applyResultTip = TranslateHelper.Translate("ApplyFail");
                switch (result.Result)
                {
                    case ApplyResult.ApplyAlreadyExist:
                        if (SelectedAddress is GroupAddressViewModel)
                        {
                            applyResultTip = TranslateHelper.Translate("ApplyGroupAlreadyExist");
                        }
                        else
                        {
                            applyResultTip = TranslateHelper.Translate("ApplyAlreadyExist");
                        }

                        break;
                    case ApplyResult.Fail:
                        applyResultTip = TranslateHelper.Translate("ApplyFail");
                        break;
                    case ApplyResult.Success:
                        applyResultTip = TranslateHelper.Translate("SendSuccess");
                        break;
                    // Here the other party has already asked to be friends; this case is handled
                    // after the switch, by the prompt below rather than a hint.
                    case ApplyResult.ApplyAlreadyRequestByOther:
                        break;
                    default:
                        break;
                }

                var uiManager = AppManager.Instance.GetManager<IUIManager>();
                if (result.Result == ApplyResult.ApplyAlreadyRequestByOther)
                {
                    // Answering Yes accepts the other party's pending request, using the apply id
                    // from the result; answering No does nothing further, and no hint is shown
                    // either way.
                    MessageBoxResult iffLoginOut = await _uiManager.ShowMessageBoxAsync("Prompt", "ApplyAlreadyRequestByOther", MessageBoxButtonEnum.YesNo);
                    if (iffLoginOut == MessageBoxResult.Yes)
                    {
                        LocalApplyFriendInfo info = new LocalApplyFriendInfo { Id = result.ApplyId };
                        await _contactsManager.AcceptBeFriendAsync(info);
                    }
                }
                else
                {
                    uiManager.ShowHintMessage(applyResultTip);
                }
                // Closes the page after every outcome that gets this far; an exception skips the
                // close and only logs.
                OnClosedRequest();
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($" ApplyResult friends or group error : {exception}");
            }
        }

        /// <summary>
        /// Opens the contacts list page without awaiting it, so this handler returns before the
        /// page is shown.
        /// </summary>
        private void OnShowMobileContact(object obj)
        {
            _uiManager.ShowPageAsync<IContactsListPageViewModel>();
        }

        /// <summary>
        /// Reacts only to SearchBarText. Blank or whitespace text hides the result view and clears
        /// current results, and non-blank text only makes the view visible; searching itself is
        /// left to GetFilterData.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SearchBarText")
            {
                IsSearchResultViewVisible = !string.IsNullOrWhiteSpace(SearchViewModel.SearchBarText);
                if (string.IsNullOrWhiteSpace(SearchViewModel.SearchBarText))
                {
                    SearchResult?.Clear();
                }
            }
        }

        /// <summary>
        /// async void search routine invoked through the search bar view model. Failures are logged
        /// and the loading state is reset in the catch block, so a failed search does not leave the
        /// bar disabled.
        /// </summary>
        private async void GetFilterData()
        {
            try
            {
                string keyword = SearchViewModel.SearchBarText;
                // Reset first so that an earlier "no results" state does not show while a new
                // search runs or after an empty keyword.
                IsSearchResultEmpty = false;
                if (string.IsNullOrEmpty(keyword))
                {
                    SearchResult.Clear();
                    return;
                }

                if (IsLoading)
                {
                    return;
                }

                IsLoading = true;
                // The bar is disabled during the fetch and re-enabled on both the success and the
                // failure path.
                SearchViewModel.IsEnabled = false;
                SearchResult.Clear();
                _addressViewModels.Clear();
                // Users and groups are searched one after the other, not in parallel, with the
                // same keyword.
                IEnumerable<LocalUserAddress> userAddressList = await _contactsManager.SearchUserAddress(keyword);
                IEnumerable<LocalGroupAddress> groupAddressList = await _groupManager.SearchGroupAddress(keyword);

                foreach (LocalUserAddress user in userAddressList)
                {
                    // The region is rewritten in place on the returned user objects, turning it
                    // into its display name before the view models wrap them.
                    user.Region = RegionHelper.GetResionDisplayName(user.Region);
                    // Users with no nickname become UserAddressViewModel and the rest
                    // FindUserAddressViewModel; OnSendMessage accepts both types.
                    if (string.IsNullOrEmpty(user.NickName))
                    {
                        _addressViewModels.Add(new UserAddressViewModel(user)
                        {
                            HasGroup = false
                        });
                    }
                    else
                    {
                        _addressViewModels.Add(new FindUserAddressViewModel(user)
                        {
                            HasGroup = false
                        });
                    }
                }

                foreach (LocalGroupAddress group in groupAddressList)
                {
                    // HasGroup marks group entries. The loop below uses it to decide whether
                    // membership is checked against contacts or against joined groups.
                    _addressViewModels.Add(new GroupAddressViewModel(group)
                    {
                        HasGroup = true
                    });
                }

                // Computed over users and groups together; for example, 2 users and 1 group give 3
                // entries and the flag stays false.
                IsSearchResultEmpty = !_addressViewModels.Any();
                foreach (IAddressViewModel address in _addressViewModels)
                {
                    if (!address.HasGroup)
                    {
                        // Marks a user as already added when their id appears in the current
                        // contacts list.
                        address.HasBeenAdded = _contactsManager.ContactsAddresses.FirstOrDefault(d => d.Id == address.Id) != null;
                    }
                    else
                    {
                        address.HasBeenAdded = _groupManager.Groups.FirstOrDefault(d => d.Id == address.Id) != null;
                    }
                }

                // A new collection instance is assigned, so views bound to the old instance see
                // the change only through the notification on the next line.
                SearchResult = new ObservableCollection<IAddressViewModel>(_addressViewModels);
                OnPropertyChanged(() => SearchResult);
                IsLoading = false;
                SearchViewModel.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Search friends error : {ex}");
                IsLoading = false;
                SearchViewModel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Detaches the search bar handler before base disposal so the search bar no longer calls
        /// into this page.
        /// </summary>
        public override void Dispose()
        {
            SearchViewModel.PropertyChanged -= OnPropertyChanged;
            base.Dispose();
        }
    }
}
