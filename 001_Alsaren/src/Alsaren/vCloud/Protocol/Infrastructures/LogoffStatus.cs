/*
 * Logoff results with explicit codes; default(LogoffStatus) is 0, which means Success rather than
 * Unknown.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum LogoffStatus
    {
        Unknown = -1,
        Success = 0,
        WrongAccount = 1,
        WrongPassword = 2,
    }
}
