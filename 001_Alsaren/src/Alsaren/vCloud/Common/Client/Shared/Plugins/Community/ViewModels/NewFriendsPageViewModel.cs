/*
 * Builds the page listing incoming friend and group-join applications. On construction it loads
 * stored applications from both managers and splits them into a recent group and an older group by
 * creation time. From these it fills ApplyFriends, the visible groups, and AllApplyFriends, a flat
 * list without duplicates. It also subscribes to the managers' events, so new applications arrive
 * live in the recent group, and Dispose removes those handlers. NewFriendCellViewModel removes
 * rows from both collections when an accept fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class NewFriendsPageViewModel : BasePageViewModel, Interfaces.INewFriendsPageViewModel
    {
        private readonly IContactsManager _contactsManager;
        private readonly IGroupManager _groupManager;
        /// <summary>
        /// Raw records gathered once at construction; only DivideData reads them.
        /// </summary>
        private readonly List<ApplyInfoBase> _applyInfoList;
        /// <summary>
        /// These two groups are created once and reused, so they stay the same objects whether or
        /// not they are currently in ApplyFriends.
        /// </summary>
        private readonly NewFriendsGroupViewModel _nearlyApplyFriends;
        private readonly NewFriendsGroupViewModel _formerApplyFriends;
        private bool _hasNewFriends;

        public ObservableCollection<NewFriendsGroupViewModel> ApplyFriends { get; }
        public ObservableCollection<Interfaces.INewFriendCellViewModel> AllApplyFriends { get; }
        public bool HasNewFriends
        {
            get
            {
                return _hasNewFriends;
            }
            set
            {
                // Raises a change only when the value flips, so repeated true assignments from new
                // arrivals notify once.
                if (_hasNewFriends != value)
                {
                    _hasNewFriends = value;
                    OnPropertyChanged("HasNewFriends");
                }
            }
        }

        public ICommand AddContactsCommand { get; }
        public NewFriendsPageViewModel()
        {
            _contactsManager = AppManager.Instance.GetManager<IContactsManager>();
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            AddContactsCommand = new ButtonCommand(AddContactsExecute, "");
            ApplyFriends = new ObservableCollection<NewFriendsGroupViewModel>();
            AllApplyFriends = new ObservableCollection<Interfaces.INewFriendCellViewModel>();
            _applyInfoList = new List<ApplyInfoBase>();
            _nearlyApplyFriends = new NewFriendsGroupViewModel("NearlyThreeDays");
            _formerApplyFriends = new NewFriendsGroupViewModel("ThreeDaysAgo");
            _contactsManager.ApplyBeFriendReceived += OnApplyBeFriendReceived;
            _groupManager.JoinInGroupReceived += JoinInGroupReceived;
            GetApplyFriendsList();
            // With no stored applications, ApplyFriends stays empty and HasNewFriends stays false
            // until an event arrives.
            if (_applyInfoList.Any())
            {
                DivideData();
                HasNewFriends = true;
            }
        }
        /// <summary>
        /// The managers hold a reference to this page through these handlers; removing them stops
        /// events from reaching a disposed page.
        /// </summary>
        public override void Dispose()
        {
            _contactsManager.ApplyBeFriendReceived -= OnApplyBeFriendReceived;
            _groupManager.JoinInGroupReceived -= JoinInGroupReceived;
            base.Dispose();
        }
        private void GetApplyFriendsList()
        {
            // A null result from either manager is treated like an empty list, and friend
            // applications come before group-join ones in the combined list.
            var friendApplys = _contactsManager.GetAllApplyBeFriendInfoes()?.ToList();
            var joinGroupApplys = _groupManager.GetAllApplyJoinGroupInfInfoes()?.ToList();
            if (friendApplys != null && friendApplys.Any())
            {
                _applyInfoList.AddRange(friendApplys);
            }
            if (joinGroupApplys != null && joinGroupApplys.Any())
            {
                _applyInfoList.AddRange(joinGroupApplys);
            }
        }

        private void DivideData()
        {
            foreach (var friend in _applyInfoList)
            {
                if (IsNearlyApplys(friend.CreateTime))
                {
                    _nearlyApplyFriends.Add(new NewFriendCellViewModel(friend));
                }
                else
                {
                    _formerApplyFriends.Add(new NewFriendCellViewModel(friend));
                }
            }
            // Only non-empty groups are shown, recent first; the flat list is then built from the
            // shown groups in that order.
            if (_nearlyApplyFriends.Any())
            {
                ApplyFriends.Add(_nearlyApplyFriends);
            }
            if (_formerApplyFriends.Any())
            {
                ApplyFriends.Add(_formerApplyFriends);
            }
            AddFriends(ApplyFriends.SelectMany(g => g));
        }

        /// <summary>
        /// Compares the absolute gap to the current local time, so future timestamps count as
        /// recent too. TimeSpan.Days truncates: a gap of 3 days 20 hours gives 3 and is recent,
        /// while 4 days 1 hour gives 4 and goes to the older group.
        /// </summary>
        private bool IsNearlyApplys(DateTime createTime)
        {
            var dt = new TimeSpan(createTime.Ticks);
            var now = new TimeSpan(DateTime.Now.Ticks);
            var t = dt.Subtract(now).Duration();
            return t.Days <= 3;
        }

        /// <summary>
        /// Group applications are unique per GroupId and SenderId pair. A friend application is
        /// skipped if any entry, including a group one, already has its SenderId. Rows already
        /// present are skipped, so passing a whole group again adds only the new ones.
        /// </summary>
        private void AddFriends(IEnumerable<Interfaces.INewFriendCellViewModel> friends)
        {
            foreach (var friend in friends)
            {
                if (friend.GroupId != null)
                {
                    if (!AllApplyFriends.Any(f => f.GroupId != null && f.GroupId == friend.GroupId && f.SenderId == friend.SenderId))
                    {
                        AllApplyFriends.Add(friend);
                    }
                }
                else
                {
                    if (!AllApplyFriends.Any(f => f.SenderId == friend.SenderId))
                    {
                        AllApplyFriends.Add(friend);
                    }
                }
            }
        }

        private void OnApplyBeFriendReceived(object sender, ApplyBeFriendEventArgs e)
        {
            // When the recent group is empty it is shown again. The new row enters AllApplyFriends
            // once it is in the group.
            if (!_nearlyApplyFriends.Any())
            {
                ApplyFriends.Add(_nearlyApplyFriends);
                AddFriends(_nearlyApplyFriends);
            }
            var applyItem = new LocalApplyFriendInfo
            {
                SenderId = e.SenderId,
                SenderName = e.SenderName,
                SmallAvatar = e.SenderSmallAvatar,
                RequestMessage = e.ApplyMessage,
                ApplyStatus = ApplyStatus.Unhandle,
                CreateTime = DateTime.Now
            };
            Logger.WriteLineInfo($"create new friend cell view model (SenderName:{e.SenderName},SenderId:{e.SenderId},AppllyId:{e.AppllyId}");
            // Friend applications go to the top of the recent group, while group-join applications
            // below are appended at its end.
            _nearlyApplyFriends.Insert(0, new NewFriendCellViewModel(applyItem));
            AddFriends(_nearlyApplyFriends);
            HasNewFriends = true;
        }

        private void JoinInGroupReceived(object sender, ApplyJoinInGroupEventArgs e)
        {
            if (!_nearlyApplyFriends.Any())
            {
                // If the older group is already shown, the recent group is appended after it, so
                // it then appears second.
                ApplyFriends.Add(_nearlyApplyFriends);
                AddFriends(_nearlyApplyFriends);
            }
            var joinGroupItem = new LocalApplyJoinGroupInfo
            {
                GroupId = e.GroupId,
                SenderId = e.SenderId,
                SenderName = e.SenderName,
                SmallAvatar = e.SenderSmallAvatar,
                RequestMessage = e.ApplyMessage,
                ApplyStatus = ApplyStatus.Unhandle,
                CreateTime = DateTime.Now
            };
            _nearlyApplyFriends.Add(new NewFriendCellViewModel(joinGroupItem));
            AddFriends(_nearlyApplyFriends);
            HasNewFriends = true;
        }

        private async void AddContactsExecute(object obj)
        {
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<Interfaces.IContactsListPageViewModel>(null, false, true);
        }

    }
    class NewFriendsGroupViewModel : ObservableCollection<Interfaces.INewFriendCellViewModel>
    {
        public string Title { get; set; }
        public NewFriendsGroupViewModel(string title)
        {
            Title = TranslateHelper.Translate(title);
        }
    }
}
