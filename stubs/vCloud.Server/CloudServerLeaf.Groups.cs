// Stand-in for the cloud server's side of one client connection (the server is not in the sources): a group's members
// changed, a group left, dismissed, found and joined, a friend's remark, and the chat messages kept for a member who
// was not connected, answered from the data folder.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Common;

namespace vCloud.Server
{
    internal partial class CloudServerLeaf
    {
        /// <summary>
        /// A group's members changed, left, dismissed, found and asked to join, a remark set, and the messages kept for
        /// this account fetched and dropped; null for any other request.
        /// </summary>
        private Message AnswerGroups(Message m)
        {
            if (ChangeGroupMembersRequest.Convert(m) is ChangeGroupMembersRequest change) return ChangeGroupMembers(change);
            if (ExitGroupRequest.Convert(m) is ExitGroupRequest exit)
            {
                var group = Groups().FirstOrDefault(t => t.Id == exit.GroupId && t.Members.Contains(AccountId));
                if (group == null) return CCR.GroupNotExist;
                if (group.MasterId == AccountId) return new ErrorResult(1, "The creator dismisses the group.");
                group.Members.Remove(AccountId);
                Data.SaveChatTables();
                Tell(group.Members.Concat(new[] { AccountId }), new ConversationMemberRemovedNotification(group.Id, AccountId));
                return CCR.OK;
            }
            if (DismissGroupRequest.Convert(m) is DismissGroupRequest dismiss)
            {
                var group = Groups().FirstOrDefault(t => t.Id == dismiss.GroupId);
                if (group == null) return CCR.GroupNotExist;
                if (group.MasterId != AccountId) return new ErrorResult(1, "Not the group's creator.");
                Data.ChatTables.Remove(group);
                Data.SaveChatTables();
                foreach (var member in group.Members) Notify(member, new GroupDismissedNotification(group.Id));
                return CCR.OK;
            }
            if (FindGroupAddressesRequest.Convert(m) is FindGroupAddressesRequest find)
            {
                var result = new FindGroupAddressesResult();
                foreach (var g in Groups().Where(g => !string.IsNullOrEmpty(find.Keyword) && Matches(find.Keyword, g.Name))) result.AddAddress(new GroupAddressMessage(g.Id, g.Name));
                return result;
            }
            if (ApplyFriendRequest.Convert(m) is ApplyFriendRequest apply && apply.Type == ApplyType.JoinGroup) return ApplyJoinGroup(apply);
            if (ApplyFriendResult.Convert(m) is ApplyFriendResult answer && answer.ApplyType == ApplyType.JoinGroup) return AnswerJoinGroup(answer);
            if (AddRemarkInfoRequest.Convert(m) is AddRemarkInfoRequest remark)
            {
                Me.Remarks[remark.TargetUserId] = remark.RemarkName;
                Data.SaveAccounts();
                return new AddRemarkInfoResult(remark.TargetUserId);
            }
            if (LoadFailedMessagesRequest.Convert(m) != null)
            {
                var result = new LoadFailedMessagesResult();
                foreach (var kept in Me.FailedMessages) result.Add(new FailedMessage(kept.Id, kept.TableId, kept.SenderId, kept.Content, kept.Time));
                return result;
            }
            if (ClearFailedMessagesRequest.Convert(m) is ClearFailedMessagesRequest clear)
            {
                Me.FailedMessages.RemoveAll(kept => clear.MessageIds.Contains(kept.Id));
                Data.SaveAccounts();
                return CCR.OK;
            }
            return null;
        }

        /// <summary>
        /// A notice to every connection of the accounts but this one (whose client changes its own lists).
        /// </summary>
        private void Tell(IEnumerable<string> accountIds, Message notification)
        {
            foreach (var leaf in accountIds.Distinct().SelectMany(id => _server.LeavesOf(id, this)))
            {
                leaf.Push(new PushData(Guid.NewGuid().ToString("N"), notification));
            }
        }

        /// <summary>
        /// The creator adds and removes members: a new member is told he joined the group, the members and the removed
        /// one that he is gone.
        /// </summary>
        private Message ChangeGroupMembers(ChangeGroupMembersRequest change)
        {
            var group = Groups().FirstOrDefault(t => t.Id == change.GroupId);
            if (group == null) return CCR.GroupNotExist;
            if (group.MasterId != AccountId) return new ErrorResult(1, "Not the group's creator.");
            var unknown = change.AddMemberIds.Concat(change.RemoveMemberIds).Where(id => FindAccount(id) == null).Distinct().ToList();
            if (unknown.Any()) return new AccountsIsNotExsitingResult(unknown);
            var added = change.AddMemberIds.Where(id => !group.Members.Contains(id)).Distinct().ToList();
            var removed = change.RemoveMemberIds.Where(id => id != AccountId && group.Members.Contains(id)).Distinct().ToList();
            group.Members.AddRange(added);
            group.Members.RemoveAll(removed.Contains);
            Data.SaveChatTables();
            foreach (var id in added) Notify(id, new JoinGroupNotification(group.Id, group.Name));
            foreach (var id in removed) Tell(group.Members.Concat(new[] { id }), new ConversationMemberRemovedNotification(group.Id, id));
            return CCR.OK;
        }

        /// <summary>
        /// A request to join a group is kept with its creator and sent to his connections, as a friend request is.
        /// </summary>
        private Message ApplyJoinGroup(ApplyFriendRequest apply)
        {
            var group = Groups().FirstOrDefault(t => t.Id == apply.TargetId);
            var master = group == null ? null : FindAccount(group.MasterId);
            if (master == null) return CCR.GroupNotExist;
            if (master.GroupApplies.Any(a => a.SenderId == AccountId && a.GroupId == group.Id)) return CCR.ApplyExist;
            var request = new FriendApply { Id = Guid.NewGuid().ToString("N"), SenderId = AccountId, Message = apply.Message ?? string.Empty, GroupId = group.Id };
            master.GroupApplies.Add(request);
            Data.SaveAccounts();
            Notify(master.Id, new ApplyJoinGroupNotification(request.Id, AccountId, group.Id, request.Message));
            return CCR.OK;
        }

        /// <summary>
        /// An accepted request makes the applicant a member, told he joined the group; a rejected one is dropped.
        /// </summary>
        private Message AnswerJoinGroup(ApplyFriendResult answer)
        {
            var request = Me.GroupApplies.FirstOrDefault(a => a.Id == answer.ApplyId);
            if (request == null) return new ErrorResult(1, "Apply not found.");
            Me.GroupApplies.Remove(request);
            Data.SaveAccounts();
            var group = Groups().FirstOrDefault(t => t.Id == request.GroupId);
            if (group == null) return CCR.GroupNotExist;
            if (answer.Status == ApplyResultStatus.Accept && !group.Members.Contains(request.SenderId))
            {
                group.Members.Add(request.SenderId);
                Data.SaveChatTables();
                Notify(request.SenderId, new JoinGroupNotification(group.Id, group.Name));
            }
            return CCR.OK;
        }

        /// <summary>
        /// A chat message to a member with no connection, kept for him until his client fetches it.
        /// </summary>
        private void Keep(string memberId, string id, string tableId, DateTime time, string content)
        {
            FindAccount(memberId)?.FailedMessages.Add(new UndeliveredMessage { Id = id, TableId = tableId, SenderId = AccountId, Content = content, Time = time });
            Data.SaveAccounts();
        }
    }
}
