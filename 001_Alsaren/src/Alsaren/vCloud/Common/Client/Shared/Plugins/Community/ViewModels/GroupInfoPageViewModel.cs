/*
 * Holds two view models for group pages. GroupListCellViewModel wraps one group for a list row.
 * Tapping it opens a GroupInfoPageViewModel, and deleting it dismisses the group if the current
 * account created it, or exits it otherwise. GroupInfoPageViewModel shows the group's name, member
 * count and member list, and offers member, chat and group commands. Command visibility is set in
 * two steps: first from whether the group is in the manager's Groups, then asynchronously from the
 * group detail's creator. That detail, stored in _groupDetail, is also needed by delete-and-exit
 * and send-message, which do nothing until it has loaded. Closing the page unhooks and disposes
 * the member list.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class GroupListCellViewModel : DeletedViewModel
    {
        private readonly IGroupManager _groupManager;
        private readonly IUIManager _uiManager;

        public LocalGroupAddress GroupAddress { get; }

        public string Name => GroupAddress.DisplayName;

        public string Id => GroupAddress.Id;

        /// <summary>
        /// The default group avatar is loaded on every read, not stored.
        /// </summary>
        public byte[] Avatar => Common.Utilities.LoadImageHelper.LoadDefaultGroupAvatar();

        public ICommand TappedCommand { get; }

        public GroupListCellViewModel(LocalGroupAddress address)
        {
            GroupAddress = address;
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            TappedCommand = new RelayCommand(OnTappedCommand);
        }

        private async void OnTappedCommand()
        {
            await _uiManager.ShowPageAsync<IGroupInfoPageViewModel>(
                new GroupInfoPageViewModel(GroupAddress.Id, GroupAddress.DisplayName));
        }

        public override async void OnExecuteDelete(object obj)
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var groupInfo = await _groupManager.GetGroupDetailAsync(GroupAddress.Id);
            // If the detail is null or the creator is another account, the group is exited rather
            // than dismissed.
            if (groupInfo != null && groupInfo.Creator.Id == localDataManager.AccountId)
            {
                await _groupManager.DismissGroupAsync(GroupAddress.Id);
            }
            else
            {
                await _groupManager.ExitGroupAsync(GroupAddress.Id);
            }
        }
    }

    /// <summary>
    /// group info page view model
    /// </summary>
    public class GroupInfoPageViewModel : ProfilePageBaseViewModel, IGroupInfoPageViewModel
    {
        private readonly IUIManager _uiManager;
        private readonly IGroupManager _groupManager;

        private readonly string _groupId;

        private GroupDetail _groupDetail;

        private string _groupName;

        public string GroupName
        {
            get => _groupName;
            set
            {
                if (_groupName == value)
                    return;
                _groupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        /// <summary>
        /// This is recomputed on each read. For example, name "Team" with 5 members gives "Team
        /// (5)".
        /// </summary>
        public string GroupSummary => $"{GroupName} ({GroupMemberListViewModel.GroupMembers.Count})";

        /// <summary>
        ///  Group member list
        /// </summary>
        public GroupMemberListViewModel GroupMemberListViewModel { get; }

        /// <summary>
        /// Apply to group button
        /// </summary>
        public ButtonCommand ApplyGroupCommand { get; }

        public ImageCommand DeleteMemberCommand { get; }

        public ICommand ShowProfileCommand { get; }

        /// <summary>
        /// group info page view model
        /// </summary>
        public GroupInfoPageViewModel(string groupId, string groupName)
        {
            GroupName = groupName;
            _groupId = groupId;
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            GroupMemberListViewModel = new GroupMemberListViewModel(groupId, true);
            // Subscribing here keeps GroupSummary's count in step with the member list.
            // OnClosedRequest removes the subscription.
            GroupMemberListViewModel.GroupMembers.CollectionChanged += OnGroupMembersCollectionChanged;

            DeleteCommand.Description = "DeleteAndExit";
            SendMessageCommand.Description = "SendMessage";
            ApplyGroupCommand = new ButtonCommand(OnApplyGroup, "ApplyGroup") {IsVisible = false};
            DeleteMemberCommand = new ImageCommand("DeleteMember", OnDeleteMember, "DeleteMembers");
            ShowProfileCommand = new RelayCommand(ShowProfileView);

            // A group missing from the manager's Groups hides the delete, send, delete-member and
            // add-member commands and shows only the apply command.
            if (_groupManager.Groups.FirstOrDefault(g => g.Id == groupId) == null)
            {
                DeleteCommand.IsVisible = false;
                SendMessageCommand.IsVisible = false;
                ApplyGroupCommand.IsVisible = true;
                DeleteMemberCommand.IsVisible = false;
                AddMemberCommand.IsVisible = false;
            }

            // The call is async void, so the constructor returns before the group detail arrives.
            // Visibility can then narrow later.
            SetMemberCommandsVisibility();
        }

        private async void SetMemberCommandsVisibility()
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var account = localDataManager.AccountId;
            _groupDetail = await _groupManager.GetGroupDetailAsync(_groupId);
            // Only a loaded detail whose creator is another account hides the member commands. A
            // null detail keeps the constructor's visibility, so a member group stays fully
            // visible until then.
            if (_groupDetail != null && _groupDetail.Creator.Id != account)
            {
                DeleteMemberCommand.IsVisible = false;
                AddMemberCommand.IsVisible = false;
            }
        }

        private void ShowProfileView(object args)
        {
            // Only a GroupMemberViewModel argument opens a profile page. Any other argument is
            // ignored.
            switch (args)
            {
                case GroupMemberViewModel memberViewModel:
                    var profilePage = new ContactProfilePageViewModel(memberViewModel.MemberId,
                        memberViewModel.DisplayName, memberViewModel.Icon, false);
                    // The page is shown without awaiting it.
                    _uiManager.ShowPageAsync<IContactProfilePageViewModel>(profilePage, false, true);
                    break;
            }
        }

        private void OnDeleteMember(object o)
        {
            _uiManager.ShowPageAsync<IDeleteGroupMemberPageViewModel>(new DeleteGroupMemberPageViewModel(_groupId));
        }

        private void OnGroupMembersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the member collection re-announces GroupSummary, so its count is read
            // again.
            OnPropertyChanged(() => GroupSummary);
        }

        private async void OnApplyGroup(object obj)
        {
            await _uiManager.ShowPageAsync<IApplyFriendPageViewModel>(
                new ApplyFriendPageViewModel(_groupId, true));
        }

        #region Override

        protected override async void OnAddMember(object o)
        {
            await _uiManager.ShowPageAsync<IAddGroupMemberPageViewModel>(
                new AddGroupMemberPageViewModel(_groupId));
        }

        protected override async void OnClearChatMessages(object obj)
        {
            var result = await _uiManager.ShowMessageBoxAsync("Prompt", "ConfirmClearChatMessage",
                MessageBoxButtonEnum.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Chat messages are removed only if the group is still in the manager's Groups.
                // Answering No does nothing.
                var groupInfo = _groupManager.Groups.FirstOrDefault(m => m.Id == _groupId);
                if (groupInfo != null)
                {
                    var messageManager = AppManager.Instance.GetManager<IMessageManager>();
                    messageManager.RemoveChatTable(_groupId, false);
                }
            }
        }

        protected override async void OnDeleteFriend(object obj)
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            // Until the detail has loaded, or if loading returned null, this does nothing and the
            // page stays open.
            if (_groupDetail != null)
            {
                if (_groupDetail.Creator.Id == localDataManager.AccountId)
                    await _groupManager.DismissGroupAsync(_groupId);
                else
                    await _groupManager.ExitGroupAsync(_groupId);
                // The page closes after either a dismiss or an exit has been awaited.
                OnClosedRequest();
            }
        }

        protected override async void OnSendMessage(object obj)
        {
            var messageManager = AppManager.Instance.GetManager<IMessageManager>();
            // A group chat is created and shown only once the detail is available.
            if (_groupDetail != null)
            {
                var chatTable = messageManager.CreateGroupChat(_groupDetail);
                await ChatTablePageCreator.ShowChatTablePage(chatTable);
            }
        }

        protected override void OnClosedRequest()
        {
            // The handler is removed before the member list is disposed, and the base close
            // request runs last.
            GroupMemberListViewModel.GroupMembers.CollectionChanged -= OnGroupMembersCollectionChanged;
            GroupMemberListViewModel.Dispose();
            base.OnClosedRequest();
        }

        #endregion
    }
}
