/*
 * Three ints giving a storage device's type, device number and partition number.
 */
namespace Alsaren.Services.StorageVolumeService.Devices
{
    internal struct STORAGE_DEVICE_NUMBER
    {
        public int DeviceType;
        public int DeviceNumber;
        public int PartitionNumber;
    }
}
