namespace Alsaren.Services.StorageVolumeService.Utilities
{
    /// <summary>
    /// A window that places itself on its monitor; MonitorConfiguration calls it when added and
    /// on every display settings change.
    /// </summary>
    public interface ILocationUpdater
    {
        string Title { get; }

        void UpdateLocation();
    }
}
