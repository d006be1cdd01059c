/*
 * Login results: Unknown is -1, Success 0, failures 1 to 6; an unset value reads as Success, not
 * Unknown.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum LoginStatus
    {
        Unknown = -1,
        Success = 0,
        WrongAccount = 1,
        WrongPassword = 2,
        DuplicateLogin = 3,
        ApplyInfoNotConfirm = 4,
        MaxVisitor = 5,
        ReconnectionFailed = 6
    }
}
