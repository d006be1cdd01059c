namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// What a version check found.
    /// </summary>
    public enum VersionCheckStatus
    {
        NoNewVersion,
        NetworkError,
        NewVersionFoundAndOptional,
        NewVersionFoundAndForce,
        NewVersionCanBeDownloaded,
        NewVersionDownloading,
        Downloaded,
        OfflineUpgrade,
    }
}
