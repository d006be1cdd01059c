/*
 * Volume kinds whose values 2, 4 and 5 equal the DriveType codes for Removable, Network and CDRom.
 */
namespace Alsaren.Services.StorageVolumeService.Enums
{
    public enum StorageVolumeType
    {
        USB = 2,
        CDRom = 5,
        Network = 4
    }
}
