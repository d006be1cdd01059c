/*
 * Outcomes of opening video: Unknown -1, Success 0, then failure codes 1 to 5 ending at
 * DeviceIsInSetting.
 */
namespace Alsaren.vCloud.Protocol.Infrastructures
{
    public enum OpenVideoStatus
    {
        Unknown = -1,
        Success = 0,
        NoPermission = 1,
        FailRequestChannel = 2,
        FailPushStream = 3,
        FailPushMessage = 4,
        DeviceIsInSetting = 5
    }
}
