/*
 * Account protocol messages, each a DictionaryMessage that carries its fields as tagged elements.
 * Every class has a building constructor and a reading constructor. The building constructor
 * stores the given values in read-only properties and adds one element per field under an
 * AccountTags key. The reading constructor takes a received Message and reads the same keys back.
 * The static Convert method is the entry point for received data: it compares the message tag with
 * the class's own tag, returns null on a mismatch and otherwise runs the reading constructor.
 * Writer and reader must use the same key for each field, or that field is lost on a round trip.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Client.Account
{
    // 账户不存在返回
    // [Tag.Account.AccountsIsNotExisting::Element]
    // AccountIds {Tag.Account.AccountIds::Element}

    // [Tag.Account.AccountIds::Contain elements]
    // AccountId {Tag.Account.AccountId.String}
    // AccountId {Tag.Account.AccountId.String}
    // AccountId {Tag.Account.AccountId.String}
    internal class AccountsIsNotExsitingResult : DictionaryMessage
    {
        /// <summary>
        /// Holds the caller's sequence itself when building, and a fixed array of the parsed ids
        /// when read from a message.
        /// </summary>
        public IEnumerable<string> AccountIds { get; }

        /// <summary>
        /// The parameter is named userIds but fills AccountIds; every id ends up as a string entry
        /// in a single list element.
        /// </summary>
        public AccountsIsNotExsitingResult(IEnumerable<string> userIds) : base(AccountTags.AccountsIsNotExisting)
        {
            AccountIds = userIds;
            // All ids go into one ListElement, which is added under AccountIds once the loop ends.
            // An empty sequence still produces an empty list element rather than no element, so
            // the reading side always finds the key.
            ListElement userIdList = new ListElement();
            // The sequence is enumerated here. The property keeps the same reference, so any
            // reader of AccountIds enumerates it again.
            foreach (var userId in userIds)
            {
                // Each id is wrapped as a StringElement under the AccountId key inside the list.
                userIdList.AddMessage(AccountTags.AccountId, new StringElement(userId));
            }
            AddMessage(AccountTags.AccountIds, userIdList);
        }

        /// <summary>
        /// This reading constructor is public, so calling it directly skips the tag check that
        /// Convert performs.
        /// </summary>
        public AccountsIsNotExsitingResult(Message message) : base(message)
        {
            // Each list entry's element is cast with as, so an entry that is not a StringElement
            // becomes null and reading its Value throws. ToArray takes a snapshot in list order: a
            // list holding "a" then "b" yields ["a", "b"].
            AccountIds = GetElement<ListElement>(AccountTags.AccountIds).Value.Select(x => (x.Element as StringElement).Value).ToArray();
        }

        /// <summary>
        /// A null result only means the message carries another tag. It does not signal a parse
        /// failure; any failure would surface in the reading constructor instead.
        /// </summary>
        public static AccountsIsNotExsitingResult Convert(Message message)
        {
            if (message.Tag != AccountTags.AccountsIsNotExisting)
            {
                return null;
            }
            return new AccountsIsNotExsitingResult(message);
        }

    }

    // 添加备注名请求
    // [Tag.Account.AddRemarkInfoRequest::Element]
    // SourceUserId {Tag.Account.SourceUserId::String}
    // TargetUserId {Tag.Account.TargetUserId::String}
    // RemarkName {Tag.Account.RemarkName::String}

    internal class AddRemarkInfoRequest : DictionaryMessage
    {
        /// <summary>
        /// Uses the same three keys as ChangeFriendRemarkNotification, so only the message tag
        /// tells this request apart from that notification.
        /// </summary>
        public string SourceUserId { get; }

        public string TargetUserId { get; }

        public string RemarkName { get; }

        /// <summary>
        /// The three strings are added exactly as given, with no substitute for null. The reading
        /// constructor looks each one up by the same key.
        /// </summary>
        public AddRemarkInfoRequest(string sourceUserId, string targetUserId, string remarkName) : base(AccountTags.AddRemarkInfoRequest)
        {
            SourceUserId = sourceUserId;
            TargetUserId = targetUserId;
            RemarkName = remarkName;
            AddMessage(AccountTags.SourceUserId, new StringElement(SourceUserId));
            AddMessage(AccountTags.TargetUserId, new StringElement(TargetUserId));
            AddMessage(AccountTags.RemarkName, new StringElement(RemarkName));
        }

        /// <summary>
        /// Public like the list-reading constructor above, so direct use bypasses the tag test in
        /// Convert.
        /// </summary>
        public AddRemarkInfoRequest(Message message) : base(message)
        {
            SourceUserId = GetElement<StringElement>(AccountTags.SourceUserId).Value;
            TargetUserId = GetElement<StringElement>(AccountTags.TargetUserId).Value;
            RemarkName = GetElement<StringElement>(AccountTags.RemarkName).Value;
        }

        public static AddRemarkInfoRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.AddRemarkInfoRequest)
            {
                return null;
            }
            return new AddRemarkInfoRequest(message);
        }
    }

    // 添加备注名返回
    // [Tag.Account.AddRemarkInfoResult::Element]
    // Id {Tag.Account.RemarkId::String}

    internal class AddRemarkInfoResult : DictionaryMessage
    {
        /// <summary>
        /// The new remark's id, written and read under RemarkId.
        /// </summary>
        public string Id { get; }

        public AddRemarkInfoResult(string id) : base(AccountTags.AddRemarkInfoResult)
        {
            Id = id;
            // The key is RemarkId rather than a generic id key, and the reading constructor must
            // use the same one.
            AddMessage(AccountTags.RemarkId, new StringElement(Id));
        }

        public AddRemarkInfoResult(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AccountTags.RemarkId).Value;
        }

        public static AddRemarkInfoResult Convert(Message message)
        {
            if (message.Tag != AccountTags.AddRemarkInfoResult)
            {
                return null;
            }
            return new AddRemarkInfoResult(message);
        }
    }

    //[Tag.Account.ApplicationInfoMessage::Element]
    //ApplicationId {Tag.Account.ApplicationId::String}
    //ApplicationName {Tag.Account.ApplicationName::String}
    internal class ApplicationInfoMessage : DictionaryMessage
    {
        public string ApplicationId { get; }

        public string ApplicationName { get; }

        /// <summary>
        /// The property is assigned and the element is added field by field; both fields are always
        /// written.
        /// </summary>
        public ApplicationInfoMessage(string applicationId, string applicationName) : base(AccountTags.ApplicationInfoMessage)
        {
            ApplicationId = applicationId;
            AddMessage(AccountTags.ApplicationId, new StringElement(applicationId));
            ApplicationName = applicationName;
            AddMessage(AccountTags.ApplicationName, new StringElement(applicationName));            
        }

        /// <summary>
        /// Without an access modifier this constructor is private, so received messages are parsed
        /// only through Convert.
        /// </summary>
        ApplicationInfoMessage(Message message) : base(message)
        {
            ApplicationId = GetElement<StringElement>(AccountTags.ApplicationId).Value;
            ApplicationName = GetElement<StringElement>(AccountTags.ApplicationName).Value;
        }

        public static ApplicationInfoMessage Convert(Message message)
        {
            if (message.Tag != AccountTags.ApplicationInfoMessage)
            {
                return null;
            }
            return new ApplicationInfoMessage(message);
        }
    }

    // 管理员修改用户密码
    // [Tag.Account.ChangeAccountPassword::Element]
    // AccountId {Tag.Account.AccountId::String} 帐号Id
    // Password {Tag.Account.Password::String} 新密码
    // AccountType {Tag.Account.AccountType::Element} 帐号类型（当前只有用户类型可操作）

    internal class ChangeAccountPasswordRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string Password { get; }

        /// <summary>
        /// Sent on the wire as an integer rather than as a string.
        /// </summary>
        public LoginType AccountType { get; }

        public ChangeAccountPasswordRequest(string accountId, string password, LoginType accountType) : base(AccountTags.ChangeAccountPassword)
        {
            AccountId = accountId;
            AddMessage(AccountTags.AccountId, new StringElement(accountId));
            Password = password;
            AddMessage(AccountTags.Password, new StringElement(password));
            AccountType = accountType;
            // The enum goes out as its integer value. The reading side casts it back without a
            // range check, so an integer with no matching LoginType member still becomes a
            // LoginType value.
            AddMessage(AccountTags.AccountType, new IntegerElement((int)accountType));
        }

        private ChangeAccountPasswordRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
            Password = GetElement<StringElement>(AccountTags.Password).Value;
            // The integer is cast straight back to LoginType with no validation.
            AccountType = (LoginType) GetElement<IntegerElement>(AccountTags.AccountType).Value;
        }

        public static ChangeAccountPasswordRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.ChangeAccountPassword)
            {
                return null;
            }
            return new ChangeAccountPasswordRequest(message);
        }
    }

    // 好友备注名修改通知
    // [Tag.Account.ChangeFriendRemarkNotification::Element]
    // SourceUserId {Tag.Account.SourceUserId::String}
    // TargetUserId {Tag.Account.TargetUserId::String}
    // RemarkName {Tag.Account.RemarkName::String}
    internal class ChangeFriendRemarkNotification : DictionaryMessage
    {
        /// <summary>
        /// Shares the keys of AddRemarkInfoRequest; the ChangeFriendRemarkNotification tag is what
        /// marks this as a notification.
        /// </summary>
        public string SourceUserId { get; }

        public string TargetUserId { get; }

        public string RemarkName { get; }

        public ChangeFriendRemarkNotification(string sourceUserId, string targetUserId, string remarkName)
            : base(AccountTags.ChangeFriendRemarkNotification)
        {
            SourceUserId = sourceUserId;
            AddMessage(AccountTags.SourceUserId, new StringElement(SourceUserId));
            TargetUserId = targetUserId;
            AddMessage(AccountTags.TargetUserId, new StringElement(TargetUserId));
            RemarkName = remarkName;
            AddMessage(AccountTags.RemarkName, new StringElement(RemarkName));
        }

        /// <summary>
        /// Private, leaving Convert as the only path from a received Message.
        /// </summary>
        private ChangeFriendRemarkNotification(Message message) : base(message)
        {
            SourceUserId = GetElement<StringElement>(AccountTags.SourceUserId).Value;
            TargetUserId = GetElement<StringElement>(AccountTags.TargetUserId).Value;
            RemarkName = GetElement<StringElement>(AccountTags.RemarkName).Value;
        }

        public static ChangeFriendRemarkNotification Convert(Message message)
        {
            if (message.Tag != AccountTags.ChangeFriendRemarkNotification)
            {
                return null;
            }
            return new ChangeFriendRemarkNotification(message);
        }
    }

    // 修改密码请求
    // [Tag.Account.ChangePasswordRequest::Element]
    // AccountId {Tag.Account.AccountId::String} 帐号Id
    // Password {Tag.Account.OriginalPassword::String} 原始密码
    // Password {Tag.Account.Password::String} 新密码


    internal class ChangePasswordRequest : DictionaryMessage
    {
        public string AccountId { get; }

        /// <summary>
        /// Kept under its own OriginalPassword key so it cannot collide with the new password
        /// stored under Password.
        /// </summary>
        public string OriginalPassword { get; }

        public string Password { get; }

        public ChangePasswordRequest(string accountId, string originalPassword, string password)
            : base(AccountTags.ChangePasswordRequest)
        {
            AccountId = accountId;
            AddMessage(AccountTags.AccountId, new StringElement(AccountId));
            OriginalPassword = originalPassword;
            // Both passwords are written separately, and the reading constructor fetches each one
            // by its own key.
            AddMessage(AccountTags.OriginalPassword, new StringElement(OriginalPassword));
            Password = password;
            AddMessage(AccountTags.Password, new StringElement(Password));
        }

        private ChangePasswordRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
            OriginalPassword = GetElement<StringElement>(AccountTags.OriginalPassword).Value;
            Password = GetElement<StringElement>(AccountTags.Password).Value;
        }

        public static ChangePasswordRequest Convert(Message message)
        {
            if (message.Tag != AccountTags.ChangePasswordRequest)
            {
                return null;
            }
            return new ChangePasswordRequest(message);
        }
    }

    //管理员修改系统用户通知
    //[Tag.Account.UserPasswordChangedByAdmin::Element]
    //AccountId {Tag.Account.AccountId::String} 被修改的账户Id

    internal class ChangeUserPasswordNotification : DictionaryMessage
    {
        /// <summary>
        /// The id of the affected account, the only element this message carries.
        /// </summary>
        public string AccountId { get; }

        /// <summary>
        /// Built under the UserPasswordChangedByAdmin tag, which is also the tag Convert tests for.
        /// </summary>
        public ChangeUserPasswordNotification(string accountId) : base(AccountTags.UserPasswordChangedByAdmin)
        {
            AccountId = accountId;
            AddMessage(AccountTags.AccountId, new StringElement(accountId));
        }

        private ChangeUserPasswordNotification(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
        }

        public static ChangeUserPasswordNotification Convert(Message message)
        {
            if (message.Tag != AccountTags.UserPasswordChangedByAdmin)
            {
                return null;
            }
            return new ChangeUserPasswordNotification(message);
        }
    }

    // 账户重复返回
    // [Tag.Account.DuplicatedAccountResult::Element]
    internal class DuplicatedAccountResult : DictionaryMessage
    {
        /// <summary>
        /// Carries no elements: the tag alone is the whole result, so both constructors only pass
        /// through to the base.
        /// </summary>
        public DuplicatedAccountResult() : base(AccountTags.DuplicatedAccountResult)
        {
        }

        public DuplicatedAccountResult(Message message) : base(message)
        {
        }

        public static DuplicatedAccountResult Convert(Message message)
        {
            if (message.Tag != AccountTags.DuplicatedAccountResult)
            {
                return null;
            }
            return new DuplicatedAccountResult(message);
        }
    }

    // 查询是否有可以访问的账户
    // [Tag.Account.FindAvailableVisitorAccountRequest::Element]
    // AccountId {Tag.Account.AccountId::String} 账户Id
    // SessionId {Tag.Account.SessionId::String} 会话Id
    internal class FindAvailableVisitorAccountRequest : DictionaryMessage
    {
        public string AccountId { get; }

        public string SessionId { get; }

        /// <summary>
        /// Both parameters default to an empty string, so both elements are always added. The
        /// reading constructor therefore finds them even when the caller supplied neither value.
        /// </summary>
        public FindAvailableVisitorAccountRequest(string accountId = "", string sessionId = "")
            : base(AccountTags.FindAvailableVisitorAccountRequest)
        {
            AccountId = accountId;
            SessionId = sessionId;
            AddMessage(AccountTags.AccountId, new StringElement(AccountId));
            AddMessage(AccountTags.SessionId, new StringElement(SessionId));
        }

        private FindAvailableVisitorAccountRequest(Message message) : base(message)
        {
            AccountId = GetElement<StringElement>(AccountTags.AccountId).Value;
            SessionId = GetElement<StringElement>(AccountTags.SessionId).Value;
        }

        public static FindAvailableVisitorAccountRequest Convert(Message message)
        {
            // Tests the tag for equality instead of inequality, which has the same effect as the
            // other Convert methods.
            if (message.Tag == AccountTags.FindAvailableVisitorAccountRequest)
            {
                return new FindAvailableVisitorAccountRequest(message);
            }
            return null;
        }
    }

    // 查询是否有可以访问的账户返回
    // [Tag.Account.FindAvailableVisitorAccountResult::Element]
    // Name {Tag.Account.Name::String} 账户名称
    internal class FindAvailableVisitorAccountResult : DictionaryMessage
    {
        /// <summary>
        /// Filled from the element stored under AccountTags.Name.
        /// </summary>
        public string UserName { get; }

        public FindAvailableVisitorAccountResult(string userName) : base(AccountTags.FindAvailableVisitorAccountResult)
        {
            UserName = userName;
            // The property is UserName, but the key is Name; the reading constructor uses the same
            // Name key.
            AddMessage(AccountTags.Name, new StringElement(UserName));
        }

        private FindAvailableVisitorAccountResult(Message message) : base(message)
        {
            UserName = GetElement<StringElement>(AccountTags.Name).Value;
        }

        public static FindAvailableVisitorAccountResult Convert(Message message)
        {
            if (message.Tag == AccountTags.FindAvailableVisitorAccountResult)
            {
                return new FindAvailableVisitorAccountResult(message);
            }
            return null;
        }
    }
}
