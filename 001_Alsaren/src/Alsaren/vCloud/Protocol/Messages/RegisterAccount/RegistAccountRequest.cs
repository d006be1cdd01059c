/*
 * Defines the account registration request and its status reply as dictionary messages keyed by
 * RegisterAccountTags. The request writes registration info, verification code, password and
 * account name as strings and the category as an integer; the reply writes only a
 * RegistAccountStatus integer. Private Message constructors read the same tags back. Each Convert
 * runs its reader only when the message tag matches and returns null for any other tag.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    internal class RegistAccountRequest : DictionaryMessage
    {
        /// <summary>
        /// The parameter order differs from the write order and from the property order: the third
        /// argument is the account name and the fourth the password, so callers must match
        /// arguments by position with care.
        /// </summary>
        public RegistAccountRequest(string registInfo, string verifyCode, string accountName, string password, RegistInfoCategory registInfoCategory)
            : base(RegisterAccountTags.RegisterAccountRequest)
        {
            RegistInfo = registInfo;
            AddMessage(RegisterAccountTags.RegistInfo, new StringElement(registInfo));
            VerifyCode = verifyCode;
            AddMessage(RegisterAccountTags.VerifyCode, new StringElement(verifyCode));
            Password = password;
            AddMessage(RegisterAccountTags.Password, new StringElement(password));
            AccountName = accountName;
            AddMessage(RegisterAccountTags.AccountName, new StringElement(accountName));
            RegistInfoCategory = registInfoCategory;
            AddMessage(RegisterAccountTags.RegistInfoCategory, new IntegerElement((int)registInfoCategory));
        }

        /// <summary>
        /// Reads by tag, so the order here need not follow the order in which the elements were
        /// added.
        /// </summary>
        private RegistAccountRequest(Message message) : base(message)
        {
            RegistInfo = GetElement<StringElement>(RegisterAccountTags.RegistInfo).Value;
            VerifyCode = GetElement<StringElement>(RegisterAccountTags.VerifyCode).Value;
            AccountName = GetElement<StringElement>(RegisterAccountTags.AccountName).Value;
            Password = GetElement<StringElement>(RegisterAccountTags.Password).Value;
            RegistInfoCategory = (RegistInfoCategory)GetElement<IntegerElement>(RegisterAccountTags.RegistInfoCategory).Value;
        }

        public string RegistInfo { get; }
        public string VerifyCode { get; }
        public string AccountName { get; }
        public string Password { get; }
        public RegistInfoCategory RegistInfoCategory { get; }

        public static new RegistAccountRequest Convert(Message message)
        {
            return message.Tag == RegisterAccountTags.RegisterAccountRequest ? new RegistAccountRequest(message) : null;
        }
    }

    public class RegistAccountResult : DictionaryMessage
    {
        /// <summary>
        /// Shares the RegistAccountStatus key with CheckVerifyCodeResult; the two are told apart
        /// only by their message tags.
        /// </summary>
        public RegistAccountResult(RegistAccountStatus registAccountStatus)
            : base(RegisterAccountTags.RegisterAccountResult)
        {
            RegistAccountStatus = registAccountStatus;
            AddMessage(RegisterAccountTags.RegistAccountStatus, new IntegerElement((int)registAccountStatus));
        }

        private RegistAccountResult(Message message) : base(message)
        {
            RegistAccountStatus = (RegistAccountStatus)GetElement<IntegerElement>(RegisterAccountTags.RegistAccountStatus).Value;
        }

        public RegistAccountStatus RegistAccountStatus { get; }

        /// <summary>
        /// Returns null unless the tag is RegisterAccountTags.RegisterAccountResult.
        /// </summary>
        public static new RegistAccountResult Convert(Message message)
        {
            return message.Tag == RegisterAccountTags.RegisterAccountResult ? new RegistAccountResult(message) : null;
        }
    }
}
