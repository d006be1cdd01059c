/*
 * Internal choice between creating a new cache file and opening an existing one.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display
{
    internal enum CacheFileMode
    {
        Create,
        Open
    }
}
