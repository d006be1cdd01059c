namespace Alsaren.Services.StorageVolumeService.Utilities
{
    /// <summary>
    /// The role a monitor plays: the main (image) monitor, the touch panel monitor, or neither.
    /// </summary>
    public enum MonitorType
    {
        Unknow = 0,
        MainMonitor = 1,
        TouchMonitor = 2,
    }
}
