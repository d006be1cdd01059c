/*
 * Keeps the client's contact book and groups in step with the server over one ClientLeaf
 * connection. Initialize stores the account id and connection and subscribes OnMessageArrived,
 * which acknowledges server-pushed notifications and turns them into the public events. The public
 * request methods send a request, try to convert the reply into each expected result type, and map
 * protocol messages into local address and detail objects. LoadAllAddressesAsync and
 * LoadSystemMessages replay state fetched from the server through the same events as live
 * notifications. Dispose unsubscribes and clears the shared fields, after which the request
 * methods have no connection to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    /// <summary>
    /// Every public request method and the notification handler share the two fields below, so
    /// Initialize must run before any of them.
    /// </summary>
    public class Community : ICommunity
    {
        /// <summary>
        /// Own account id: sent in apply, remark, exit, group-creation and system-message requests,
        /// and used to ignore delete-friend notifications that name this account.
        /// </summary>
        private string _accountId;
        /// <summary>
        /// Connection used both for sending requests and as the source of pushed notifications; set
        /// in Initialize and cleared in Dispose.
        /// </summary>
        private ClientLeaf _clientLeaf;

        /// <summary>
        /// ContactsLoaded and GroupsLoaded are raised only by LoadAllAddressesAsync, with the full
        /// lists built from one address reply.
        /// </summary>
        public event EventHandler<IList<LocalUserAddress>> ContactsLoaded;
        public event EventHandler<IList<LocalGroupAddress>> GroupsLoaded;
        /// <summary>
        /// Raised both for live friend-apply notifications and for ApplyFriend system messages
        /// replayed by LoadSystemMessages, so handlers see both sources through one event.
        /// </summary>
        public event EventHandler<ApplyBeFriendEventArgs> ApplyBeFriendReceived;
        public event EventHandler<ApplyJoinInGroupEventArgs> ApplyJoinInGroupReceived;
        /// <summary>
        /// Carries the id of the friend who was removed.
        /// </summary>
        public event EventHandler<string> DeleteFriendReceived;
        public event EventHandler<LocalUserAddress> CreateFriendshipReceived;
        /// <summary>
        /// Raised for both conversation-member and table-member removal notifications, with the
        /// group or table id and the removed member's id.
        /// </summary>
        public event EventHandler<GroupMemberRemovedArgs> GroupMemberRemoved;
        public event EventHandler<LocalGroupAddress> JoinGroupAllowed;
        /// <summary>
        /// Raised both for server remark notifications and after a successful local
        /// SetContactRemarkName call.
        /// </summary>
        public event EventHandler<IChangedContactInfo> ContactInfoChanged;
        public event EventHandler<LocalGroupAddress> GroupCreated;
        /// <summary>
        /// Carries only the dismissed group's id.
        /// </summary>
        public event EventHandler<string> GroupDismissed;

        

        /// <summary>
        /// Subscribes to incoming messages; from this point notifications can raise events on
        /// whatever thread the connection delivers them on.
        /// </summary>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _accountId = accountId;
            _clientLeaf = clientLeaf;
            _clientLeaf.MessageArrived += OnMessageArrived;
        }

        /// <summary>
        /// Tries the message against every notification type in turn; a non-null Convert result
        /// counts as a match. The checks are separate ifs, not else-ifs, so every converter is
        /// tried on every message. Each matched branch replies CCR.OK before doing any further
        /// work, so the sender is acknowledged even when the follow-up lookup finds nothing and no
        /// event is raised.
        /// </summary>
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            var applyFriendNotification = ApplyFriendNotification.Convert(e.Message);
            if (applyFriendNotification != null)
            {
                Logger.WriteLineInfo("Begin Community.OnMessageArrived: Apply Friend("
                    + string.Format("ApplyId:{0})", applyFriendNotification.ApplyId)
                    + string.Format("senderId:{0}", applyFriendNotification.SenderId)
                    + string.Format("message:{0}", applyFriendNotification.Message));
                // Reply goes out before GetUserAddressMessage, which sends a synchronous request
                // and waits for it inside this handler.
                e.Reply(CCR.OK);
                var applyId = applyFriendNotification.ApplyId;
                var senderId = applyFriendNotification.SenderId;
                var applyMessage = applyFriendNotification.Message;
                // The notification carries only the sender's id, so the display name and small
                // head image come from a separate blocking lookup; if it returns null, no
                // ApplyBeFriendReceived event is raised.
                var userAddress = GetUserAddressMessage(senderId);
                if (userAddress != null)
                {
                    var userName = userAddress.Name;
                    var header = userAddress.SmallHeadImage;

                    OnFriendApplied(new ApplyBeFriendEventArgs(applyId, senderId, userName, header,
                        applyMessage));
                }

                Logger.WriteLineInfo("End Community.OnMessageArrived: Apply Friend");
            }

            // Same shape as the friend branch, plus the group id the applicant wants to join.
            var applyJoinInGreoupNotification = ApplyJoinGroupNotification.Convert(e.Message);
            if (applyJoinInGreoupNotification != null)
            {
                e.Reply(CCR.OK);
                var applyId = applyJoinInGreoupNotification.ApplyId;
                var senderId = applyJoinInGreoupNotification.SenderId;
                var applyMessage = applyJoinInGreoupNotification.Message;
                // Blocking sender lookup; with no address found, ApplyJoinInGroupReceived is not
                // raised.
                var userAddress = GetUserAddressMessage(senderId);
                if (userAddress != null)
                {
                    var userName = userAddress.Name;
                    var header = userAddress.SmallHeadImage;

                    OnJoinGroupApplied(new ApplyJoinInGroupEventArgs(applyJoinInGreoupNotification.GroupId, applyId,
                        senderId, userName, header, applyMessage));
                }
            }

            var deleteFriendNotification = DeleteFriendNotification.Convert(e.Message);
            if (deleteFriendNotification != null)
            {
                e.Reply(CCR.OK);
                var deletedFriendId = deleteFriendNotification.FriendId;
                // A notification naming this account itself is acknowledged but raises no event;
                // only other friend ids are passed on.
                if (!string.Equals(deletedFriendId, _accountId))
                {
                    DeleteFriendReceived?.Invoke(this, deletedFriendId);
                }
            }

            var acceptApplyNotification = BeFriendsNotification.Convert(e.Message);
            if (acceptApplyNotification != null)
            {
                e.Reply(CCR.OK);

                // As in the other branches, the event is raised only if the lookup returns an
                // address; OK has already been replied either way.
                var userAddressMessage = GetUserAddressMessage(acceptApplyNotification.OtherPartyId);
                if (userAddressMessage != null)
                {
                    // Only the five fields below are copied; details such as phone or hospital
                    // stay unset on this address.
                    var localUserAddress = new LocalUserAddress
                    {
                        Id = userAddressMessage.Id,
                        SmallAvatar = userAddressMessage.SmallHeadImage,
                        NickName = userAddressMessage.NickName,
                        RemarkName = userAddressMessage.RemarkName,
                        Name = userAddressMessage.Name
                    };
                    OnCreateFriendshipReceived(localUserAddress);
                }
            }

            var groupCreatedNotification = GroupCreatedNotification.Convert(e.Message);
            if (groupCreatedNotification != null)
            {
                e.Reply(CCR.OK);
                // The notification holds only a group id; OnGroupCreatedNotification fetches the
                // name with a synchronous request before raising GroupCreated.
                OnGroupCreatedNotification(groupCreatedNotification.GroupId);
            }

            var conversationMemberRemovedNotification = ConversationMemberRemovedNotification.Convert(e.Message);
            if (conversationMemberRemovedNotification != null)
            {
                e.Reply(CCR.OK);
                // Conversation member removal and the table member removal below both feed
                // GroupMemberRemoved, so handlers cannot tell them apart.
                OnGroupMemberRemoved(conversationMemberRemovedNotification.GroupId,
                    conversationMemberRemovedNotification.AccountId);
            }

            var joinGroupNotification = JoinGroupNotification.Convert(e.Message);
            if (joinGroupNotification != null)
            {
                e.Reply(CCR.OK);
                var groupMessage = joinGroupNotification.Group;
                // The group id and name come straight from the notification, with no extra lookup.
                JoinGroupAllowed?.Invoke(this, new LocalGroupAddress { Id = groupMessage.Id, Name = groupMessage.Name });
            }

            var removeTableMemberNotification = RemoveTableMemberNotification.Convert(e.Message);
            if (removeTableMemberNotification != null)
            {
                e.Reply(CCR.OK);
                OnGroupMemberRemoved(removeTableMemberNotification.TableId, removeTableMemberNotification.MemberId);
            }

            //处理解散群通知
            var groupDismissedNotification = GroupDismissedNotification.Convert(e.Message);
            if (groupDismissedNotification != null)
            {
                e.Reply(CCR.OK);
                GroupDismissed?.Invoke(this, groupDismissedNotification.GroupId);
            }

            //修改备注通知
            var changeContactNote = ChangeFriendRemarkNotification.Convert(e.Message);
            if (changeContactNote != null)
            {
                e.Reply(CCR.OK);
                // The remark from the server is reported through the same
                // ChangedContactDisplayName path used by SetContactRemarkName.
                OnContactInfoChanged(new ChangedContactDisplayName(
                    changeContactNote.TargetUserId,
                    changeContactNote.RemarkName));
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when there is no reply or the reply is not a
        /// FindUserAddressesResult; otherwise one LocalUserAddress per returned address, including
        /// hospital, phone and region.
        /// </summary>
        public async Task<IEnumerable<LocalUserAddress>> SearchUserAddress(string keyword)
        {
            var userAddress = new List<LocalUserAddress>();

            var request = new FindUserAddressesRequest(keyword);
            var replyMessage = await _clientLeaf.SendAsync(request);

            if (replyMessage != null)
            {
                var result = FindUserAddressesResult.Convert(replyMessage);
                if (result != null)
                {
                    userAddress.AddRange(result.Addresses.Select(userAddressMessage => new LocalUserAddress
                    {
                        Id = userAddressMessage.Id,
                        Name = userAddressMessage.Name,
                        SmallAvatar = userAddressMessage.SmallHeadImage,
                        NickName = userAddressMessage.NickName,
                        RemarkName = userAddressMessage.RemarkName,
                        Hospital = userAddressMessage.Hospital,
                        Phone = userAddressMessage.Phone,
                        Region = userAddressMessage.Region
                    }));
                }
            }

            return userAddress;
        }

        /// <summary>
        /// Same pattern as SearchUserAddress, but only the id and name of each group are kept; an
        /// empty list means no reply, an unexpected reply or no matches.
        /// </summary>
        public async Task<IEnumerable<LocalGroupAddress>> SearchGroupAddress(string keyword)
        {
            var groupAddresses = new List<LocalGroupAddress>();

            var request = new FindGroupAddressesRequest(keyword);
            var replyMessage = await _clientLeaf.SendAsync(request);
            if (replyMessage != null)
            {
                var result = FindGroupAddressesResult.Convert(replyMessage);
                if (result != null)
                {
                    groupAddresses.AddRange(result.Addresses.Select(userAddressMessage => new LocalGroupAddress
                    {
                        Id = userAddressMessage.Id,
                        Name = userAddressMessage.Name
                    }));
                }
            }

            return groupAddresses;
        }

        /// <summary>
        /// Returns true only when the reply converts to AddRemarkInfoResult; in that case
        /// ContactInfoChanged is raised locally with the new remark before returning, so listeners
        /// update without waiting for a server notification.
        /// </summary>
        public async Task<bool> SetContactRemarkName(string friendId, string remarkName)
        {
            var request = new AddRemarkInfoRequest(_accountId, friendId, remarkName);
            var replyMessage = await _clientLeaf.SendAsync(request);
            if (replyMessage != null)
            {
                var result = AddRemarkInfoResult.Convert(replyMessage);
                if (result != null)
                {
                    OnContactInfoChanged(new ChangedContactDisplayName(friendId, remarkName));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Thin wrapper; the accept request, reply check and error handling live in
        /// AcceptApplyInfo.
        /// </summary>
        public async Task<bool> AcceptJoinIntoGroupAsync(string applyId)
        {
            return await AcceptApplyInfo(applyId, ApplyType.JoinGroup);
        }

        public async Task<bool> AcceptBeFriendAsync(string applyId)
        {
            return await AcceptApplyInfo(applyId, ApplyType.Friend);
        }

        /// <summary>
        /// State starts as Fail and is overwritten by the checks below in order. For example a
        /// reply that is a ResultMessage equal to CCR.ApplyExist yields ApplyAlreadyExist with an
        /// empty applyId. A reply that converts to FriendApplyByOtherExistResult yields
        /// ApplyAlreadyRequestByOther with the other party's apply id, and since this check runs
        /// last it wins over any state set above. No reply leaves Fail with an empty applyId.
        /// </summary>
        public async Task<ApplyResultInfo> ApplyAsync(ApplyType applyType, string targetId, string description)
        {
            var reply = await _clientLeaf.SendAsync(new ApplyFriendRequest(applyType, _accountId, targetId, description));
            var applyId = string.Empty;
            var state = ApplyResult.Fail;
            if (reply != null)
            {
                var result = ResultMessage.Convert(reply);
                if (result != null)
                {
                    if (result == CCR.ApplyExist)
                    {
                        state = ApplyResult.ApplyAlreadyExist;
                    }
                    if (result == CCR.OK)
                    {
                        state = ApplyResult.Success;
                    }
                }

                var applyResult = FriendApplyByOtherExistResult.Convert(reply);
                if (applyResult != null)
                {
                    applyId = applyResult.ApplyId;
                    state = ApplyResult.ApplyAlreadyRequestByOther;
                }
            }

            return new ApplyResultInfo(applyId, state);
        }

        /// <summary>
        /// True only when the reply converts to DeleteFriendResult; no reply or any other reply
        /// type gives false. No local event is raised here.
        /// </summary>
        public async Task<bool> DeleteFriendAsync(string friendId)
        {
            var reply = await _clientLeaf.SendAsync(new DeleteFriendRequest(friendId));
            if (reply != null)
            {
                var result = DeleteFriendResult.Convert(reply);
                if (result != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no reply or the reply is not a GetUserAddressDetailResult.
        /// The Id is taken from the requested userId rather than from the reply, and IsDeleted is
        /// passed through so callers can tell removed accounts apart.
        /// </summary>
        public async Task<UserDetail> GetUserDetailAsync(string userId)
        {
            var reply = await _clientLeaf.SendAsync(new GetUserAddressDetailRequest(userId));
            if (reply != null)
            {
                var result = GetUserAddressDetailResult.Convert(reply);
                if (result != null)
                {
                    var localUserAddress = new LocalUserAddress
                    {
                        Department = result.Department,
                        Email = result.Email,
                        FirstName = result.FirstName,
                        GenderType = result.GenderType,
                        Region = result.Region,
                        NickName = result.NickName,
                        Hospital = result.Hospital,
                        Name = result.Name,
                        LastName = result.LastName,
                        Phone = result.Phone,
                        AvatarImageToken = result.HeadImage,
                        SmallAvatar = result.SmallHeadImage,
                        RemarkName = result.RemarkName,
                        Id = userId
                    };
                    return new UserDetail(result.IsDeleted, localUserAddress);
                }
            }
            return null;
        }

        /// <summary>
        /// Blocking twin of GetUserDetailAsync: same request and the same mapping, but uses Send
        /// and returns only after the reply arrives.
        /// </summary>
        public UserDetail GetUserDetail(string userId)
        {
            var reply = _clientLeaf.Send(new GetUserAddressDetailRequest(userId));
            if (reply != null)
            {
                var result = GetUserAddressDetailResult.Convert(reply);
                if (result != null)
                {
                    var localUserAddress = new LocalUserAddress
                    {
                        Department = result.Department,
                        Email = result.Email,
                        FirstName = result.FirstName,
                        GenderType = result.GenderType,
                        Region = result.Region,
                        NickName = result.NickName,
                        Hospital = result.Hospital,
                        Name = result.Name,
                        LastName = result.LastName,
                        Phone = result.Phone,
                        AvatarImageToken = result.HeadImage,
                        SmallAvatar = result.SmallHeadImage,
                        RemarkName = result.RemarkName,
                        Id = userId
                    };
                    return new UserDetail(result.IsDeleted, localUserAddress);
                }
            }
            return null;
        }

        /// <summary>
        /// A CCR.GroupNotExist result is checked first and returns GroupDetail(true); otherwise the
        /// reply must convert to GetGroupAddressDetailResult, and anything else, including no
        /// reply, returns null.
        /// </summary>
        public async Task<GroupDetail> GetGroupDetailAsync(string groupId)
        {
            var reply = await _clientLeaf?.SendAsync(new GetGroupAddressDetailRequest(groupId));
            if (reply != null)
            {
                var nullGroupDetailReply = ResultMessage.Convert(reply);

                if (nullGroupDetailReply != null)
                {
                    if (nullGroupDetailReply == CCR.GroupNotExist)
                    {
                        return new GroupDetail(true);
                    }
                }

                var result = GetGroupAddressDetailResult.Convert(reply);
                if (result != null)
                {
                    var groupCreator = result.Creator;
                    var groupCreatorLocalUserAddress = new LocalUserAddress
                    {
                        Id = groupCreator.Id,
                        NickName = groupCreator.NickName,
                        Name = groupCreator.Name,
                        SmallAvatar = groupCreator.SmallHeadImage
                    };

                    // Each member gets the current account's own stored avatar if the member is
                    // this account, otherwise the server's image. The display name prefers the
                    // local remark, then nickname, then Name: a member with remark "" and nickname
                    // "Li" shows "Li", one with remark "Boss" shows "Boss" whatever the nickname.
                    // The remark lookup runs twice for members whose remark is not blank.
                    var localTableMembers = result.Members.Select(member => new LocalTableMember
                    {
                        TableId = groupId,
                        MemberId = member.Id,
                        SmallAvatar = GetMyAccountSmallAvatar(member.Id) ?? member.SmallHeadImage,
                        MemberName = string.IsNullOrWhiteSpace(GetLocalUserRemarkName(member.Id))
                            ? string.IsNullOrWhiteSpace(member.NickName)
                                ? member.Name
                                : member.NickName
                            : GetLocalUserRemarkName(member.Id)
                    }).ToList();
                    return new GroupDetail(groupId, result.Name, groupCreatorLocalUserAddress, localTableMembers);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for any id other than the current account's, which makes the ?? in
        /// GetGroupDetailAsync fall back to the server image.
        /// </summary>
        private byte[] GetMyAccountSmallAvatar(string id)
        {
            var accountManger = AppManager.Instance.GetManager<IAccountManager>();
            if (accountManger != null)
            {
                if (accountManger.CurrentAccountDetail.Id == id)
                {
                    return accountManger.CurrentAccountDetail.SmallAvatar;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up the locally stored contact and returns its remark, or string.Empty when no
        /// local entry exists, which the caller treats as blank.
        /// </summary>
        private string GetLocalUserRemarkName(string id)
        {
            var addressManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var localUserAddress = addressManager.Get<LocalUserAddress>(id);
            if (localUserAddress != null)
            {
                return localUserAddress.RemarkName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Each address entry is tried as a user and as a group, and goes into whichever list it
        /// converts to. If the reply does not convert, neither event is raised. ContactsLoaded is
        /// skipped when there are no users, but GroupsLoaded is raised even with an empty list, so
        /// group listeners always hear about a successful load.
        /// </summary>
        public async Task LoadAllAddressesAsync()
        {
            var request = new GetAddressesRequest();
            var reply = await _clientLeaf.SendAsync(request);

            var result = GetAddressesResult.Convert(reply);
            if (result != null)
            {
                var localUserAddresses = new List<LocalUserAddress>();
                var localGroupAddresses = new List<LocalGroupAddress>();
                foreach (var addressBaseMessagee in result.Addresses)
                {
                    //Deal user's setting
                    var userAddressMessage = UserAddressMessage.Convert(addressBaseMessagee);
                    if (userAddressMessage != null)
                    {
                        localUserAddresses.Add(new LocalUserAddress
                        {
                            Id = userAddressMessage.Id,
                            Name = userAddressMessage.Name,
                            NickName = userAddressMessage.NickName,
                            RemarkName = userAddressMessage.RemarkName,
                            SmallAvatar = userAddressMessage.SmallHeadImage
                        });
                    }

                    //Deal group's setting
                    var groupAddressMessage = GroupAddressMessage.Convert(addressBaseMessagee);
                    if (groupAddressMessage != null)
                    {
                        localGroupAddresses.Add(new LocalGroupAddress
                        {
                            Id = groupAddressMessage.Id,
                            Name = groupAddressMessage.Name
                        });
                    }
                }
                if (localUserAddresses.Any())
                {
                    ContactsLoaded?.Invoke(this, localUserAddresses);
                }
                GroupsLoaded?.Invoke(this, localGroupAddresses);
            }
        }

        /// <summary>
        /// True only for a ResultMessage equal to CCR.OK; any other code or reply type gives false.
        /// No GroupMemberRemoved event is raised locally.
        /// </summary>
        public async Task<bool> ExitFromGroupAsync(string groupId)
        {
            var reply = await _clientLeaf.SendAsync(new ExitGroupRequest(_accountId, groupId));

            var result = ResultMessage.Convert(reply);
            if (result != null)
            {
                if (result == CCR.OK)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same result handling as ExitFromGroupAsync: only CCR.OK counts as success, and no
        /// GroupDismissed event is raised here.
        /// </summary>
        public async Task<bool> DismissGroupAsync(string groupId)
        {
            var reply = await _clientLeaf.SendAsync(new DismissGroupRequest(groupId));
            var result = ResultMessage.Convert(reply);
            if (result != null)
            {
                if (result == CCR.OK)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in this order: OK, GroupNotExist, then an AccountsIsNotExsitingResult, which
        /// also returns the offending account ids. No reply or any other reply yields Fail.
        /// </summary>
        public async Task<ChangeGroupMemberStatus> ChangeGroupMembersAsync(string groupId, IEnumerable<string> newMemberIds, IEnumerable<string> removeMemberIds)
        {
            var reply = await _clientLeaf.SendAsync(new ChangeGroupMembersRequest(groupId, newMemberIds, removeMemberIds));
            if (reply != null)
            {
                var result = ResultMessage.Convert(reply);
                if (result != null)
                {
                    if (result == CCR.OK)
                    {
                        return new ChangeGroupMemberStatus(ChangeMemberStatus.Success);
                    }

                    if (result == CCR.GroupNotExist)
                    {
                        return new ChangeGroupMemberStatus(ChangeMemberStatus.GroupNotExist);
                    }
                }
                var accountIsNotExsitingResult = AccountsIsNotExsitingResult.Convert(reply);
                if (accountIsNotExsitingResult != null)
                {
                    return new ChangeGroupMemberStatus(ChangeMemberStatus.AccountsNotExisting, accountIsNotExsitingResult.AccountIds);
                }
            }
            return new ChangeGroupMemberStatus(ChangeMemberStatus.Fail);
        }

        /// <summary>
        /// The reply is tested against each outcome in a fixed order: duplicate name first, then
        /// success with the new group id, then unknown accounts, then users who are not friends. No
        /// reply or an unmatched reply gives Fail.
        /// </summary>
        public async Task<CreateGroupOutcome> CreateGroupAsync(string groupName, string[] userIds)
        {
            var replyMessage = await _clientLeaf.SendAsync(new CreateGroupRequest(groupName, _accountId, userIds));
            if (replyMessage != null)
            {
                if (DuplicatedGroupNameResult.Convert(replyMessage) != null)
                {
                    return new CreateGroupOutcome(CreateGroupStatus.DuplcatedGroupName);
                }
                var result = CreateGroupResult.Convert(replyMessage);
                if (result != null)
                {
                    return new CreateGroupOutcome(CreateGroupStatus.Success, result.GroupId);
                }
                if (AccountsIsNotExsitingResult.Convert(replyMessage) != null)
                {
                    return new CreateGroupOutcome(CreateGroupStatus.FriendsAccountIsNotExsiting);
                }

                if (UsersIsNotFriendsResult.Convert(replyMessage) != null)
                {
                    return new CreateGroupOutcome(CreateGroupStatus.NotMyFriends);
                }
            }
            return new CreateGroupOutcome(CreateGroupStatus.Fail);
        }

        /// <summary>
        /// Only each contact's ContactId and PhoneList carry caller data; the nested
        /// UserAddressMessage is sent with empty fields and IsFriend is sent as false. The returned
        /// list is built from the server's contacts, one ContactInfo per returned entry, and is
        /// empty when the reply does not convert.
        /// </summary>
        public async Task<IEnumerable<ContactInfo>> GetUserByLocalContact(IEnumerable<ContactInfo> contacts)
        {
            var contactList = new List<ContactInfo>();
            // Select is lazy, so this projection runs when the request consumes it, not here.
            var phoneNumbers = contacts.Select(c =>
                                                           new ContactMessage(c.ContactId, c.PhoneList,
                                                               new UserAddressMessage(string.Empty, string.Empty,
                                                               new byte[] { }, string.Empty, "", "", "", ""),
                                                               false));
            var replyMessage = await _clientLeaf.SendAsync(new GetAccountsByPhoneNumbersRequest(phoneNumbers, _accountId));

            var result = GetAccountsByPhoneNumbersResult.Convert(replyMessage);
            if (result != null)
            {
                foreach (var contactMessage in result.Contacts)
                {
                    var contactInfo = new ContactInfo
                    {
                        ContactId = contactMessage.ContactId,
                        PhoneList = contactMessage.Phones,
                        IsFriend = contactMessage.IsFriend,
                        UserAddress = new LocalUserAddress
                        {
                            Id = contactMessage.UserAddress.Id,
                            Name = contactMessage.UserAddress.Name,
                            SmallAvatar = contactMessage.UserAddress.SmallHeadImage,
                            NickName = contactMessage.UserAddress.NickName,
                            RemarkName = contactMessage.UserAddress.RemarkName
                        }
                    };

                    contactList.Add(contactInfo);
                }
            }
            return contactList;
        }

        /// <summary>
        /// Only ApplyFriend and ApplyJoinGroup messages are parsed and raised as apply events;
        /// other types are skipped. Even so, the ids of all fetched messages, handled or not, are
        /// sent back in GetSystemMessagesReply.
        /// </summary>
        public async Task LoadSystemMessages()
        {
            var request = new GetSystemMessagesRequest(_accountId);
            var reply = await _clientLeaf.SendAsync(request);
            var result = GetSystemMessagesResult.Convert(reply);
            if (result != null)
            {
                var systemMessages = result.SystemMessages;
                foreach (var message in systemMessages)
                {
                    var systemType = message.Type;
                    switch (systemType)
                    {
                        case SystemMessageType.ApplyFriend:
                        case SystemMessageType.ApplyJoinGroup:
                            {
                                ParseSystemApplyMessage(message);
                            }
                            break;
                    }
                }
                // No acknowledgement is sent for an empty batch.
                if (systemMessages.Count > 0)
                {
                    var handledMessagesRequest = new GetSystemMessagesReply(_accountId,
                        systemMessages.Select(x => x.Id).ToArray());

                    await _clientLeaf.SendAsync(handledMessagesRequest);
                }
            }
        }

        /// <summary>
        /// Any exception from sending or converting is logged and swallowed; the method then
        /// returns an empty list, as it does for no reply or an unexpected reply type.
        /// </summary>
        public async Task<IEnumerable<string>> GetApplyForms(string accountId, IEnumerable<string> contactIds)
        {
            try
            {
                var replyMessage = await _clientLeaf.SendAsync(new GetApplyFormsRequest(accountId, contactIds));
                if (replyMessage != null)
                {
                    var result = GetApplyFormsResult.Convert(replyMessage);
                    if (result != null)
                    {
                        return result.ContactIds;
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLineError($"Get apply forms fail:{exp}");
            }

            return new List<string>();
        }

        /// <summary>
        /// Runs inside the notification handler and uses the blocking Send, so the handler waits
        /// for the group lookup. GroupCreated is raised only if the reply converts to
        /// GetGroupAddressResult.
        /// </summary>
        private void OnGroupCreatedNotification(string groupId)
        {
            var request = new GetGroupAddressRequest(groupId);
            var replyMessage = _clientLeaf.Send(request);
            var result = GetGroupAddressResult.Convert(replyMessage);
            if (result != null)
            {
                var id = result.GroupAddress.Id;
                var name = result.GroupAddress.Name;
                OnGroupCreated(new LocalGroupAddress { Id = id, Name = name });
            }
        }

        private void OnCreateFriendshipReceived(LocalUserAddress localUserAddress)
        {
            CreateFriendshipReceived?.Invoke(this, localUserAddress);
        }

        /// <summary>
        /// Logs the sender and apply details before raising the event, for both live and replayed
        /// applications.
        /// </summary>
        private void OnFriendApplied(ApplyBeFriendEventArgs e)
        {
            Logger.WriteLineInfo($"Community On Friend Applied Received(SenderName:{e.SenderName},SenderId:{e.SenderId},AppllyId:{e.AppllyId},ApplyMessage:{e.ApplyMessage}");
            ApplyBeFriendReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Blocking lookup used by the notification handler and the system-message parser; returns
        /// null when the reply does not convert, so callers skip raising their events.
        /// </summary>
        private UserAddressMessage GetUserAddressMessage(string userAddressId)
        {
            var request = new GetUserAddressRequest(userAddressId);
            var replyMessage = _clientLeaf.Send(request);
            var result = GetUserAddressResult.Convert(replyMessage);
            return result?.UserAddress;
        }

        private void OnJoinGroupApplied(ApplyJoinInGroupEventArgs e)
        {
            ApplyJoinInGroupReceived?.Invoke(this, e);
        }

        private void OnGroupCreated(LocalGroupAddress localGroup)
        {
            GroupCreated?.Invoke(this, localGroup);
        }

        private void OnContactInfoChanged(IChangedContactInfo changedContactDisplayName)
        {
            ContactInfoChanged?.Invoke(this, changedContactDisplayName);
        }

        /// <summary>
        /// Sends an accept for the given apply id and type. Returns true only for CCR.OK; any other
        /// code, an unexpected reply or an exception gives false, and exceptions are logged at info
        /// level rather than rethrown.
        /// </summary>
        private async Task<bool> AcceptApplyInfo(string applyId, ApplyType applyType)
        {
            var result = false;
            try
            {
                var request = new ApplyFriendResult(applyId, ApplyResultStatus.Accept, applyType);
                var reply = await _clientLeaf.SendAsync(request);
                var applyBeFriendResult = ResultMessage.Convert(reply);
                if (applyBeFriendResult != null)
                {
                    if (applyBeFriendResult == CCR.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.WriteLineInfo($"Task<bool> AcceptApplyInfo: applyId:{applyId}; ApplyType :{applyType} \r\n error:{exp}");
            }

            return result;
        }

        private void OnGroupMemberRemoved(string groupId, string memberId)
        {
            GroupMemberRemoved?.Invoke(this, new GroupMemberRemovedArgs(groupId, memberId));
        }

        /// <summary>
        /// The message content is taken to be just the group id; it raises GroupMemberRemoved with
        /// this account as the removed member, and does nothing for empty content.
        /// </summary>
        private void ParseSystemGroupDismissedNotificationMessage(SystemMessage message)
        {
            var messageContent = message.MessageContent;
            if (!string.IsNullOrEmpty(messageContent))
            {
                var groupId = messageContent;
                GroupMemberRemoved?.Invoke(this, new GroupMemberRemovedArgs(groupId, _accountId));
            }
        }

        /// <summary>
        /// The content is used as the group id; the raised LocalGroupAddress has no name because no
        /// lookup is made.
        /// </summary>
        private void ParseSystemGroupCreatedNotificationMessage(SystemMessage message)
        {
            var messageContent = message.MessageContent;
            if (!string.IsNullOrEmpty(messageContent))
            {
                var groupId = messageContent;
                OnGroupCreated(new LocalGroupAddress{Id = groupId});
            }
        }

        /// <summary>
        /// The content is used as the user id and resolved through a blocking lookup;
        /// GetUserAddress returns null when nothing is found, and that null is what the event then
        /// carries.
        /// </summary>
        private void ParseSystemNotifyBeFriendsMessage(SystemMessage message)
        {
            var messageContent = message.MessageContent;
            if (!string.IsNullOrEmpty(messageContent))
            {
                var userId = messageContent;
                var userAddress = GetUserAddress(userId);
                OnCreateFriendshipReceived(userAddress);
            }
        }

        /// <summary>
        /// Content is split on ';' into apply id, sender id, an extra group id for join-group
        /// applications, and the message text, which keeps any later semicolons. For example
        /// "a1;u7;hi;there" as a friend apply gives applyId "a1", senderId "u7" and message
        /// "hi;there", while "a1;u7;g3;hello" as a join-group apply gives group id "g3" and message
        /// "hello".
        /// </summary>
        private void ParseSystemApplyMessage(SystemMessage systemMessage)
        {
            var systemType = systemMessage.Type;
            var messageContent = systemMessage.MessageContent;
            if (!string.IsNullOrEmpty(messageContent))
            {
                var restString = messageContent;
                var applyId = string.Empty;
                var senderId = string.Empty;
                var selfGroupId = string.Empty;
                var applicationMessage = string.Empty;
                var index = restString.IndexOf(';');
                // Without a first ';' nothing is split off, and the second search below runs on
                // the whole content.
                if (index != -1)
                {
                    applyId = restString.Substring(0, index);
                    restString = restString.Substring(index + 1);
                }
                index = restString.IndexOf(';');
                // Without a second ';' the sender id and message stay string.Empty.
                if (index != -1)
                {
                    senderId = restString.Substring(0, index);
                    if (systemType == SystemMessageType.ApplyJoinGroup)
                    {
                        restString = restString.Substring(index + 1);
                        index = restString.IndexOf(';');
                        if (index != -1)
                        {
                            selfGroupId = restString.Substring(0, index);
                        }
                    }
                    applicationMessage = restString.Substring(index + 1);
                }

                // The sender's name and image come from a blocking lookup; with no address found,
                // no event is raised for this system message.
                var userAddressMessage = GetUserAddressMessage(senderId);
                if (userAddressMessage != null)
                {
                    var userName = userAddressMessage.Name;
                    var smallHeaderImage = userAddressMessage.SmallHeadImage;
                    if (systemType == SystemMessageType.ApplyJoinGroup)
                    {
                        OnJoinGroupApplied(new ApplyJoinInGroupEventArgs(selfGroupId, applyId, senderId,
                            userName, smallHeaderImage,
                         applicationMessage));
                    }
                    else
                    {
                        OnFriendApplied(new ApplyBeFriendEventArgs(applyId, senderId,
                         userName, smallHeaderImage,
                         applicationMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Wraps GetUserAddressMessage, setting Id from the requested id; returns null when the
        /// lookup finds nothing.
        /// </summary>
        private LocalUserAddress GetUserAddress(string userAddressId)
        {
            var userAddressMessage = GetUserAddressMessage(userAddressId);
            if (userAddressMessage != null)
            {
                var localUserAddress = new LocalUserAddress
                {
                    Id = userAddressId,
                    Name = userAddressMessage.Name,
                    SmallAvatar = userAddressMessage.SmallHeadImage,
                    NickName = userAddressMessage.NickName,
                    RemarkName = userAddressMessage.RemarkName
                };
                return localUserAddress;
            }
            return null;
        }

        /// <summary>
        /// Unsubscribes before dropping the connection so no further notifications reach this
        /// instance; request methods called afterwards have no connection to use.
        /// </summary>
        public void Dispose()
        {
            _accountId = string.Empty;
            if (null != _clientLeaf)
            {
                _clientLeaf.MessageArrived -= OnMessageArrived;
            }
            _clientLeaf = null;
        }
    }
}
