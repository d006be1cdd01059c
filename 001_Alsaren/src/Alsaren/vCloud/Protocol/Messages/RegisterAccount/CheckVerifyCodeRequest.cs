/*
 * Defines the request that submits a verification code for checking, and the result that reports a
 * RegistAccountStatus, both as dictionary messages keyed by RegisterAccountTags. The value
 * constructors pair each property assignment with an element under its tag. The private Message
 * constructors read those tags back, and Convert invokes them only when the message tag matches,
 * returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    public class CheckVerifyCodeRequest : DictionaryMessage
    {
        /// <summary>
        /// The user name goes under RegisterAccountTags.AccountName, and the category is sent as
        /// its integer value, which the reader casts back to RegistInfoCategory.
        /// </summary>
        public CheckVerifyCodeRequest(string userName, string verifyCode, string registInfo, RegistInfoCategory registInfoCategory) : base(
            RegisterAccountTags.CheckVerifyCodeRequest)
        {
            UserName = userName;
            AddMessage(RegisterAccountTags.AccountName, new StringElement(UserName));
            VerifyCode = verifyCode;
            AddMessage(RegisterAccountTags.VerifyCode, new StringElement(verifyCode));
            RegistInfo = registInfo;
            AddMessage(RegisterAccountTags.RegistInfo, new StringElement(registInfo));
            RegistInfoCategory = registInfoCategory;
            AddMessage(RegisterAccountTags.RegistInfoCategory, new IntegerElement((int)registInfoCategory));
        }

        private CheckVerifyCodeRequest(Message message)
            : base(message)
        {
            UserName = GetElement<StringElement>(RegisterAccountTags.AccountName).Value;
            VerifyCode = GetElement<StringElement>(RegisterAccountTags.VerifyCode).Value;
            RegistInfo = GetElement<StringElement>(RegisterAccountTags.RegistInfo).Value;
            // Any integer casts to RegistInfoCategory, including one with no named member.
            RegistInfoCategory = (RegistInfoCategory)GetElement<IntegerElement>(RegisterAccountTags.RegistInfoCategory).Value;
        }
        public string VerifyCode { get; }
        public RegistInfoCategory RegistInfoCategory { get; }
        public string RegistInfo { get; }
        public string UserName { get; }
        public static new CheckVerifyCodeRequest Convert(Message message)
        {
            return message.Tag == RegisterAccountTags.CheckVerifyCodeRequest ? new CheckVerifyCodeRequest(message) : null;
        }
    }

    internal class CheckVerifyCodeResult : DictionaryMessage
    {
        /// <summary>
        /// Only one element is written: the status, as an integer under
        /// RegisterAccountTags.RegistAccountStatus.
        /// </summary>
        public CheckVerifyCodeResult(RegistAccountStatus registAccountStatus)
            : base(RegisterAccountTags.CheckVerifyCodeResult)
        {
            RegistAccountStatus = registAccountStatus;
            AddMessage(RegisterAccountTags.RegistAccountStatus, new IntegerElement((int)registAccountStatus));
        }

        private CheckVerifyCodeResult(Message message)
            : base(message)
        {
            RegistAccountStatus = (RegistAccountStatus)GetElement<IntegerElement>(RegisterAccountTags.RegistAccountStatus).Value;
        }
        public RegistAccountStatus RegistAccountStatus { get; }

        /// <summary>
        /// Returns null unless the tag is RegisterAccountTags.CheckVerifyCodeResult.
        /// </summary>
        public static new CheckVerifyCodeResult Convert(Message message)
        {
            return message.Tag == RegisterAccountTags.CheckVerifyCodeResult ? new CheckVerifyCodeResult(message) : null;
        }
    }
}
