/*
 * Keeps the group member grid for one group in step with local data and with change notices from
 * the group manager. Members are read from local storage and merged into GroupMembers by member
 * id, and each add or removal raises GroupMemberViewModelChanged. When the group's creator is
 * signed in on a mobile device, add and delete buttons are appended. A private list mirrors
 * GroupMembers, and the merge and the button step change both only under one shared lock. Dispose
 * detaches from the group manager's event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Models;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    public class GroupMemberListViewModel : ViewModel, ISlidableGridViewModel
    {
        private readonly IGroupManager _groupManager;
        private readonly IAccountManager _accountManager;
        private readonly ILocalDataManager _localDataManager;
        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// Mirror of GroupMembers, used to find which member ids are already shown; kept in step
        /// with it under _locker.
        /// </summary>
        private readonly List<GroupMemberBaseViewModel> _groupMemberViewModels;
        private readonly object _locker = new object();
        /// <summary>
        /// Passed unchanged into the arguments of every change event this class raises.
        /// </summary>
        private readonly bool _commandEnable;
        private readonly string _groupId;

        private int _rowNumber;

        private GroupDetail _groupDetail;

        public int RowNumber
        {
            get => _rowNumber;
            set
            {
                if (_rowNumber == value)
                {
                    return;
                }

                _rowNumber = value;
                OnPropertyChanged(nameof(RowNumber));
            }
        }

        public ObservableCollection<GroupMemberBaseViewModel> GroupMembers { get; }

        public event EventHandler<GroupMemberChangedArgs<GroupMemberViewModel>> GroupMemberViewModelChanged;
        public event EventHandler<GroupMemberChangedArgs<GroupMemberButtonViewModel>> GroupMemberButtonViewModelChanged;

        /// <summary>
        /// On a mobile device the constructor does not load data, so the owner has to call
        /// InitDatas itself; that is also the only path on which the buttons can be added.
        /// </summary>
        public GroupMemberListViewModel(string groupId, bool commadEnable = true)
        {
            _groupId = groupId;
            _commandEnable = commadEnable;
            _groupManager = AppManager.Instance.GetManager<IGroupManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _groupMemberViewModels = new List<GroupMemberBaseViewModel>();
            GroupMembers = new ObservableCollection<GroupMemberBaseViewModel>();
            _groupManager.GroupMembersChanged += OnGroupMemberChanged;

            if (_platformManager.LoginSource != LoginSource.MobileDevice)
            {
                InitDatas();
            }
        }

        public void InitDatas()
        {
            // Only members of this group that are not marked removed are loaded; the server step
            // then runs without being awaited, so InitDatas returns before it ends.
            List<LocalTableMember> localTableMembers =
                _localDataManager
                    .GetMany<LocalTableMember>(m => m.TableId == _groupId && !m.IsRemoved).ToList();
            FillDatas(localTableMembers);
            SyncMemberFromServer();                        
        }

        /// <summary>
        /// Fetches the group detail and, if it exists and the current account is its creator on a
        /// mobile device, appends the operation buttons; any other case leaves the grid as it is.
        /// </summary>
        private async void SyncMemberFromServer()
        {
            AccountDetail account = _accountManager.CurrentAccountDetail;
            _groupDetail = await _groupManager.GetGroupDetailAsync(_groupId);

            if (_groupDetail !=null && _platformManager.LoginSource == LoginSource.MobileDevice)
            {                
                if (_groupDetail.Creator.Id == account.Id)
                {
                    AddButtons();
                }
            }
        }

        /// <summary>
        /// Merges a member list into the grid by member id: ids not yet shown become new view
        /// models appended at the end, and shown members missing from the list are removed. For
        /// example, with A and B shown plus the buttons, a list of B and C appends C, removes A,
        /// and raises one event carrying C as added and A as removed.
        /// </summary>
        private void FillDatas(List<LocalTableMember> localTableMembers)
        {
            lock (_locker)
            {
                List<string> ids = _groupMemberViewModels.Select(c => c.MemberId).ToList();
                List<string> localMemberIds = localTableMembers.Select(x => x.MemberId).ToList();

                List<LocalTableMember> newMembers =
                    localTableMembers.Where(t => !ids.Contains(t.MemberId)).ToList();
                List<GroupMemberViewModel> viewModels =
                    newMembers.Select(c => new GroupMemberViewModel(c)).ToList();

                // Button view models are skipped here; they are built with a null member and have
                // no MemberId to match.
                List<GroupMemberBaseViewModel> removedMembers =
                    _groupMemberViewModels.Where(t => t is GroupMemberViewModel && !localMemberIds.Contains(t.MemberId)).ToList();
                List<GroupMemberViewModel> removedViewModels = new List<GroupMemberViewModel>();

                if (newMembers.Any())
                {
                    viewModels.ForEach(t => { GroupMembers.Add(t); });
                    _groupMemberViewModels.AddRange(viewModels);
                    // RowNumber follows the count of GroupMembers, which includes any buttons.
                    RowNumber = GroupMembers.Count;
                }

                if (removedMembers.Any())
                {
                    foreach (GroupMemberBaseViewModel memberViewModel in removedMembers)
                    {
                        GroupMembers.Remove(memberViewModel);
                        _groupMemberViewModels.Remove(memberViewModel);
                        if (memberViewModel is GroupMemberViewModel member)
                        {
                            removedViewModels.Add(member);
                        }
                    }

                    RowNumber = GroupMembers.Count;
                }

                // No event is raised when the list matches what is already shown.
                if (newMembers.Any() || removedViewModels.Any())
                {
                    GroupMemberViewModelChanged?.Invoke(this, new GroupMemberChangedArgs<GroupMemberViewModel>(viewModels, removedViewModels, _commandEnable));
                }
            }
        }

        /// <summary>
        /// Each call builds two new buttons for this group and appends them after the members,
        /// announcing them before they are added to GroupMembers.
        /// </summary>
        public void AddButtons()
        {
            List<GroupOperationButton> groupOperationButtons = new List<GroupOperationButton>()
            {
                new GroupOperationButton()
                {
                    Icon = LoadImageHelper.LoadImageBytes("AddMember", false),
                    ButtonType = ButtonTypeEnum.Add,
                    GroupId = _groupId
                },
                new GroupOperationButton()
                {
                    Icon = LoadImageHelper.LoadImageBytes("DeleteMember", false),
                    ButtonType = ButtonTypeEnum.Delete,
                    GroupId = _groupId
                },
            };

            lock (_locker)
            {
                var models = groupOperationButtons.Select(g => new GroupMemberButtonViewModel(g)).ToList();
                GroupMemberButtonViewModelChanged?.Invoke(this, new GroupMemberChangedArgs<GroupMemberButtonViewModel>(models, null,_commandEnable));
                models.ForEach(g =>
                {
                    GroupMembers.Add(g);
                });

                _groupMemberViewModels.AddRange(models);
            }
        }

        /// <summary>
        /// The event argument is a group id; notices for other groups are ignored, and for this
        /// group the manager's current member list for it is merged in.
        /// </summary>
        private void OnGroupMemberChanged(object sender, string e)
        {
            if (e == this._groupId)
            {
                FillDatas(_groupManager.GroupMembers[_groupId]);
            }
        }

        public override void Dispose()
        {
            // Unsubscribing first keeps later notices from the manager from reaching this view
            // model after its lists are cleared.
            _groupManager.GroupMembersChanged -= OnGroupMemberChanged;
            _groupMemberViewModels.Clear();
            GroupMembers.Clear();
            base.Dispose();
        }
    }
}
