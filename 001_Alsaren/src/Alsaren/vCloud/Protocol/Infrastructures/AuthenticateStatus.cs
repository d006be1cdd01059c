/*
 * Authentication results with explicit codes; default(AuthenticateStatus) is 0, which reads as
 * Success, not Unknown.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum AuthenticateStatus
    {
        Unknown = -1,
        Success = 0,
        WrongAccount = 1,
        WrongPassword = 2,
    }
}
