/*
 * Download progress of an item; Idle is 0, so an unset field reads as Idle.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public enum DownloadState
    {
        Idle = 0,
        Downloading,
        Downloaded,
        DownloadFailed
    }
}
