/*
 * Numbers the account registration members from 270001 to 270015 in one unbroken run. Password
 * (270008) and RegistInfo (270012) repeat names found elsewhere with other numbers.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum RegisterAccountTagId
    {
        RegisterAccountRequest = 270001,
        RegisterAccountResult = 270002,
        CheckVerifyCodeRequest = 270003,
        CheckVerifyCodeResult = 270004,
        VerifyCode = 270005,
        Mobile = 270006,
        AccountName = 270007,
        Password = 270008,
        Emial = 270009,
        RegistAccountStatus = 270010,
        VerifyEmialAddress = 270011,
        RegistInfo = 270012,
        RegistInfoCategory = 270013,
        SendVerifyCodeRequest = 270014,
        ClientLanguage = 270015
    }
}
