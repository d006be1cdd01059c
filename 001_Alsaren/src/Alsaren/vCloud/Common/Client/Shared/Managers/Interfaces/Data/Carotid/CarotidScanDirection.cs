namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// The direction the probe moved while scanning the 3D volume.
    /// </summary>
    public enum CarotidScanDirection
    {
        ToRight,
        ToLeft
    }
}
