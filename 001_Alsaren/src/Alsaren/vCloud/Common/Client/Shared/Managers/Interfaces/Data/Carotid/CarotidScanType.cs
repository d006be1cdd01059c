namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// How the 3D carotid volume was scanned: along the vessel (纵扫) or rotating about it (旋扫).
    /// </summary>
    public enum CarotidScanType
    {
        LengthScan,
        RotateScan
    }
}
