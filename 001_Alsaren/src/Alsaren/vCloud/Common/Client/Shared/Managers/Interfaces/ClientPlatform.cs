/*
 * Client operating platform: Windows, Android or iOS.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum ClientPlatform
    {
        Windows,

        Android,

        IOS,
    }
}
