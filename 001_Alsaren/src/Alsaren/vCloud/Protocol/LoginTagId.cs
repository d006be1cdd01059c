/*
 * Numbers the login, logoff, registration and visitor members from 160001 to 160034 consecutively.
 * The blank-line groups do not skip values, and every number is unique within the enum.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum LoginTagId
    {
        Login = 160001,
        Logoff = 160002,
        LoginSource = 160003,
        LoginType = 160004,
        LoginResult = 160005,
        LogoffResult = 160006,
        LoginStatus = 160007,
        LogoffStatus = 160008,
        ForceLogin = 160009,

        AccountId = 160010,
        AccountSessionId = 160011,
        UserName = 160012,
        UserPassword = 160013,
        Hartrate = 160014,

        AdminLogin = 160015,
        AdminLogoff = 160016,
        AdminLoginResult = 160017,
        AdminLogoffResult = 160018,
        ConnectionReplacedNotification = 160019,
        ConnectionDroppedNotification = 160020,

        NewRegistInfo = 160021,
        RegistInfo = 160022,
        CreateTime = 160023,
        /// <summary>
        /// LastName is 160024 and FirstName 160025, the same order as in AdminTagId but not
        /// LorvizoTagId. Phone (160026) and Email (160032) are also separate from AdminTagId's
        /// 130007 and 130008.
        /// </summary>
        LastName = 160024,
        FirstName = 160025,
        Phone = 160026,
        CertificationId = 160027,
        NewRegistInfoResult = 160028,
        RegistStatus = 160029,
        AuthenticateAccount = 160030,
        AuthenticateAccountResult = 160031,
        Email = 160032,

        /// <summary>
        /// VisitorLoginRequest and VisitorLogoffRequest end the enum at 160033 and 160034, so the
        /// next free value is 160035.
        /// </summary>
        VisitorLoginRequest = 160033,
        VisitorLogoffRequest = 160034
    }
}
