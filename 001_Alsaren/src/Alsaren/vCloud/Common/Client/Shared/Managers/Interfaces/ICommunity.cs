/*
 * Community feature covering contacts, groups and applications to join them. Its events report
 * loaded contact and group lists, incoming friend and group-join applications, friend deletions,
 * member removals, accepted friendships and joins, contact info changes, and group creation or
 * dismissal. Its async methods search, apply, accept, delete, set remarks, change group membership
 * and load addresses or system messages. GetUserDetail is the only synchronous call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface ICommunity : IFeature
    {
        event EventHandler<IList<LocalUserAddress>> ContactsLoaded;

        event EventHandler<IList<LocalGroupAddress>> GroupsLoaded;

        event EventHandler<ApplyBeFriendEventArgs> ApplyBeFriendReceived;

        event EventHandler<ApplyJoinInGroupEventArgs> ApplyJoinInGroupReceived;

        event EventHandler<string> DeleteFriendReceived;

        /// <summary>
        /// Receive accepted apply friend
        /// </summary>
        event EventHandler<LocalUserAddress> CreateFriendshipReceived;

        /// <summary>
        /// Receive member removed event
        /// </summary>
        event EventHandler<GroupMemberRemovedArgs> GroupMemberRemoved;

        /// <summary>
        /// Receive accepted join in group apply
        /// </summary>
        event EventHandler<LocalGroupAddress> JoinGroupAllowed;

        event EventHandler<IChangedContactInfo> ContactInfoChanged;

        event EventHandler<LocalGroupAddress> GroupCreated;

        event EventHandler<string> GroupDismissed;

        Task<IEnumerable<LocalUserAddress>> SearchUserAddress(string keyword);

        Task<IEnumerable<LocalGroupAddress>> SearchGroupAddress(string keyword);

        Task<bool> SetContactRemarkName(string friendId, string remarkName);

        Task<bool> AcceptJoinIntoGroupAsync(string applyId);

        Task<bool> AcceptBeFriendAsync(string applyId);

        Task<ApplyResultInfo> ApplyAsync(ApplyType applyType,string targetId,string description);

        Task<bool> DeleteFriendAsync(string friendId);

        Task<UserDetail> GetUserDetailAsync(string userId);

        /// <summary>
        /// Synchronous counterpart of GetUserDetailAsync for the same user id.
        /// </summary>
        UserDetail GetUserDetail(string userId);

        Task<GroupDetail> GetGroupDetailAsync(string groupId);

        /// <summary>
        /// Load all addresses async.
        /// </summary>
        Task LoadAllAddressesAsync();

        Task<bool> ExitFromGroupAsync(string groupId);

        Task<bool> DismissGroupAsync(string groupId);

        /// <summary>
        /// Adds and removes members of one group in a single call and reports a
        /// ChangeGroupMemberStatus.
        /// </summary>
        Task<ChangeGroupMemberStatus> ChangeGroupMembersAsync(string groupId,IEnumerable<string> newMemberIds, IEnumerable<string> removeMemberIds);

        /// <summary>
        /// Creates a group with the given name from an array of user ids.
        /// </summary>
        Task<CreateGroupOutcome> CreateGroupAsync(string groupName,string[] userIds);

        /// <summary>
        /// Matches local contacts against users and returns a ContactInfo sequence.
        /// </summary>
        Task<IEnumerable<ContactInfo>> GetUserByLocalContact(IEnumerable<ContactInfo> contacts);

        Task LoadSystemMessages();

        Task<IEnumerable<string>> GetApplyForms(string accountId, IEnumerable<string> contactIds);
    }
}
