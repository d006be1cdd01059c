/*
 * Backs a contact's profile page, choosing between a friend view and a stranger view by looking
 * the id up in the contacts manager's cached friend list at construction. The constructor fills
 * the fields from that cache and from its arguments. It then starts a fire-and-forget server load
 * that overwrites any field whose server value differs. The view model subscribes to
 * ContactInfoUpdated for display-name changes and unsubscribes in Dispose. Remark edits commit
 * locally only after the server accepts them. Command handlers look the friend list up again when
 * they run instead of trusting the state captured when the page opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class ContactProfilePageViewModel : ProfilePageBaseViewModel, IContactProfilePageViewModel
    {
        private readonly string _contactId;

        /// <summary>
        /// 联系人管理器
        /// </summary>
        private readonly IContactsManager _contactsManager;

        private readonly IMessageManager _messageManager;

        private readonly IUIManager _uiManager;

        /// <summary>
        /// Cached contact record; it is null when the id was not in the friend list at
        /// construction, and it is replaced by the server load and by the set-remark command.
        /// </summary>
        private LocalUserAddress _contact;

        private string _remarkName;

        /// <summary>
        /// 好友申请命令
        /// </summary>
        public ButtonCommand ApplyFriendCommand { get; }

        public ContactAvatarViewModel ContactAvatarViewModel { get; }

        public KeyValueItemViewModel Phone { get; }

        public KeyValueItemViewModel Region { get; }

        public KeyValueItemViewModel Hospital { get; }

        public string RemarkName
        {
            get => _remarkName;
            set
            {
                if (_remarkName != value)
                {
                    // The setter never assigns the field itself; the new value appears, with its
                    // notification, only after UpdateRemarkName's server call succeeds, so until
                    // then the getter still returns the old remark.
                    UpdateRemarkName(value);
                }
            }
        }

        /// <summary>
        /// Fixed at construction from the cached friend list and raises no notification; later
        /// deletions or server results do not change it.
        /// </summary>
        public bool IsFriend { get; private set; }

        public ButtonCommand SetRemarkCommand { get; }

        public ContactProfilePageViewModel(string id, string displayName, byte[] smallAvatar, bool hideSendButton = false)

        {
            SetRemarkCommand = new ButtonCommand(OnSetRemarkCommandExecute, "RemarkTitle");
            ApplyFriendCommand = new ButtonCommand(OnApplyFriend, "ApplyFriend")
            {
                IsVisible = true
            };
            _contactId = id;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _messageManager = AppManager.Instance.GetManager<IMessageManager>();
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _contactsManager.ContactInfoUpdated += OnContactInfoUpdated;
            // A null result means the id is not in the locally cached friend list, which selects
            // the stranger layout below.
            _contact = _contactsManager.ContactsAddresses.FirstOrDefault(m => m.Id == id);

            ContactAvatarViewModel = new ContactAvatarViewModel();
            Phone = new KeyValueItemViewModel("Phone", string.Empty);
            Region = new KeyValueItemViewModel("Region", string.Empty);
            Hospital = new KeyValueItemViewModel("Hospital", string.Empty);

            //如果是当前用户自己则不可以申请好友
            if (AppManager.Instance.GetManager<ILocalDataManager>().AccountId == _contactId)
            {
                ApplyFriendCommand.IsVisible = false;
            }

            // Friend branch shows the friend-only actions and fills the fields from the cache; the
            // stranger branch leaves Phone, Region and Hospital empty until the server load fills
            // them.
            if (_contact != null)
            {
                //详情页面
                SetRemarkCommand.IsVisible = true;
                SendMessageCommand.IsVisible = true;
                DeleteCommand.IsVisible = true;
                ClearChatMessagesCommand.IsVisible = true;
                ApplyFriendCommand.IsVisible = false;
                Phone.Value = _contact.Phone;
                Region.Value = GetResionDisplayName(_contact.Region);
                Hospital.Value = _contact.Hospital;
                _remarkName = _contact.RemarkName;
                IsFriend = true;
            }
            else
            {
                SendMessageCommand.IsVisible = false;
                DeleteCommand.IsVisible = false;
                ClearChatMessagesCommand.IsVisible = false;
                SetRemarkCommand.IsVisible = false;

                IsFriend = false;
            }

            ContactAvatarViewModel.DisplayName = displayName;
            ContactAvatarViewModel.SmallAvatar = smallAvatar;
            // The async void load runs synchronously only up to its first await, so the
            // hideSendButton check below normally executes before the load resumes; if the awaited
            // task is already complete, the load's SendMessageCommand visibility check runs first.
            LoadContactFromServer(id);
            // Applied last so it overrides the friend branch, which had made the send command
            // visible.
            if (hideSendButton)
            {
                SendMessageCommand.IsVisible = false;
            }
        }

        private void OnContactInfoUpdated(object sender, IEnumerable<IChangedContactInfo> e)
        {
            // Only display-name changes for this page's contact are applied; null entries and
            // every other change type are skipped.
            foreach (var changedContactInfo in e)
            {
                if (changedContactInfo == null)
                {
                    continue;
                }

                switch (changedContactInfo)
                {
                    case ChangedContactDisplayName changedContactDisplayName:
                        {
                            //当前用户才修改
                            var item = changedContactDisplayName;
                            if (_contactId == item.ContactId)
                            {
                                ContactAvatarViewModel.DisplayName = item.DisplayName;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// A blank remark is sent together with a fallback display name; for example, clearing the
        /// remark when NickName is "Ann" sends "Ann" as the display value and "" as the remark, and
        /// on success RemarkName becomes "".
        /// </summary>
        private async void UpdateRemarkName(string remarkName)
        {
            var tmp = remarkName;
            if (string.IsNullOrWhiteSpace(remarkName))
            {
                tmp = GetNickOrUserName();
            }

            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            var result = await _contactsManager.SetContactRemarkName(_contactId, tmp, remarkName);

            //更新到服务器失败，显示提示信息
            if (result)
            {
                _remarkName = remarkName;
                OnPropertyChanged(() => RemarkName);
            }
            else
            {
                // On failure the backing field and notification are left untouched, so RemarkName
                // keeps its previous value.
                uiManager.ShowHintMessage("AlterRemarkFailed");
            }
        }

        /// <summary>
        /// 设置备注命令
        /// </summary>
        /// <param name="obj"></param>
        private void OnSetRemarkCommandExecute(object obj)
        {
            // Looked up again because the list may have changed since the page opened; the
            // cached contact is kept when the friend is no longer in the list.
            var contact = _contactsManager.ContactsAddresses.FirstOrDefault(m => m.Id == _contactId);
            if (contact == null)
            {
                _uiManager.ShowHintMessage("NotExistingInFriendsListOfOther");
                return;
            }
            // Refreshing the cache here makes the remark page open with the current remark rather
            // than the one captured when this page opened.
            _contact = contact;
            _uiManager.ShowPageAsync<ISetRemarkPageViewModel>(
                new SetRemarkPageViewModel(_contact.Id, _contact.RemarkName, GetNickOrUserName()));
        }
        /// <summary>
        /// Returns NickName from the current friend list, or Name when NickName is blank (NickName
        /// " " with Name "bob" gives "bob"); when the contact is no longer listed it falls back to
        /// the cached record's remark.
        /// </summary>
        private string GetNickOrUserName()
        {
            var remarkName = _contact.RemarkName;
            //获取对象的名称
            var contact = _contactsManager.ContactsAddresses.FirstOrDefault(m => m.Id == _contactId);
            if (contact != null)
            {
                remarkName = string.IsNullOrWhiteSpace(contact.NickName) ? contact.Name : contact.NickName;
            }
            return remarkName;
        }

        #region [Query Server]

        /// <summary>
        /// 从服务端获取详细信息
        /// </summary>
        /// <param name="id"></param>
        private async void LoadContactFromServer(string id)
        {
            var userDetail = await _contactsManager.GetUserDetailAsync(id);
            // A null detail leaves every field as the constructor set it.
            if (userDetail == null)
            {
                return;
            }

            // The cache now holds the server record even for a non-friend, so later fallbacks in
            // GetNickOrUserName read the server's remark.
            _contact = userDetail.LocalUserAddress;
            //用户未被删除
            if (userDetail.IsDeleted == false)
            {
                // Only enables a command that is already visible; a deleted user does not disable
                // or hide it here.
                if (SendMessageCommand.IsVisible)
                {
                    SendMessageCommand.IsEnabled = true;
                }
            }

            var c = userDetail.LocalUserAddress;
            if (Phone.Value != c.Phone)
            {
                Phone.Value = c.Phone;
            }

            // Both sides are compared in display form, so a stored code string is converted by
            // GetResionDisplayName before comparison and again before assignment.
            if (Region.Value != GetResionDisplayName(c.Region))
            {
                Region.Value = GetResionDisplayName(c.Region);
            }


            if (Hospital.Value != c.Hospital)
            {
                Hospital.Value = c.Hospital;
            }


            if (RemarkName != c.RemarkName)
            {
                // Writes the backing field directly, which sends nothing to the server and raises
                // no RemarkName notification.
                _remarkName = c.RemarkName;
            }

            // Compares contents rather than references, and an empty server avatar never replaces
            // the one passed in; a page opened without an avatar takes the server's.
            if (ContactAvatarViewModel.SmallAvatar == null || !ContactAvatarViewModel.SmallAvatar.SequenceEqual(c.SmallAvatar))
            {
                if (c.SmallAvatar.Any())
                {
                    ContactAvatarViewModel.SmallAvatar = c.SmallAvatar;
                }
            }

            if (ContactAvatarViewModel.DisplayName != c.DisplayName)
            {
                ContactAvatarViewModel.DisplayName = c.DisplayName;
            }

            // The image token is only ever assigned here, so the avatar preview stays inactive
            // until the server load completes.
            if (ContactAvatarViewModel.AvatarImageToken != c.AvatarImageToken)
            {
                ContactAvatarViewModel.AvatarImageToken = c.AvatarImageToken;
            }
        }

        /// <summary>
        /// Only a value with exactly three "|"-separated parts is rewritten; null, empty,
        /// unseparated or other-length values come back unchanged. For China the result keeps three
        /// parts (country, province, city), while other countries drop the middle part and give
        /// "country|city".
        /// </summary>
        private string GetResionDisplayName(string region)
        {
            if (!string.IsNullOrEmpty(region) && region.Contains("|"))
            {
                var regionArray = region.Split(new string[] {"|"}, StringSplitOptions.None);
                if (regionArray.Length == 3)
                {
                    var country = RegionHelper.GetCountryName(regionArray[0]);
                    if (country == "中国" || country == "China")
                    {
                        var province = RegionHelper.GetChinaProvinceName(regionArray[1]);
                        var city = RegionHelper.GetChinaCityName(regionArray[1], regionArray[2]);
                        region = $"{country}|{province}|{city}";
                    }
                    else
                    {
                        var city = RegionHelper.GetOtherCountryCityName(regionArray[0], regionArray[2]);
                        region = $"{country}|{city}";
                    }
                }
            }

            return region;
        }

        #endregion [Query Server]

        /// <summary>
        /// 申请加好友
        /// </summary>
        /// <param name="obj"></param>
        private async void OnApplyFriend(object obj)
        {
            // Re-checked at click time because the friend list may have changed; existing friends
            // get a hint instead of the apply page.
            var contact = _contactsManager.ContactsAddresses.FirstOrDefault(m => m.Id == _contactId);
            if (contact == null)
            {
                await _uiManager.ShowPageAsync<IApplyFriendPageViewModel>(
                    new ApplyFriendPageViewModel(_contactId, false));
            }
            else
            {
                _uiManager.ShowHintMessage("AlreadyFriend");
            }
        }

        #region [Send Message]

        protected override async void OnSendMessage(object obj)
        {
            // Sending requires the contact to still be in the friend list, even if the button was
            // shown at construction.
            var contact = _contactsManager.ContactsAddresses.FirstOrDefault(m => m.Id == _contactId);
            if (contact == null)
            {
                _uiManager.ShowHintMessage("NotExistingInFriendsListOfOther");
                return;
            }


            var result = await _messageManager.CreateOneToOneChatAsync(contact);

            switch (result.CreateChatTableStatus)
            {
                case CreateChatTableStatus.Success:
                    {
                        await ChatTablePageCreator.ShowChatTablePage(result.ChatTable);
                        break;
                    }
                case CreateChatTableStatus.HasInvalidUsers:
                    {
                        _uiManager.ShowHintMessage("HasInvalidUsers");
                        break;
                    }
                case CreateChatTableStatus.NotFriends:
                    {
                        _uiManager.ShowHintMessage("NotExistingInFriendsListOfOther");
                        break;
                    }
                // On failure an existing local chat with this friend is opened instead; only when
                // none exists is a hint shown, chosen by whether the client is connected.
                case CreateChatTableStatus.Fail:
                    {
                        var localChatTable = _contactsManager.GetChatTablebyfriendId(contact.Id);
                        if (localChatTable != null)
                        {
                            await ChatTablePageCreator.ShowChatTablePage(localChatTable);
                        }
                        else
                        {
                            var mgr = AppManager.Instance.GetManager<IvCloudClientManager>();
                            _uiManager.ShowHintMessage(mgr.IsConnected ? "CreateChatTableFailed" : "NetworkDisconnection");
                        }
                        break;
                    }
            }
        }

        #endregion [Send Message]

        #region [Add Group Member]

        protected override async void OnAddMember(object o)
        {
            await _uiManager.ShowPageAsync<IAddGroupMemberPageViewModel>(new AddGroupMemberPageViewModel());
        }

        #endregion [Add Group Member]

        #region [Clear Chat Message]

        protected override async void OnClearChatMessages(object obj)
        {
            // Chat messages are removed only after the user confirms with Yes.
            var res = await _uiManager.ShowMessageBoxAsync("Prompt", "ConfirmClearChatMessage", MessageBoxButtonEnum.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                _contactsManager.RemoveFriendRelatedChat(_contactId, false);
            }
        }

        #endregion [Clear Chat Message]

        #region [Delete Friend]

        /// <summary>
        /// The page closes only when the delete call returns true; exceptions from the dialog or
        /// the delete are logged and the page stays open.
        /// </summary>
        protected override async void OnDeleteFriend(object obj)
        {
            try
            {
                var res = await _uiManager.ShowMessageBoxAsync(
                    "Prompt",
                    "ConfirmDeleteFriend",
                    MessageBoxButtonEnum.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    if (await _contactsManager.DeleteContactAsync(_contactId))
                    {
                        OnClosedRequest();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Delete friend error : {e}");
            }
        }

        #endregion [Delete Friend]

        public override void Dispose()
        {
            // Unsubscribing stops the long-lived contacts manager from holding a reference to this
            // view model and calling it after disposal.
            _contactsManager.ContactInfoUpdated -= OnContactInfoUpdated;
            base.Dispose();
        }
    }
}
