/*
 * Internal protocol tag ids for address book messages: listing and looking up user and group
 * addresses, friend applications and their notifications, system messages, group creation and
 * membership, and finding contacts by phone number. Every value is explicit and they run from
 * 120001 to 120105 without gaps. They sit in the 12 block, distinct from the 11 and 31 blocks of
 * the account and API tag enums.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum AddressBookTagId : int
    {
        GetAddresses = 120001,
        GetAddressesResult = 120002,
        Addresses = 120003,
        UserAddress = 120004,
        GroupAddress = 120005,
        AddressId = 120006,
        AddressName = 120007,
        UserFirstName = 120008,
        UserLastName = 120009,
        UserPhone = 120010,
        UserEmail = 120011,
        SmallHeadImage = 120012,
        HeadImage = 120013,

        GetAddressInfo = 120014,
        GetAddressInfoResult = 120015,

        ApplyAddress = 120016,
        ApplyId = 120017,
        ApplyType = 120018,
        ApplySenderId = 120019,
        ApplyTargetId = 120020,
        ApplyMessage = 120021,
        ApplyAddressResult = 120022,
        ApplyResultStatus = 120023,

        GetUserAddress = 120024,
        GetGroupAddress = 120025,
        UserAddressId = 120026,
        GroupAddressId = 120027,
        GetUserAddressResult = 120028,
        GetGroupAddressResult = 120029,

        //好友申请成功推送
        BeFriendsNotification = 120030,

        //好友申请被拒推送
        ApplyFriendRejectNotification = 120031,
        OtherPartyId = 120032,
        OtherPartyName = 120033,

        FindUserAddresses = 120034,
        FindUserAddressesResult = 120035,
        FindGroupAddresses = 120036,
        FindGroupAddressesResult = 120037,
        AddressKeyword = 120038,
        //添加好邀请状态无法发送通知
        ApplyNotAvailableNotification = 120039,

        GetUserAddressDetail = 120040,
        GetUserAddressDetailResult = 120041,

        GetSystemMessages = 120042,
        GetSystemMessagesResult = 120043,
        /// <summary>
        /// SystemMessage and SystemMessages are separate tags, 120044 and 120045, one singular and
        /// one plural; the same pairing holds for Group/Groups (120058/120059) and Contact/Contacts
        /// (120094/120095).
        /// </summary>
        SystemMessage = 120044,
        SystemMessages = 120045,
        SystemMessageId = 120046,
        SystemMessageContent = 120047,
        /// <summary>
        /// TargetUserId is 120048 here and 110028 in AccountTagId: the names are equal but the ids
        /// are not.
        /// </summary>
        TargetUserId = 120048,
        GetSystemMessagesReply = 120049,
        MessageIds = 120050,

        //好友申请推送通知
        ApplyFriendNotification = 120051,
        ApplyJoinGroupNotification = 120052,

        FriendId = 120053,
        DeleteFriend = 120054,
        DeleteFriendResult = 120055,

        CreateGroup = 120056,
        CreateGroupResult = 120057,
        Group = 120058,
        Groups = 120059,
        /// <summary>
        /// GroupId (120060) and GroupAddressId (120027) are separate tags, so the name a message
        /// uses decides the value it sends.
        /// </summary>
        GroupId = 120060,
        GroupName = 120061,
        CreatorId = 120062,

        AddMemberIds = 120063,
        RemoveMemberIds = 120064,
        //新建Group时群名称重复
        DuplicatedGroupName = 120065,

        GetGroupAddressDetail = 120066,
        GetGroupAddressDetailResult = 120067,

        GroupCreator = 120068,
        GroupMasterId = 120069,
        GroupMaster = 120070,
        GroupMembers = 120071,

        ExitGroup = 120072,
        DismissGroup = 120073,

        GroupDismissedNotification = 120074,

        SystemMessageType = 120075,
        JoinGroupNotification = 120076,
        NewMemberJoinedNotification = 120077,

        ChangeGroupName = 120078,
        GroupNameChangedNotification = 120079,

        ChangeHeadImage = 120080,

        ChangeGroupMembers = 120081,

        ChatTableId = 120082,

        IsDeleted = 120083,

        DeleteFriendNotification = 120084,

        UserAddressNotExist = 120085,

        /// <summary>
        /// NickName through Department mirror the AccountTagId members valued 110017 to 110021, but
        /// here they are 120086 to 120090; casting the int of one to the other enum gives no
        /// defined member.
        /// </summary>
        NickName = 120086,
        GenderType = 120087,
        Region = 120088,
        Hospital = 120089,
        Department = 120090,

        //手机号段查询账户
        GetAccountsByPhoneNumbersRequest = 120091,
        GetAccountsByPhoneNumbersResult = 120092,
        UserPhones = 120093,
        Contact = 120094,
        Contacts = 120095,
        ContactId = 120096,
        IsFriend = 120097,

        ConversationMemberRemovedNotification = 120098,

        /// <summary>
        /// RemarkName repeats AccountTagId.RemarkName (110029) with the id 120099.
        /// </summary>
        RemarkName = 120099,

        GroupMemberChangeNotification = 120100,

        FriendApplyByOtherExistResult = 120101,

        GetApplyFormsRequest = 120102,
        GetApplyFormsResult = 120103,
        AccountId = 120104, //发出请求的账户
        /// <summary>
        /// ContactIds is the last value, 120105; the trailing comma lets 120106 be appended next
        /// without editing this line.
        /// </summary>
        ContactIds = 120105,
    }
}
