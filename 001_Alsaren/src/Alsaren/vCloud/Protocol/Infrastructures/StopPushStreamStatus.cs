/*
 * Stop-push results: Unknown -1, Success 0, Fail 1; an unset value reads as Success.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum StopPushStreamStatus
    {
        Unknown = -1,
        Success = 0,
        Fail = 1,
    }
}
