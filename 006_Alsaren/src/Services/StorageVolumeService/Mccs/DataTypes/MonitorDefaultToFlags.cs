/*
 * Fallback for the Win32 MonitorFrom calls when no monitor matches: null (0), primary (1) or
 * nearest (2).
 */
namespace Alsaren.Services.StorageVolumeService.Mccs.DataTypes
{
    internal enum MonitorDefaultToFlags : uint
    {
        Null = 0x00000000,
        Primary = 0x00000001,
        Nearest = 0x00000002,
    }
}
