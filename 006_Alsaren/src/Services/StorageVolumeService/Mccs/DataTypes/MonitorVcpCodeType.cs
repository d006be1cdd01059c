/*
 * VCP code kinds reported by monitor DDC/CI queries: momentary is 0 and set-parameter is 1.
 */
namespace Alsaren.Services.StorageVolumeService.Mccs.DataTypes
{
    internal enum MonitorVcpCodeType
    {
        Momentary = 0,
        SetParameter = 1,
    }
}
