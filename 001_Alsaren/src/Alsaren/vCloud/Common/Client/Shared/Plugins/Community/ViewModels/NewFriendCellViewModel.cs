/*
 * Represents one pending friend or group-join application as a row with an accept action. The
 * constructor copies sender details from the application. While the application is still
 * unhandled, it also starts a background check that marks it accepted if the sender is already a
 * contact or already a group member. Accepting calls the contacts manager or the group manager,
 * depending on the application's runtime type. On failure the local record is deleted, and the row
 * is removed from the page's collections when that page is the one on screen.
 */
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class NewFriendCellViewModel : ContactBaseViewModel, Interfaces.INewFriendCellViewModel
    {
        /// <summary>
        /// The application record; its runtime type, friend or group-join, decides which branch
        /// each method takes.
        /// </summary>
        private readonly ApplyInfoBase _applyInfo;

        public Common.ViewModels.ButtonCommand TouchCommand { get; }

        public string SenderId { get; }
        public string GroupId { get; }

        public NewFriendCellViewModel(ApplyInfoBase applyInfo) : base("Accept")
        {
            _applyInfo = applyInfo;
            // GroupId stays null for friend applications, and the page uses that null to tell the
            // two kinds apart when it removes duplicates.
            if (applyInfo is LocalApplyJoinGroupInfo localJoinGroup)
            {
                GroupId = localJoinGroup.GroupId;
            }
            SenderId = applyInfo.SenderId;
            DisplayName = applyInfo.SenderName;
            SetUserAvatar(applyInfo.SmallAvatar);
            Summary = applyInfo.RequestMessage;
            HasBeenAdded = applyInfo.ApplyStatus == ApplyStatus.Accept;
            TouchCommand = new Common.ViewModels.ButtonCommand(OnTouchCommandExecute, "");
            // Only unhandled applications are checked again; accepted or rejected ones keep the
            // status they were stored with.
            if (applyInfo.ApplyStatus == ApplyStatus.Unhandle)
            {
                SyncApplyInfo();
            }
        }

        /// <summary>
        /// Runs without being awaited from the constructor, so the row can show as not added until
        /// this check finishes. The friend case reads the in-memory contact list. The group case
        /// fetches group details and checks the member list, and a null detail leaves the row as it
        /// is.
        /// </summary>
        private async void SyncApplyInfo()
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            if (_applyInfo is LocalApplyFriendInfo localFriend)
            {
                if (AppManager.Instance.GetManager<IContactsManager>().ContactsAddresses.FirstOrDefault(x => x.Id == localFriend.SenderId) != null)
                {
                    localFriend.ApplyStatus = ApplyStatus.Accept;
                    localDataManager.Store(localFriend);
                    HasBeenAdded = true;
                }
            }
            if (_applyInfo is LocalApplyJoinGroupInfo localGroup)
            {
                var groupDetai = await AppManager.Instance.GetManager<IGroupManager>().GetGroupDetailAsync(localGroup.GroupId);
                if (groupDetai != null)
                {
                    if (groupDetai.Members.FirstOrDefault(x => x.MemberId == localGroup.SenderId) != null)
                    {
                        localGroup.ApplyStatus = ApplyStatus.Accept;
                        localDataManager.Store(localGroup);
                        HasBeenAdded = true;
                    }
                }
            }
        }

        private void OnTouchCommandExecute(object obj)
        {
            UiManager.ShowPageAsync<Interfaces.IContactProfilePageViewModel>(new ContactProfilePageViewModel(_applyInfo.SenderId, DisplayName, Avatar, false));
        }
        /// <summary>
        /// Does nothing once the row is added. hasAccepted stays false if the record is neither
        /// kind, which also leads into the removal branch below.
        /// </summary>
        protected override async void AddCommandExecute(object obj)
        {
            try
            {
                if (!HasBeenAdded)
                {
                    bool hasAccepted = false;
                    if (_applyInfo is LocalApplyFriendInfo localFriend)
                    {
                        hasAccepted = await ContactsManager.AcceptBeFriendAsync(localFriend);
                        if (!hasAccepted)
                        {
                            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                            localFriend.ApplyStatus = ApplyStatus.Reject;
                            // The status is changed on the in-memory object, then the stored
                            // record is deleted by Id, so a later reload no longer lists it.
                            localDataManager.Delete<LocalApplyFriendInfo>(localFriend.Id);
                            UiManager.ShowHintMessage("AcceptApplyFriendFailed");
                        }
                    }
                    if (_applyInfo is LocalApplyJoinGroupInfo localGroup)
                    {
                        hasAccepted = await GroupManager.AcceptJoinIntoGroupAsync(localGroup);
                        if (!hasAccepted)
                        {
                            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                            localGroup.ApplyStatus = ApplyStatus.Reject;
                            localDataManager.Delete<LocalApplyJoinGroupInfo>(localGroup.Id);
                            UiManager.ShowHintMessage("AcceptApplyGroupFailed");
                        }
                    }
                    if (!hasAccepted)
                    {
                        if (UiManager.CurrentPage.ViewModel is NewFriendsPageViewModel pageViewModel)
                        {
                            pageViewModel.AllApplyFriends.Remove(this);
                            foreach (var newFriends in pageViewModel.ApplyFriends)
                            {
                                // HasBeenAdded here is this row's own flag, which is false inside
                                // this branch, so every row with the same SenderId is removed from
                                // each group, not just this one. ToList takes a snapshot, so the
                                // group can be edited during the loop.
                                var tmpFriends = newFriends.Where(x => x.SenderId == SenderId && !HasBeenAdded).ToList();
                                for (int i = tmpFriends.Count - 1; i >= 0; --i)
                                {
                                    newFriends.Remove(tmpFriends[i]);
                                }
                            }
                        }
                    }
                    HasBeenAdded = hasAccepted;
                }
            }
            catch (global::System.Exception ex)
            {
                Logger.WriteLineError($"Accept friend error:{ex}");
            }
        }

    }
}
