/*
 * Builds the shared MessageTag objects for the address-book traffic named in AddressBookTagId:
 * users and groups, friend and join applications, notifications, system messages and contact
 * lookup by phone number. Each property gets one AddressBookTag built from an AddressBookTagId
 * member and a TransferType that states the kind of value the field holds. InitializeTags must run
 * before any read, because every property is null until then. After one complete run, the flag
 * makes each further call return without replacing anything, so all readers share the same
 * instances.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per friend and group field and message; the id comes from AddressBookTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class AddressBookTags
    {
        /// <summary>
        /// Set only as the final step of InitializeTags. A run that stops partway is therefore
        /// never marked as built, and the next call assigns every property again.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// The properties are grouped by feature, and request tags are declared next to their
        /// result tag, as with GetAddresses and GetAddressesResult. Addresses is the List tag.
        /// UserAddress and GroupAddress are Dictionary records, and the String fields AddressId
        /// through UserEmail follow them.
        /// </summary>
        public static MessageTag GetAddresses { get; private set; }
        public static MessageTag GetAddressesResult { get; private set; }
        public static MessageTag Addresses { get; private set; }
        public static MessageTag UserAddress { get; private set; }
        public static MessageTag GroupAddress { get; private set; }
        public static MessageTag AddressId { get; private set; }
        public static MessageTag AddressName { get; private set; }
        public static MessageTag UserFirstName { get; private set; }
        public static MessageTag UserLastName { get; private set; }
        public static MessageTag UserPhone { get; private set; }
        public static MessageTag UserEmail { get; private set; }
        /// <summary>
        /// SmallHeadImage is built as Binary while HeadImage is built as String. Only the small
        /// head image travels as raw bytes; HeadImage carries text, so a value meant for one cannot
        /// be put under the other unchanged.
        /// </summary>
        public static MessageTag SmallHeadImage { get; private set; }
        public static MessageTag HeadImage { get; private set; }
        /// <summary>
        /// In the application group, ApplyAddress and ApplyAddressResult are Dictionary messages.
        /// ApplyType and ApplyResultStatus are Integer values. ApplyId, ApplySenderId,
        /// ApplyTargetId and ApplyMessage are String fields.
        /// </summary>
        public static MessageTag ApplyAddress { get; private set; }
        public static MessageTag ApplyId { get; private set; }
        public static MessageTag ApplyType { get; private set; }
        public static MessageTag ApplySenderId { get; private set; }
        public static MessageTag ApplyTargetId { get; private set; }
        public static MessageTag ApplyMessage { get; private set; }
        public static MessageTag ApplyAddressResult { get; private set; }
        public static MessageTag ApplyResultStatus { get; private set; }
        /// <summary>
        /// Lookups by id come in a User and a Group variant. Each variant has its own request tag,
        /// its own id tag and its own result tag. UserAddressId and GroupAddressId are both String,
        /// but they are separate tags with separate ids.
        /// </summary>
        public static MessageTag GetUserAddress { get; private set; }
        public static MessageTag GetGroupAddress { get; private set; }
        public static MessageTag UserAddressId { get; private set; }
        public static MessageTag GroupAddressId { get; private set; }
        public static MessageTag GetUserAddressResult { get; private set; }
        public static MessageTag GetGroupAddressResult { get; private set; }
        /// <summary>
        /// Every tag in this class whose name ends in Notification is built as Dictionary.
        /// OtherPartyId and OtherPartyName, declared beside the first two notifications, are String
        /// fields.
        /// </summary>
        public static MessageTag BeFriendsNotification { get; private set; }
        public static MessageTag ApplyFriendRejectNotification { get; private set; }
        public static MessageTag OtherPartyId { get; private set; }
        public static MessageTag OtherPartyName { get; private set; }
        public static MessageTag FindUserAddresses { get; private set; }
        public static MessageTag FindUserAddressesResult { get; private set; }
        public static MessageTag FindGroupAddresses { get; private set; }
        public static MessageTag FindGroupAddressesResult { get; private set; }
        public static MessageTag AddressKeyword { get; private set; }
        public static MessageTag ApplyNotAvailableNotification { get; private set; }
        public static MessageTag GetUserAddressDetail { get; private set; }
        public static MessageTag GetUserAddressDetailResult { get; private set; }
        /// <summary>
        /// In the system-message tags, SystemMessage and the request, result and reply tags are
        /// Dictionary. SystemMessages and MessageIds are List. SystemMessageId,
        /// SystemMessageContent and TargetUserId are String. SystemMessageType is declared further
        /// down among the group tags and is Integer.
        /// </summary>
        public static MessageTag GetSystemMessages { get; private set; }
        public static MessageTag GetSystemMessagesResult { get; private set; }
        public static MessageTag SystemMessage { get; private set; }
        public static MessageTag SystemMessages { get; private set; }
        public static MessageTag SystemMessageId { get; private set; }
        public static MessageTag SystemMessageContent { get; private set; }
        public static MessageTag TargetUserId { get; private set; }
        public static MessageTag GetSystemMessagesReply { get; private set; }
        public static MessageTag MessageIds { get; private set; }
        public static MessageTag ApplyFriendNotification { get; private set; }
        public static MessageTag ApplyJoinGroupNotification { get; private set; }
        public static MessageTag FriendId { get; private set; }
        public static MessageTag DeleteFriend { get; private set; }
        public static MessageTag DeleteFriendResult { get; private set; }
        /// <summary>
        /// In group management, GroupId, GroupName and CreatorId are String and AddMemberIds and
        /// RemoveMemberIds are List. DuplicatedGroupName is a Dictionary message, not a String
        /// name.
        /// </summary>
        public static MessageTag CreateGroup { get; private set; }
        public static MessageTag CreateGroupResult { get; private set; }
        public static MessageTag GroupId { get; private set; }
        public static MessageTag GroupName { get; private set; }
        public static MessageTag CreatorId { get; private set; }
        public static MessageTag AddMemberIds { get; private set; }
        public static MessageTag RemoveMemberIds { get; private set; }
        public static MessageTag DuplicatedGroupName { get; private set; }
        public static MessageTag GetGroupAddressDetail { get; private set; }
        public static MessageTag GetGroupAddressDetailResult { get; private set; }
        /// <summary>
        /// GroupCreator and GroupMaster are built as Dictionary, so each carries a record rather
        /// than a plain id string. GroupMembers is a List tag.
        /// </summary>
        public static MessageTag GroupCreator { get; private set; }
        public static MessageTag GroupMaster { get; private set; }
        public static MessageTag GroupMembers { get; private set; }
        public static MessageTag ExitGroup { get; private set; }
        public static MessageTag DismissGroup { get; private set; }
        public static MessageTag GroupDismissedNotification { get; private set; }
        public static MessageTag SystemMessageType { get; private set; }
        public static MessageTag JoinGroupNotification { get; private set; }
        public static MessageTag ChangeGroupName { get; private set; }
        public static MessageTag GroupNameChangedNotification { get; private set; }
        public static MessageTag ChangeHeadImage { get; private set; }
        public static MessageTag ChangeGroupMembers { get; private set; }
        /// <summary>
        /// ChatTableId is a String field. IsDeleted is one of the two Bool tags in this class; the
        /// other is IsFriend.
        /// </summary>
        public static MessageTag ChatTableId { get; private set; }
        public static MessageTag IsDeleted { get; private set; }
        public static MessageTag DeleteFriendNotification { get; private set; }
        public static MessageTag UserAddressNotExist { get; private set; }
        /// <summary>
        /// This NickName is built from AddressBookTagId. AdminTags has its own NickName built from
        /// AdminTagId; both are String, but they are separate instances with separate ids. The
        /// profile fields after it are GenderType (Integer) and Region, Hospital and Department
        /// (String).
        /// </summary>
        public static MessageTag NickName { get; private set; }
        public static MessageTag GenderType { get; private set; }
        public static MessageTag Region { get; private set; }
        public static MessageTag Hospital { get; private set; }
        public static MessageTag Department { get; private set; }
        /// <summary>
        /// In the phone-number lookup, UserPhones, Contacts and ContactIds are List tags, Contact
        /// is a Dictionary record, ContactId is String, and IsFriend is Bool. AccountId, declared
        /// near the end, is also String.
        /// </summary>
        public static MessageTag GetAccountsByPhoneNumbersRequest { get; private set; }
        public static MessageTag GetAccountsByPhoneNumbersResult { get; private set; }
        public static MessageTag UserPhones { get; private set; }
        public static MessageTag Contact { get; private set; }
        public static MessageTag Contacts { get; private set; }
        public static MessageTag ContactId { get; private set; }
        public static MessageTag IsFriend { get; private set; }
        public static MessageTag ConversationMemberRemovedNotification { get; private set; }
        public static MessageTag RemarkName { get; private set; }
        public static MessageTag GroupMemberChangeNotification { get; private set; }
        public static MessageTag FriendApplyByOtherExistResult { get; private set; }
        /// <summary>
        /// GetApplyFormsRequest and GetApplyFormsResult form another request and result pair, and
        /// both are Dictionary like the other message tags here.
        /// </summary>
        public static MessageTag GetApplyFormsRequest { get; private set; }
        public static MessageTag GetApplyFormsResult { get; private set; }
        public static MessageTag AccountId { get; private set; }
        public static MessageTag ContactIds { get; private set; }

        /// <summary>
        /// The body runs at most once to completion. When the flag is already set, the method
        /// returns without touching any property. Reading a property before the first call gives
        /// null, so this has to run ahead of any code that builds or parses address-book messages.
        /// </summary>
        internal static void InitializeTags()
        {
            if (!_initialized)
            {
                // Each line pairs a property with an AddressBookTagId member by hand, and nothing
                // checks that the two names agree. A mismatched member would give the property
                // another tag's id and name. The lines follow the declaration order above, which
                // makes a missing assignment easier to spot.
                GetAddresses = new AddressBookTag(AddressBookTagId.GetAddresses, TransferType.Dictionary);
                GetAddressesResult = new AddressBookTag(AddressBookTagId.GetAddressesResult, TransferType.Dictionary);
                // Worked example: AddressBookTag(AddressBookTagId.Addresses, TransferType.List)
                // yields a tag named "Addresses". Its id is that enum member's integer value, and
                // its kind is List.
                Addresses = new AddressBookTag(AddressBookTagId.Addresses, TransferType.List);
                UserAddress = new AddressBookTag(AddressBookTagId.UserAddress, TransferType.Dictionary);
                GroupAddress = new AddressBookTag(AddressBookTagId.GroupAddress, TransferType.Dictionary);
                AddressId = new AddressBookTag(AddressBookTagId.AddressId, TransferType.String);
                AddressName = new AddressBookTag(AddressBookTagId.AddressName, TransferType.String);
                UserFirstName = new AddressBookTag(AddressBookTagId.UserFirstName, TransferType.String);
                UserLastName = new AddressBookTag(AddressBookTagId.UserLastName, TransferType.String);
                UserPhone = new AddressBookTag(AddressBookTagId.UserPhone, TransferType.String);
                UserEmail = new AddressBookTag(AddressBookTagId.UserEmail, TransferType.String);
                SmallHeadImage = new AddressBookTag(AddressBookTagId.SmallHeadImage, TransferType.Binary);
                HeadImage = new AddressBookTag(AddressBookTagId.HeadImage, TransferType.String);
                ApplyAddress = new AddressBookTag(AddressBookTagId.ApplyAddress, TransferType.Dictionary);
                ApplyId = new AddressBookTag(AddressBookTagId.ApplyId, TransferType.String);
                ApplyType = new AddressBookTag(AddressBookTagId.ApplyType, TransferType.Integer);
                ApplySenderId = new AddressBookTag(AddressBookTagId.ApplySenderId, TransferType.String);
                ApplyTargetId = new AddressBookTag(AddressBookTagId.ApplyTargetId, TransferType.String);
                ApplyMessage = new AddressBookTag(AddressBookTagId.ApplyMessage, TransferType.String);
                ApplyAddressResult = new AddressBookTag(AddressBookTagId.ApplyAddressResult, TransferType.Dictionary);
                ApplyResultStatus = new AddressBookTag(AddressBookTagId.ApplyResultStatus, TransferType.Integer);
                GetUserAddress = new AddressBookTag(AddressBookTagId.GetUserAddress, TransferType.Dictionary);
                GetGroupAddress = new AddressBookTag(AddressBookTagId.GetGroupAddress, TransferType.Dictionary);
                UserAddressId = new AddressBookTag(AddressBookTagId.UserAddressId, TransferType.String);
                GroupAddressId = new AddressBookTag(AddressBookTagId.GroupAddressId, TransferType.String);
                GetUserAddressResult = new AddressBookTag(AddressBookTagId.GetUserAddressResult, TransferType.Dictionary);
                GetGroupAddressResult = new AddressBookTag(AddressBookTagId.GetGroupAddressResult, TransferType.Dictionary);
                BeFriendsNotification = new AddressBookTag(AddressBookTagId.BeFriendsNotification, TransferType.Dictionary);
                ApplyFriendRejectNotification = new AddressBookTag(AddressBookTagId.ApplyFriendRejectNotification, TransferType.Dictionary);
                OtherPartyId = new AddressBookTag(AddressBookTagId.OtherPartyId, TransferType.String);
                OtherPartyName = new AddressBookTag(AddressBookTagId.OtherPartyName, TransferType.String);
                FindUserAddresses = new AddressBookTag(AddressBookTagId.FindUserAddresses, TransferType.Dictionary);
                FindUserAddressesResult = new AddressBookTag(AddressBookTagId.FindUserAddressesResult, TransferType.Dictionary);
                FindGroupAddresses = new AddressBookTag(AddressBookTagId.FindGroupAddresses, TransferType.Dictionary);
                FindGroupAddressesResult = new AddressBookTag(AddressBookTagId.FindGroupAddressesResult, TransferType.Dictionary);
                AddressKeyword = new AddressBookTag(AddressBookTagId.AddressKeyword, TransferType.String);
                ApplyNotAvailableNotification = new AddressBookTag(AddressBookTagId.ApplyNotAvailableNotification, TransferType.Dictionary);
                GetUserAddressDetail = new AddressBookTag(AddressBookTagId.GetUserAddressDetail, TransferType.Dictionary);
                GetUserAddressDetailResult = new AddressBookTag(AddressBookTagId.GetUserAddressDetailResult, TransferType.Dictionary);
                GetSystemMessages = new AddressBookTag(AddressBookTagId.GetSystemMessages, TransferType.Dictionary);
                GetSystemMessagesResult = new AddressBookTag(AddressBookTagId.GetSystemMessagesResult, TransferType.Dictionary);
                SystemMessage = new AddressBookTag(AddressBookTagId.SystemMessage, TransferType.Dictionary);
                SystemMessages = new AddressBookTag(AddressBookTagId.SystemMessages, TransferType.List);
                SystemMessageId = new AddressBookTag(AddressBookTagId.SystemMessageId, TransferType.String);
                SystemMessageContent = new AddressBookTag(AddressBookTagId.SystemMessageContent, TransferType.String);
                TargetUserId = new AddressBookTag(AddressBookTagId.TargetUserId, TransferType.String);
                GetSystemMessagesReply = new AddressBookTag(AddressBookTagId.GetSystemMessagesReply, TransferType.Dictionary);
                MessageIds = new AddressBookTag(AddressBookTagId.MessageIds, TransferType.List);
                ApplyFriendNotification = new AddressBookTag(AddressBookTagId.ApplyFriendNotification, TransferType.Dictionary);
                ApplyJoinGroupNotification = new AddressBookTag(AddressBookTagId.ApplyJoinGroupNotification, TransferType.Dictionary);
                FriendId = new AddressBookTag(AddressBookTagId.FriendId, TransferType.String);
                DeleteFriend = new AddressBookTag(AddressBookTagId.DeleteFriend, TransferType.Dictionary);
                DeleteFriendResult = new AddressBookTag(AddressBookTagId.DeleteFriendResult, TransferType.Dictionary);
                CreateGroup = new AddressBookTag(AddressBookTagId.CreateGroup, TransferType.Dictionary);
                CreateGroupResult = new AddressBookTag(AddressBookTagId.CreateGroupResult, TransferType.Dictionary);
                GroupId = new AddressBookTag(AddressBookTagId.GroupId, TransferType.String);
                GroupName = new AddressBookTag(AddressBookTagId.GroupName, TransferType.String);
                CreatorId = new AddressBookTag(AddressBookTagId.CreatorId, TransferType.String);
                AddMemberIds = new AddressBookTag(AddressBookTagId.AddMemberIds, TransferType.List);
                RemoveMemberIds = new AddressBookTag(AddressBookTagId.RemoveMemberIds, TransferType.List);
                DuplicatedGroupName = new AddressBookTag(AddressBookTagId.DuplicatedGroupName, TransferType.Dictionary);
                GetGroupAddressDetail = new AddressBookTag(AddressBookTagId.GetGroupAddressDetail, TransferType.Dictionary);
                GetGroupAddressDetailResult = new AddressBookTag(AddressBookTagId.GetGroupAddressDetailResult, TransferType.Dictionary);
                GroupCreator = new AddressBookTag(AddressBookTagId.GroupCreator, TransferType.Dictionary);
                GroupMaster = new AddressBookTag(AddressBookTagId.GroupMaster, TransferType.Dictionary);
                GroupMembers = new AddressBookTag(AddressBookTagId.GroupMembers, TransferType.List);
                ExitGroup = new AddressBookTag(AddressBookTagId.ExitGroup, TransferType.Dictionary);
                DismissGroup = new AddressBookTag(AddressBookTagId.DismissGroup, TransferType.Dictionary);
                GroupDismissedNotification = new AddressBookTag(AddressBookTagId.GroupDismissedNotification, TransferType.Dictionary);
                // SystemMessageType is assigned here among the group tags, which matches where its
                // property is declared. The assignments follow the declaration order rather than
                // grouping by feature.
                SystemMessageType = new AddressBookTag(AddressBookTagId.SystemMessageType, TransferType.Integer);
                JoinGroupNotification = new AddressBookTag(AddressBookTagId.JoinGroupNotification, TransferType.Dictionary);
                ChangeGroupName = new AddressBookTag(AddressBookTagId.ChangeGroupName, TransferType.Dictionary);
                GroupNameChangedNotification = new AddressBookTag(AddressBookTagId.GroupNameChangedNotification, TransferType.Dictionary);
                ChangeHeadImage = new AddressBookTag(AddressBookTagId.ChangeHeadImage, TransferType.Dictionary);
                ChangeGroupMembers = new AddressBookTag(AddressBookTagId.ChangeGroupMembers, TransferType.Dictionary);
                ChatTableId = new AddressBookTag(AddressBookTagId.ChatTableId, TransferType.String);
                IsDeleted = new AddressBookTag(AddressBookTagId.IsDeleted, TransferType.Bool);
                DeleteFriendNotification = new AddressBookTag(AddressBookTagId.DeleteFriendNotification, TransferType.Dictionary);
                UserAddressNotExist = new AddressBookTag(AddressBookTagId.UserAddressNotExist, TransferType.Dictionary);
                NickName = new AddressBookTag(AddressBookTagId.NickName, TransferType.String);
                GenderType = new AddressBookTag(AddressBookTagId.GenderType, TransferType.Integer);
                Region = new AddressBookTag(AddressBookTagId.Region, TransferType.String);
                Hospital = new AddressBookTag(AddressBookTagId.Hospital, TransferType.String);
                Department = new AddressBookTag(AddressBookTagId.Department, TransferType.String);
                // GetAccountsByPhoneNumbersRequest and GetAccountsByPhoneNumbersResult are both
                // Dictionary. The phone numbers themselves go under UserPhones, a List tag, rather
                // than under the String tag UserPhone.
                GetAccountsByPhoneNumbersRequest = new AddressBookTag(AddressBookTagId.GetAccountsByPhoneNumbersRequest, TransferType.Dictionary);
                GetAccountsByPhoneNumbersResult = new AddressBookTag(AddressBookTagId.GetAccountsByPhoneNumbersResult, TransferType.Dictionary);
                UserPhones = new AddressBookTag(AddressBookTagId.UserPhones, TransferType.List);
                Contact = new AddressBookTag(AddressBookTagId.Contact, TransferType.Dictionary);
                Contacts = new AddressBookTag(AddressBookTagId.Contacts, TransferType.List);
                ContactId = new AddressBookTag(AddressBookTagId.ContactId, TransferType.String);
                IsFriend = new AddressBookTag(AddressBookTagId.IsFriend, TransferType.Bool);
                ConversationMemberRemovedNotification = new AddressBookTag(AddressBookTagId.ConversationMemberRemovedNotification, TransferType.Dictionary);
                RemarkName = new AddressBookTag(AddressBookTagId.RemarkName, TransferType.String);
                GroupMemberChangeNotification = new AddressBookTag(AddressBookTagId.GroupMemberChangeNotification, TransferType.Dictionary);
                FriendApplyByOtherExistResult = new AddressBookTag(AddressBookTagId.FriendApplyByOtherExistResult, TransferType.Dictionary);
                GetApplyFormsRequest = new AddressBookTag(AddressBookTagId.GetApplyFormsRequest, TransferType.Dictionary);
                GetApplyFormsResult = new AddressBookTag(AddressBookTagId.GetApplyFormsResult, TransferType.Dictionary);
                AccountId = new AddressBookTag(AddressBookTagId.AccountId, TransferType.String);
                // ContactIds is the last tag built. The flag is set immediately after it, so this
                // line completes the set.
                ContactIds = new AddressBookTag(AddressBookTagId.ContactIds, TransferType.List);

                // The flag is set after all assignments. Moving it above them would let a run that
                // fails midway be marked as done, leaving null properties that later calls would
                // never fill.
                _initialized = true;
            }
        }
    }
}
