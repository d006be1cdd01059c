/*
 * Registration checks and results numbered implicitly from 0 to 27; the phone, email, account and
 * password field checks take 0 to 15.
 */
namespace Alsaren.vCloud.Protocol.Messages.RegisterAccount
{
    public enum RegistAccountStatus
    {
        PhoneNumberIsEmpty,
        PhoneNumberIsInvalid,
        PhoneNumberIsAvailable,
        DuplicatePhoneNumber,
        EmailAddressIsEmpty,
        EmailAddressIsInvalid,
        EmailAddressIsAvailable,
        DuplicateEmailAddress,
        AccountIsEmpty,
        AccountIsAvailable,
        AccountLengthExceedsLimit,
        AccountCountExceedsLimit,
        DuplicateAccount,
        PasswordIsEmpty,
        PasswordIsInvalid,
        ConfirmPasswordNotMatch,

        /// <summary>
        /// Blank lines do not restart numbering: VerifyCodeIsInvalid is 16, continuing after
        /// ConfirmPasswordNotMatch at 15.
        /// </summary>
        VerifyCodeIsInvalid,
        VerifyCodeIsAvailable,
        SendVerifyCodeFailed,
        SendVerifyCodeSuccess,

        SendEmailFailed,
        SendEmailSuccess,

        CheckVerifyCodeFailed,
        RegistInfoIsAvailabe,

        ConnectFail,
        UnKnown,

        /// <summary>
        /// RegistFail is 26 and RegistSuccessful, the last member, is 27.
        /// </summary>
        RegistFail,
        RegistSuccessful
    }
}
