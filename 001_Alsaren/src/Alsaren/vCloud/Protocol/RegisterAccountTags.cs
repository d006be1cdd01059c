/*
 * Creates, once, the shared tags that account registration messages are keyed by. InitializeTags
 * builds one RegisterAccountTag per property, each taking its number and name from the matching
 * RegisterAccountTagId member and a TransferType that fixes how the value is carried. Request and
 * result messages use Dictionary, the account name, password, verify code, info and language
 * fields use String, and the status and info category use Integer.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol
{
    /// <summary>
    /// Holds one shared MessageTag per account registration field and message; the id comes from RegisterAccountTagId.
    /// Every property stays null until InitializeTags runs.
    /// </summary>
    internal class RegisterAccountTags
    {
        /// <summary>
        /// Set only after every property is assigned, so if a tag constructor throws partway
        /// through, the flag stays false and the next call builds all tags again from the start.
        /// </summary>
        private static bool _initialized = false;

        public static MessageTag RegisterAccountRequest { get; private set; }
        public static MessageTag RegisterAccountResult { get; private set; }
        public static MessageTag CheckVerifyCodeRequest { get; private set; }
        public static MessageTag CheckVerifyCodeResult { get; private set; }
        public static MessageTag VerifyCode { get; private set; }
        public static MessageTag AccountName { get; private set; }
        public static MessageTag Password { get; private set; }
        public static MessageTag RegistAccountStatus { get; private set; }
        public static MessageTag RegistInfo { get; private set; }
        public static MessageTag RegistInfoCategory { get; private set; }
        public static MessageTag SendVerifyCodeRequest { get; private set; }
        public static MessageTag ClientLanguage { get; private set; }

        internal static void InitializeTags()
        {
            // Repeat calls do nothing, so every caller keeps getting the tag objects made on the
            // first call.
            if (!_initialized)
            {
                RegisterAccountRequest = new RegisterAccountTag(RegisterAccountTagId.RegisterAccountRequest, TransferType.Dictionary);
                RegisterAccountResult = new RegisterAccountTag(RegisterAccountTagId.RegisterAccountResult, TransferType.Dictionary);
                CheckVerifyCodeRequest = new RegisterAccountTag(RegisterAccountTagId.CheckVerifyCodeRequest, TransferType.Dictionary);
                CheckVerifyCodeResult = new RegisterAccountTag(RegisterAccountTagId.CheckVerifyCodeResult, TransferType.Dictionary);
                VerifyCode = new RegisterAccountTag(RegisterAccountTagId.VerifyCode, TransferType.String);
                AccountName = new RegisterAccountTag(RegisterAccountTagId.AccountName, TransferType.String);
                Password = new RegisterAccountTag(RegisterAccountTagId.Password, TransferType.String);
                // The status is carried as an Integer, not as a name, and so is RegistInfoCategory
                // below.
                RegistAccountStatus = new RegisterAccountTag(RegisterAccountTagId.RegistAccountStatus, TransferType.Integer);
                RegistInfo = new RegisterAccountTag(RegisterAccountTagId.RegistInfo, TransferType.String);
                RegistInfoCategory = new RegisterAccountTag(RegisterAccountTagId.RegistInfoCategory, TransferType.Integer);
                SendVerifyCodeRequest = new RegisterAccountTag(RegisterAccountTagId.SendVerifyCodeRequest, TransferType.Dictionary);
                ClientLanguage = new RegisterAccountTag(RegisterAccountTagId.ClientLanguage, TransferType.String);

                _initialized = true;
            }
        }
    }

    internal class RegisterAccountTag : MessageTag
    {
        /// <summary>
        /// Hands the base class the enum member twice: cast to int for the id and as its name via
        /// ToString, so RegisterAccountTagId.Password gets the name "Password" and that member's
        /// number.
        /// </summary>
        public RegisterAccountTag(RegisterAccountTagId id, TransferType type) :
            base((int)id, id.ToString(), type)
        {
        }
    }
}
