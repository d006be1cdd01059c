/*
 * Keeps the client's list of groups and a per-group cache of members in line with both the
 * community service and the local data store. Server events come in through the handlers
 * subscribed in the constructor, and UI calls come in through the async methods. Both paths change
 * _groups, GroupMembers and the stored LocalTableMember, LocalGroupAddress and
 * LocalApplyJoinGroupInfo rows together. LoadDataBeforeShowMainPage must run before anything that
 * reads GroupMembers, because that dictionary is created only there. Every group removal goes
 * through DeleteGroup, so the chat table, the cache and the store are cleared in one place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
    /// <summary>
    /// Group-specific address manager whose collection-change reporting comes from
    /// AddressManagerBase, fed by _groups.
    /// </summary>
    public class GroupManager : AddressManagerBase<LocalGroupAddress>, IGroupManager
    {
        /// <summary>
        /// Every add or remove is reported to OncollectionChangedCallback, so changes to this list
        /// reach the base class's address-change handling.
        /// </summary>
        private NotificationList<LocalGroupAddress> _groups;

        /// <summary>
        /// Keyed by group Id; each value is that group's cached members. This stays null until
        /// LoadLocalGroups creates it.
        /// </summary>
        public Dictionary<string, List<LocalTableMember>> GroupMembers { get; private set; }

        public IEnumerable<LocalGroupAddress> Groups => _groups;

        public event EventHandler<string> GroupMembersChanged;

        public event EventHandler<ApplyJoinInGroupEventArgs> JoinInGroupReceived;

        public GroupManager()
        {
            // The callback must be passed at construction so the list reports every later change.
            _groups = new NotificationList<LocalGroupAddress>(OncollectionChangedCallback);
            VCloudClientManager.Community.GroupsLoaded += OnGroupLoaded;
            VCloudClientManager.Community.ApplyJoinInGroupReceived += OnApplyJoinInGroupReceived;
            VCloudClientManager.Community.GroupMemberRemoved += OnGroupMemberRemoved;
            VCloudClientManager.Community.JoinGroupAllowed += OnJoinGroupAllowed;
            VCloudClientManager.Community.ContactInfoChanged += OnContactInfoChanged;
            VCloudClientManager.Community.GroupCreated += OnGroupCreated;
            VCloudClientManager.MessageCenter.ChatTableCreated += OnTableCreated;
            VCloudClientManager.Community.GroupDismissed += OnGroupDismissed;
        }

        /// <summary>
        /// Unsubscribes the same eight handlers the constructor attached, so a disposed manager no
        /// longer reacts to community or message events.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            VCloudClientManager.Community.GroupsLoaded -= OnGroupLoaded;
            VCloudClientManager.Community.ApplyJoinInGroupReceived -= OnApplyJoinInGroupReceived;
            VCloudClientManager.Community.GroupMemberRemoved -= OnGroupMemberRemoved;
            VCloudClientManager.Community.JoinGroupAllowed -= OnJoinGroupAllowed;
            VCloudClientManager.MessageCenter.ChatTableCreated -= OnTableCreated;
            VCloudClientManager.Community.GroupCreated -= OnGroupCreated;
            VCloudClientManager.Community.ContactInfoChanged -= OnContactInfoChanged;
            VCloudClientManager.Community.GroupDismissed -= OnGroupDismissed;
        }

        public void ClearCache()
        {
            // GroupMembers uses a null-conditional call because it is still null if
            // LoadLocalGroups has not run.
            _groups.Clear();
            GroupMembers?.Clear();
        }

        private void OncollectionChangedCallback(object sender, CollectionChangedArgs<LocalGroupAddress> e)
        {
            OnAddressCollectionChanged(e.AddedItems, e.RemovedItems);
        }

        /// <summary>
        /// Only display-name changes are handled; any other IChangedContactInfo is ignored. The new
        /// name is written both to every cached member object with that contact id, across all
        /// groups, and to every stored member row with it, so the cache and the store agree.
        /// </summary>
        private void OnContactInfoChanged(object sender, IChangedContactInfo e)
        {
            var nameChangedArg = e as ChangedContactDisplayName;
            if (nameChangedArg != null)
            {
                foreach (var localTableMemberses in GroupMembers.Values)
                {
                    var contact = localTableMemberses.FirstOrDefault(m => m.MemberId == nameChangedArg.ContactId);
                    if (contact != null)
                    {
                        contact.MemberName = nameChangedArg.DisplayName;
                    }
                }

                var joinedGroups =
                    LocalDataManager.GetMany<LocalTableMember>(m => m.MemberId == nameChangedArg.ContactId).ToList();

                joinedGroups.ForEach(m => m.MemberName = nameChangedArg.DisplayName);
                LocalDataManager.StoreMany(joinedGroups);
            }
        }

        public void LoadDataBeforeShowMainPage()
        {
            Logger.WriteLineInfo($"Begin {GetType().Name} OnLogin ");
            // LoadLocalGroups appends to _groups without clearing it, so a second load needs
            // ClearCache first to avoid duplicate entries.
            LoadLocalGroups();
            Logger.WriteLineInfo($"End {GetType().Name} OnLogin ");
        }

        /// <summary>
        /// Adds the joined group with an empty member list. Dictionary.Add throws if the group Id
        /// is already a key.
        /// </summary>
        private void OnJoinGroupAllowed(object sender, LocalGroupAddress e)
        {
            _groups.Add(e);
            GroupMembers.Add(e.Id, new List<LocalTableMember>());
        }

        /// <summary>
        /// If the removed member is the local account, the whole group is dropped locally;
        /// otherwise only that member is removed. Events for groups not in _groups are ignored.
        /// </summary>
        private void OnGroupMemberRemoved(object sender, GroupMemberRemovedArgs e)
        {
            var groupInfo = _groups.FirstOrDefault(m => m.Id == e.GroupId);
            if (groupInfo != null)
            {
                if (e.MemberId == LocalDataManager.AccountId)
                {
                    DeleteGroup(groupInfo);
                }
                else
                {
                    DeleteGroupMember(e.GroupId, e.MemberId);
                }
            }
        }

        /// <summary>
        /// Stored member rows marked IsRemoved are left out of the cache, so GroupMembers holds
        /// only current members at startup.
        /// </summary>
        private void LoadLocalGroups()
        {
            GroupMembers = new Dictionary<string, List<LocalTableMember>>();
            var localGroups = LocalDataManager.GetAll<LocalGroupAddress>().ToList();
            foreach (var group in localGroups)
            {
                _groups.Add(group);
                var groupMembers =
                    LocalDataManager.GetMany<LocalTableMember>(m => m.TableId == group.Id && !m.IsRemoved)
                        .ToList();
                GroupMembers.Add(group.Id, groupMembers);
            }
        }

        /// <summary>
        /// Reconciles _groups with the server's full group list. For example, with cached {A,B} and
        /// loaded {B,C}, C is added to the list and stored, and A goes through DeleteGroup.
        /// </summary>
        private void OnGroupLoaded(object sender, IList<LocalGroupAddress> newGroups)
        {
            // Both id sequences are lazy and re-read on each Contains, so they reflect _groups as
            // it is at the moment they are queried.
            var newGroupIds = newGroups.Select(n => n.Id);
            var oldGroupIds = _groups.Select(m => m.Id);
            // All changes happen inside the scope returned by LockOnCollectionChanged, which is
            // disposed when the block ends.
            using (_groups.LockOnCollectionChanged())
            {
                // This is materialized before AddRange, so the new groups are compared against the
                // old list only.
                var addedGroups = newGroups.Where(m => !oldGroupIds.Contains(m.Id)).ToList();
                if (addedGroups.Any())
                {
                    _groups.AddRange(addedGroups);
                    LocalDataManager.StoreMany(addedGroups);
                }

                // ToList is needed because DeleteGroup removes from _groups, so _groups must not
                // still be enumerating while it runs.
                var deletedGroups = _groups.Where(m => !newGroupIds.Contains(m.Id)).ToList();

                deletedGroups.ForEach(DeleteGroup);
            }
        }

        /// <summary>
        /// Duplicate creation events for an id already in _groups are ignored, so the group is
        /// neither added nor stored twice.
        /// </summary>
        private void OnGroupCreated(object sender, LocalGroupAddress groupAddress)
        {
            if (!_groups.Select(m => m.Id).Contains(groupAddress.Id))
            {
                _groups.Add(groupAddress);
                LocalDataManager.Store(groupAddress);
            }
        }

        private void OnGroupDismissed(object sender, string groupId)
        {
            var group = _groups.FirstOrDefault(x => x.Id == groupId);
            if (group != null)
            {
                DeleteGroup(group);
            }
        }

        /// <summary>
        /// Returns every stored join request, newest first by CreateTime.
        /// </summary>
        public IEnumerable<LocalApplyJoinGroupInfo> GetAllApplyJoinGroupInfInfoes()
        {
            return LocalDataManager.GetAll<LocalApplyJoinGroupInfo>().OrderByDescending(m => m.CreateTime);
        }

        /// <summary>
        /// On failure it logs the error and returns an empty list, so callers see an error the same
        /// way as a search with no match.
        /// </summary>
        public async Task<IEnumerable<LocalGroupAddress>> SearchGroupAddress(string keyword)
        {
            try
            {
                return await VCloudClientManager.Community.SearchGroupAddress(keyword);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Search group address failed {e}");
                return new List<LocalGroupAddress>();
            }
        }

        /// <summary>
        /// The server accepts first; local state changes only if that succeeds. If the group is
        /// cached, the sender's old member rows for that group are deleted before the new row is
        /// stored, so at most one row per sender and group remains. If the group is not cached, the
        /// request is stored as Reject and false is returned even though the server accepted it. An
        /// exception raised after the server call returns true still returns true.
        /// </summary>
        public async Task<bool> AcceptJoinIntoGroupAsync(LocalApplyJoinGroupInfo applyJoinGroupInfo)
        {
            var joinGroupResult = false;
            try
            {
                joinGroupResult =
                    await VCloudClientManager.Community.AcceptJoinIntoGroupAsync(applyJoinGroupInfo.Id);
                if (joinGroupResult)
                {
                    if (applyJoinGroupInfo.GroupId != null && GroupMembers.ContainsKey(applyJoinGroupInfo.GroupId))
                    {
                        var groupMember = new LocalTableMember
                        {
                            TableId = applyJoinGroupInfo.GroupId,
                            MemberId = applyJoinGroupInfo.SenderId,
                            SmallAvatar = applyJoinGroupInfo.SmallAvatar
                        };
                        GroupMembers[applyJoinGroupInfo.GroupId].Add(groupMember);
                        LocalDataManager.Delete<LocalTableMember>(m =>
                            m.MemberId == applyJoinGroupInfo.SenderId &&
                            m.TableId == applyJoinGroupInfo.GroupId);
                        LocalDataManager.Store(groupMember);
                        applyJoinGroupInfo.ApplyStatus = ApplyStatus.Accept;
                        LocalDataManager.Store(applyJoinGroupInfo);
                    }
                    else
                    {
                        applyJoinGroupInfo.ApplyStatus = ApplyStatus.Reject;
                        LocalDataManager.Store(applyJoinGroupInfo);
                        joinGroupResult = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Accept join into group async {e}");
            }

            return joinGroupResult;
        }

        /// <summary>
        /// A deleted group is removed locally, but the detail is still returned so the caller can
        /// see IsDeleted. A live group's members go through UpdateGroupMembers. The method returns
        /// null if the call throws.
        /// </summary>
        public async Task<GroupDetail> GetGroupDetailAsync(string groupId)
        {
            GroupDetail groupDetail = null;
            try
            {
                groupDetail = await VCloudClientManager.Community.GetGroupDetailAsync(groupId);
                if (groupDetail != null)
                {
                    if (groupDetail.IsDeleted)
                    {
                        var existingGroup = _groups.FirstOrDefault(m => m.Id == groupDetail.Id);
                        if (existingGroup != null)
                        {
                            DeleteGroup(existingGroup);
                        }
                    }
                    else
                    {
                        UpdateGroupMembers(groupDetail.Id, groupDetail.Members);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get group detail async failed {e}");
            }

            return groupDetail;
        }

        /// <summary>
        /// When the call throws, the caller gets a Fail result with an empty string as the first
        /// argument.
        /// </summary>
        public async Task<ApplyResultInfo> ApplyJoinIntoGroupAsync(string groupId, string description = "")
        {
            try
            {
                return await VCloudClientManager.Community.ApplyAsync(ApplyType.JoinGroup, groupId, description);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Apply join into group async failed {e}");
            }

            return new ApplyResultInfo(string.Empty, ApplyResult.Fail);
        }

        public async Task<CreateGroupOutcome> CreateGroupAsync(string groupName, IEnumerable<LocalUserAddress> members)
        {
            // The members are materialized once because they are used twice: first for the ids
            // sent to the server, then for the member rows built on success.
            var localUserAddresses = members as LocalUserAddress[] ?? members.ToArray();
            try
            {
                var createGroupOutcome = await VCloudClientManager.Community.CreateGroupAsync(groupName,
                    localUserAddresses.Select(m => m.Id).ToArray());
                if (createGroupOutcome.CreateGroupStatus == CreateGroupStatus.Success)
                {
                    var groupAddress = new LocalGroupAddress {Name = groupName, Id = createGroupOutcome.Id};
                    _groups.Add(groupAddress);
                    var localGroupMembers = localUserAddresses.Select(m => new LocalTableMember
                    {
                        MemberId = m.Id,
                        MemberName = m.DisplayName,
                        TableId = createGroupOutcome.Id,
                        SmallAvatar = m.SmallAvatar
                    }).ToList();
                    LocalDataManager.Store(groupAddress);
                    // The group is new, so it has no GroupMembers key yet; UpdateGroupMembers adds
                    // it, stores the rows and raises GroupMembersChanged.
                    UpdateGroupMembers(groupAddress.Id, localGroupMembers);
                }

                // A non-Success outcome is returned unchanged, with no local changes.
                return createGroupOutcome;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Create group async failed {e}");
            }

            return new CreateGroupOutcome(CreateGroupStatus.Fail);
        }

        /// <summary>
        /// Returns false without calling the server when the group is not in _groups. The group is
        /// deleted locally only after the server confirms the exit.
        /// </summary>
        public async Task<bool> ExitGroupAsync(string groupId)
        {
            var exitResult = false;
            var existingGroup = _groups.FirstOrDefault(m => m.Id == groupId);
            if (existingGroup != null)
            {
                try
                {
                    exitResult = await VCloudClientManager.Community.ExitFromGroupAsync(groupId);
                    if (exitResult)
                    {
                        DeleteGroup(existingGroup);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Exit group async failed {e}");
                }
            }

            return exitResult;
        }

        /// <summary>
        /// Changes no local state; removal of the group from the cache is done only by handlers
        /// such as OnGroupDismissed.
        /// </summary>
        public async Task<bool> DismissGroupAsync(string groupId)
        {
            if (_groups.FirstOrDefault(m => m.Id == groupId) != null)
            {
                try
                {
                    return await VCloudClientManager.Community.DismissGroupAsync(groupId);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"Dismiss group async failed {e}");
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// On Success the changes are applied to the store and then to the cache. Join requests
        /// sent by removed members are deleted. Stored rows for added members are revived by
        /// clearing IsRemoved, added members without a row get new rows, and stored rows for
        /// removed members are marked IsRemoved rather than deleted.
        /// </summary>
        public async Task<ChangeMemberStatus> ChangeGroupMembersAsync(string groupId,
            IEnumerable<LocalUserAddress> addedMembers,
            IEnumerable<LocalUserAddress> removedMembers)
        {
            // addedMembers is materialized once because it is read both for the ids and for
            // building new rows.
            var localUserAddresses = addedMembers as LocalUserAddress[] ?? addedMembers.ToArray();
            var newMemberIds = localUserAddresses.Select(m => m.Id).ToList();
            var removeMemberIds = removedMembers.Select(m => m.Id).ToList();
            try
            {
                var changedGroupMember =
                    await VCloudClientManager.Community.ChangeGroupMembersAsync(groupId, newMemberIds, removeMemberIds);
                if (changedGroupMember.ChangeMemberStatus == ChangeMemberStatus.Success)
                {
                    if (removeMemberIds.Count > 0)
                    {
                        // ToList copies the requests first, so deleting while looping does not
                        // touch the sequence being read.
                        foreach (var info in LocalDataManager.GetAll<LocalApplyJoinGroupInfo>().ToList())
                        {
                            if (removeMemberIds.Any(d => d == info.SenderId))
                            {
                                LocalDataManager.Delete<LocalApplyJoinGroupInfo>(info.Id);
                            }
                        }
                    }

                    var localTableMemberList = new List<LocalTableMember>();
                    // Example: adding u1 and u2 where only u1 has a stored row for this group.
                    // u1's row is revived and u2 gets a new row, so both end up in
                    // localTableMemberList.
                    var existedTableMembers =
                        LocalDataManager
                            .GetMany<LocalTableMember>(m => newMemberIds.Contains(m.MemberId) && m.TableId == groupId)
                            .ToList();
                    existedTableMembers.ForEach(m => m.IsRemoved = false);
                    localTableMemberList.AddRange(existedTableMembers);
                    // This query is lazy and runs only when AddRange reads it, after
                    // existedTableMembers is complete.
                    var addedTableMember = localUserAddresses.Where(u =>
                            existedTableMembers.All(m => m.MemberId != u.Id))
                        .Select(m => new LocalTableMember
                        {
                            MemberId = m.Id,
                            SmallAvatar = m.SmallAvatar,
                            MemberName = m.DisplayName,
                            TableId = groupId
                        });
                    localTableMemberList.AddRange(addedTableMember);
                    var removeTableMember = LocalDataManager
                        .GetMany<LocalTableMember>(m =>
                            removeMemberIds.Contains(m.MemberId) && m.TableId == groupId)
                        .ToList();
                    foreach (var removeMember in removeTableMember)
                    {
                        removeMember.IsRemoved = true;
                    }

                    LocalDataManager.StoreMany(removeTableMember);
                    LocalDataManager.StoreMany(localTableMemberList);
                    // The cache is updated only when the group is cached; otherwise only the store
                    // changes.
                    if (GroupMembers.ContainsKey(groupId))
                    {
                        GroupMembers[groupId].AddRange(localTableMemberList);
                        GroupMembers[groupId].RemoveAll(m => removeMemberIds.Contains(m.MemberId));
                        GroupMembersChanged?.Invoke(this, groupId);
                    }
                }

                return changedGroupMember.ChangeMemberStatus;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Change Group Members Async {e}");
                return ChangeMemberStatus.Fail;
            }
        }

        /// <summary>
        /// For a non-group table, all stored member rows are replaced with the table's members. For
        /// a group, the member list is merged through UpdateGroupMembers so that departed members
        /// are kept as IsRemoved.
        /// </summary>
        private void OnTableCreated(object sender, LocalChatTable e)
        {
            var localTableMembers = e.TableMembers.ToList();
            var groupId = e.Id;
            if (!e.IsGroup)
            {
                LocalDataManager.Delete<LocalTableMember>(m => m.TableId == groupId);
                LocalDataManager.StoreMany(localTableMembers);
            }
            else
            {
                UpdateGroupMembers(groupId, localTableMembers);
            }
        }

        /// <summary>
        /// Replaces the cached members of a group and stores only the difference from the local
        /// store. Members that are gone are marked IsRemoved rather than deleted, new ones are
        /// stored, and rows present in both are left untouched unless marked IsRemoved, which is cleared.
        /// </summary>
        private void UpdateGroupMembers(string groupId, List<LocalTableMember> localTableMembers)
        {
            // needReload stays false only when the group is cached and its list matches the new
            // one element by element, using LocalTableMember's Equals.
            var needReload = false;
            if (!GroupMembers.ContainsKey(groupId))
            {
                GroupMembers.Add(groupId, localTableMembers);
                needReload = true;
            }
            else if (!GroupMembers[groupId].SequenceEqual(localTableMembers))
            {
                needReload = true;
            }

            if (needReload)
            {
                // This query is not materialized, so each of the Where calls below runs it again
                // against the store.
                var oldLocalTableMembers = LocalDataManager.GetMany<LocalTableMember>(m =>
                    m.TableId == groupId);

                // Example: stored {a, b(IsRemoved), c} and new {b, d}. Then a and c are marked
                // IsRemoved, d is added, and b is revived.
                var removedLocalMembers = oldLocalTableMembers.Where(m =>
                    localTableMembers.All(t => t.MemberId != m.MemberId)).ToList();

                var addedLocalMembers = localTableMembers.Where(x =>
                    oldLocalTableMembers.All(t => t.MemberId != x.MemberId)).ToList();

                foreach (var member in removedLocalMembers)
                {
                    member.IsRemoved = true;
                }

                var revivedLocalMembers = oldLocalTableMembers.Where(m =>
                    m.IsRemoved && localTableMembers.Any(t => t.MemberId == m.MemberId)).ToList();
                revivedLocalMembers.ForEach(m => m.IsRemoved = false);

                LocalDataManager.StoreMany(removedLocalMembers);
                LocalDataManager.StoreMany(revivedLocalMembers);
                LocalDataManager.StoreMany(addedLocalMembers);
                // The cache takes the caller's list as is, which makes it the current member set
                // for this group.
                GroupMembers[groupId] = localTableMembers;
                GroupMembersChanged?.Invoke(this, groupId);
            }
        }

        /// <summary>
        /// Order matters: the chat table is removed and the group leaves _groups, which raises the
        /// collection callback, before the stored row is deleted. Member rows and join requests are
        /// cleared only when GroupMembers has an entry for the group.
        /// </summary>
        private void DeleteGroup(LocalGroupAddress existingGroup)
        {
            AppManager.Instance.GetManager<IMessageManager>().RemoveChatTable(existingGroup.Id, true);
            _groups.Remove(existingGroup);
            LocalDataManager.Delete(existingGroup);
            if (GroupMembers.ContainsKey(existingGroup.Id))
            {
                LocalDataManager.Delete<LocalTableMember>(m => m.TableId == existingGroup.Id);
                if (GroupMembers.TryGetValue(existingGroup.Id, out var members))
                {
                    // Requests are matched by SenderId against this group's members only, not by
                    // GroupId, so a member's requests for any group are deleted.
                    foreach (var info in LocalDataManager.GetAll<LocalApplyJoinGroupInfo>().ToList())
                    {
                        if (members.Any(d => d.MemberId == info.SenderId))
                        {
                            LocalDataManager.Delete<LocalApplyJoinGroupInfo>(info.Id);
                        }
                    }
                }

                GroupMembers.Remove(existingGroup.Id);
            }
        }

        /// <summary>
        /// Unlike ChangeGroupMembersAsync, this deletes the stored row outright instead of marking
        /// it IsRemoved. Nothing happens when the group or member is not cached.
        /// </summary>
        private void DeleteGroupMember(string groupId, string memberId)
        {
            if (GroupMembers.ContainsKey(groupId))
            {
                var existingMember =
                    GroupMembers[groupId].FirstOrDefault(m => m.MemberId == memberId && m.TableId == groupId);
                if (existingMember != null)
                {
                    GroupMembers[groupId].Remove(existingMember);
                    LocalDataManager.Delete(existingMember);
                    GroupMembersChanged?.Invoke(this, groupId);
                }
            }
        }

        /// <summary>
        /// The request is stored with status Unhandle and the local time before JoinInGroupReceived
        /// is raised, so listeners can already read it through GetAllApplyJoinGroupInfInfoes.
        /// </summary>
        private void OnApplyJoinInGroupReceived(object sender, ApplyJoinInGroupEventArgs e)
        {
            LocalDataManager.Store(new LocalApplyJoinGroupInfo
            {
                Id = e.AppllyId,
                SenderId = e.SenderId,
                CreateTime = DateTime.Now,
                GroupId = e.GroupId,
                ApplyStatus = ApplyStatus.Unhandle,
                RequestMessage = e.ApplyMessage,
                SenderName = e.SenderName,
                SmallAvatar = e.SenderSmallAvatar
            });
            JoinInGroupReceived?.Invoke(this, e);
        }
    }
}
