/*
 * Start-push results: Unknown -1, Success 0, failures 1 to 5; DeviceIsInSetting is 5, as in
 * OpenVideoStatus.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum StartPushStreamStatus
    {
        Unknown = -1,
        Success = 0,
        IdDifferent = 1,
        NoVideoDevice = 2,
        ActivatedVideoDeviceIoError = 3,
        PushFailed = 4,
        DeviceIsInSetting = 5
    }
}
