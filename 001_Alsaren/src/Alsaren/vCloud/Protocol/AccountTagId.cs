/*
 * Internal protocol tag ids for account messages: passwords, user and extension info, remark names
 * and visitor accounts. The values are explicit and run from 110001 to 110048 without gaps, and
 * the 11 prefix keeps them apart from the 12 and 31 blocks used by the other tag enums.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum AccountTagId : int
    {
        AccountId = 110001,

        ChangeAccountPassword = 110002,
        Password = 110003,
        AccountType = 110004,

        FindUser = 110005,
        FindUserSuccess = 110006,

        FindUserExtentionInfoRequest = 110007,
        FindUserExtentionInfoResult = 110008,
        ApplicationInfoMessage = 110009,
        ApplicationId = 110010,
        ApplicationName = 110011,
        ApplicationInfoMessages = 110012,
        UserApplicationChangedNotification = 110013,

        AccountsIsNotExisting = 110014,
        AccountIds = 110015,

        /// <summary>
        /// NickName, GenderType, Region and Department recur in AddressBookTagId under different
        /// 12xxxx ids.
        /// </summary>
        UserId = 110016,
        NickName = 110017,
        GenderType = 110018,
        Region = 110019,
        Hosptial = 110020,
        Department = 110021,

        UserInfo = 110022,
        UpdateUserInfo = 110023,

        Name = 110024,
        UserType = 110025,

        DuplicatedAccountResult = 110026,

        //修改备注认证类
        SourceUserId = 110027,
        /// <summary>
        /// TargetUserId is 110028 here but 120048 in AddressBookTagId; the names match while the
        /// ids differ, so cast from the correct enum.
        /// </summary>
        TargetUserId = 110028,

        RemarkName = 110029,

        AddRemarkInfoRequest = 110030,
        UpdateRemarkInfoRequest = 110031,
        GetRemarkInfoRequest = 110032,
        RemarkId = 110033,
        AddRemarkInfoResult = 110034,
        GetRemarkInfoResult = 110035,

        UserPasswordChangedByAdmin = 110036,

        ChangeFriendRemarkNotification = 110037,

        ChangePasswordRequest = 110038,

        OriginalPassword = 110039,

        OriginalPasswordErrorResult = 110040,

        FindAvailableVisitorAccountRequest = 110041,
        UserIds = 110042,
        FindAvailableVisitorAccountResult = 110043,
        SessionId = 110044,
        VisitorAccountHasBeenUserd = 110045,

        UpdateVisitorInfoRequest = 110046,
        DynamicId = 110047,

        /// <summary>
        /// The next free value is 110049.
        /// </summary>
        RemoveVisitorInfoRequest = 110048
    }
}
