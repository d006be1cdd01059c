/*
 * Holds one shared MessageTag for each account-related protocol field and message, grouped into
 * registration, personal information, friend remarks and account management. Every property stays
 * null until InitializeTags runs. That method builds each tag as an AccountTag, pairing an
 * AccountTagId with the TransferType that says how its value travels: string, integer, dictionary
 * or list. Callers must run InitializeTags before reading any tag, and later calls do nothing
 * because a static flag records that setup has already happened. AccountTag only converts the enum
 * member into the numeric id and name that MessageTag takes.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    internal class AccountTags
    {
        /// <summary>
        /// Set only at the end of InitializeTags, so once it is true every later call skips
        /// construction and the tag instances already handed out stay the ones the properties
        /// return.
        /// </summary>
        private static bool _initialized = false;

        #region 注册帐号相关-3000
        /// <summary>
        /// Each property can be read from outside but assigned only inside this class, and each
        /// reads as null until InitializeTags has run.
        /// </summary>
        public static MessageTag AccountId { get; private set; }
        public static MessageTag ChangeAccountPassword { get; private set; } 
        public static MessageTag Password { get; private set; }
        public static MessageTag AccountType { get; private set; }
        public static MessageTag FindUser { get; private set; }
        public static MessageTag FindUserSuccess { get; private set; }
        public static MessageTag FindUserExtentionInfoRequest { get; private set; }
        public static MessageTag FindUserExtentionInfoResult { get; private set; }
        public static MessageTag ApplicationInfoMessage { get; private set; }
        public static MessageTag ApplicationInfoMessages { get; private set; }
        public static MessageTag ApplicationId { get; private set; }
        public static MessageTag ApplicationName { get; private set; }
        public static MessageTag UserApplicationChangedNotification { get; private set; }
        public static MessageTag AccountsIsNotExisting { get; private set; }
        public static MessageTag AccountIds { get; private set; }
        /// <summary>
        /// Declared with the registration tags but assigned in the personal-information block of
        /// InitializeTags; where it is assigned does not affect the tag it gets.
        /// </summary>
        public static MessageTag DuplicatedAccountResult { get; private set; }
        #endregion

        #region 个人信息设置-3050
        public static MessageTag UserId { get; private set; }
        public static MessageTag NickName { get; private set; }
        public static MessageTag GenderType { get; private set; }
        public static MessageTag Region { get; private set; }
        public static MessageTag Hosptial { get; private set; }
        public static MessageTag Department { get; private set; }
        public static MessageTag UserInfo { get; private set; }
        public static MessageTag UpdateUserInfo { get; private set; }
        public static MessageTag Name { get; private set; }
        public static MessageTag UserType { get; private set; }
        #endregion

        #region 备注好友信息-3100
        public static MessageTag SourceUserId { get; private set; }
        public static MessageTag TargetUserId { get; private set; }
        public static MessageTag RemarkName { get; private set; }
        public static MessageTag AddRemarkInfoRequest { get; private set; }
        public static MessageTag UpdateRemarkInfoRequest { get; private set; }
        public static MessageTag GetRemarkInfoRequest { get; private set; }
        public static MessageTag RemarkId { get; private set; }
        public static MessageTag AddRemarkInfoResult { get; private set; }
        public static MessageTag GetRemarkInfoResult { get; private set; }
        public static MessageTag UserPasswordChangedByAdmin { get; private set; }
        public static MessageTag ChangeFriendRemarkNotification { get; private set; }
        #endregion

        #region 账户管理-3150
        public static MessageTag ChangePasswordRequest { get; private set; }
        public static MessageTag OriginalPassword { get; private set; }
        public static MessageTag OriginalPasswordErrorResult { get; private set; }
        public static MessageTag FindAvailableVisitorAccountRequest { get; private set; }
        public static MessageTag UserIds { get; private set; }
        public static MessageTag FindAvailableVisitorAccountResult { get; private set; }
        public static MessageTag SessionId { get; private set; }
        public static MessageTag VisitorAccountHasBeenUserd { get; private set; }
        public static MessageTag UpdateVisitorInfoRequest { get; private set; }
        public static MessageTag DynamicId { get; private set; }
        public static MessageTag RemoveVisitorInfoRequest { get; private set; }
        #endregion

        /// <summary>
        /// Creates every tag in one pass. No assignment reads another tag, so their order inside
        /// the guarded block does not matter, and the flag is set only after all of them exist.
        /// </summary>
        internal static void InitializeTags()
        {
            // A second call returns at once and leaves the existing instances untouched, so tags
            // obtained earlier still refer to the same objects the properties hold.
            if (!_initialized)
            {
                #region 注册帐号相关-3000
                // Scalar fields such as ids, names and passwords use String or Integer, while the
                // request, result and notification tags use Dictionary.
                AccountId = new AccountTag(AccountTagId.AccountId, TransferType.String);
                ChangeAccountPassword = new AccountTag(AccountTagId.ChangeAccountPassword, TransferType.Dictionary);
                Password = new AccountTag(AccountTagId.Password, TransferType.String);
                AccountType = new AccountTag(AccountTagId.AccountType, TransferType.Integer);
                FindUser = new AccountTag(AccountTagId.FindUser, TransferType.Dictionary);
                FindUserSuccess = new AccountTag(AccountTagId.FindUserSuccess, TransferType.Dictionary);
                FindUserExtentionInfoRequest = new AccountTag(AccountTagId.FindUserExtentionInfoRequest, TransferType.Dictionary);
                FindUserExtentionInfoResult = new AccountTag(AccountTagId.FindUserExtentionInfoResult, TransferType.Dictionary);
                ApplicationInfoMessage = new AccountTag(AccountTagId.ApplicationInfoMessage,TransferType.Dictionary);
                ApplicationId = new AccountTag(AccountTagId.ApplicationId, TransferType.String);
                ApplicationName = new AccountTag(AccountTagId.ApplicationName, TransferType.String);
                // ApplicationInfoMessages is List-typed, while the singular ApplicationInfoMessage
                // is a Dictionary; AccountIds and UserIds below also use List.
                ApplicationInfoMessages = new AccountTag(AccountTagId.ApplicationInfoMessages, TransferType.List);
                UserApplicationChangedNotification = new AccountTag(AccountTagId.UserApplicationChangedNotification, TransferType.Dictionary);
                AccountsIsNotExisting = new AccountTag(AccountTagId.AccountsIsNotExisting, TransferType.Dictionary);
                AccountIds = new AccountTag(AccountTagId.AccountIds, TransferType.List);
                #endregion

                #region 个人信息设置-3050
                UserId = new AccountTag(AccountTagId.UserId, TransferType.String);
                NickName = new AccountTag(AccountTagId.NickName, TransferType.String);
                GenderType = new AccountTag(AccountTagId.GenderType, TransferType.Integer);
                Region = new AccountTag(AccountTagId.Region, TransferType.String);
                Hosptial = new AccountTag(AccountTagId.Hosptial, TransferType.String);
                Department = new AccountTag(AccountTagId.Department, TransferType.String);
                UserInfo = new AccountTag(AccountTagId.UserInfo, TransferType.Dictionary);
                UpdateUserInfo = new AccountTag(AccountTagId.UpdateUserInfo, TransferType.Dictionary);
                Name = new AccountTag(AccountTagId.Name, TransferType.String);
                UserType = new AccountTag(AccountTagId.UserType, TransferType.Integer);
                DuplicatedAccountResult = new AccountTag(AccountTagId.DuplicatedAccountResult, TransferType.Dictionary);
                #endregion

                #region 备注好友信息-3100
                SourceUserId = new AccountTag(AccountTagId.SourceUserId,TransferType.String);
                TargetUserId = new AccountTag(AccountTagId.TargetUserId, TransferType.String);
                RemarkName = new AccountTag(AccountTagId.RemarkName,TransferType.String);
                AddRemarkInfoRequest = new AccountTag(AccountTagId.AddRemarkInfoRequest,TransferType.Dictionary);
                UpdateRemarkInfoRequest = new AccountTag(AccountTagId.UpdateRemarkInfoRequest, TransferType.Dictionary);
                GetRemarkInfoRequest = new AccountTag(AccountTagId.GetRemarkInfoRequest, TransferType.Dictionary);
                RemarkId = new AccountTag(AccountTagId.RemarkId, TransferType.String);
                AddRemarkInfoResult = new AccountTag(AccountTagId.AddRemarkInfoResult, TransferType.Dictionary);
                GetRemarkInfoResult = new AccountTag(AccountTagId.GetRemarkInfoResult, TransferType.Dictionary);
                UserPasswordChangedByAdmin = new AccountTag(AccountTagId.UserPasswordChangedByAdmin, TransferType.Dictionary);
                ChangeFriendRemarkNotification = new AccountTag(AccountTagId.ChangeFriendRemarkNotification,TransferType.Dictionary);
                #endregion

                #region 账户管理-3150
                ChangePasswordRequest = new AccountTag(AccountTagId.ChangePasswordRequest,TransferType.Dictionary);
                OriginalPassword = new AccountTag(AccountTagId.OriginalPassword, TransferType.String);
                OriginalPasswordErrorResult = new AccountTag(AccountTagId.OriginalPasswordErrorResult,TransferType.Dictionary);
                FindAvailableVisitorAccountRequest = new AccountTag(AccountTagId.FindAvailableVisitorAccountRequest, TransferType.Dictionary);
                UserIds = new AccountTag(AccountTagId.UserIds, TransferType.List); 
                FindAvailableVisitorAccountResult = new AccountTag(AccountTagId.FindAvailableVisitorAccountResult, TransferType.Dictionary);
                SessionId = new AccountTag(AccountTagId.SessionId, TransferType.String);
                VisitorAccountHasBeenUserd = new AccountTag(AccountTagId.VisitorAccountHasBeenUserd, TransferType.Dictionary);
                UpdateVisitorInfoRequest = new AccountTag(AccountTagId.UpdateVisitorInfoRequest, TransferType.Dictionary);
                DynamicId = new AccountTag(AccountTagId.DynamicId, TransferType.String);
                RemoveVisitorInfoRequest = new AccountTag(AccountTagId.RemoveVisitorInfoRequest, TransferType.Dictionary);
                #endregion

                // Reached only after every assignment above has finished, so if a constructor
                // throws partway the flag stays false and the next call rebuilds the whole block.
                _initialized = true;
            }
        }   
    }

    /// <summary>
    /// Ties the account tag ids to MessageTag: each instance carries the enum's integer value as
    /// its id and the enum member's name as its text name.
    /// </summary>
    internal class AccountTag : MessageTag 
    {
        /// <summary>
        /// For example, AccountTag(AccountTagId.Password, TransferType.String) passes
        /// (int)AccountTagId.Password, the ToString result "Password" and String to the base
        /// constructor, so a tag's name follows the enum member used in the call.
        /// </summary>
        public AccountTag(AccountTagId id,TransferType type) : 
            base((int)id, id.ToString(),type)
        {
        }
    }
}
