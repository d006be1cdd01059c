using System;
using System.Collections.Generic;

namespace Alsaren.Services.StorageVolumeService.Devices
{
    /// <summary>
    /// The disk device interface class: its devices keyed by disk number.
    /// </summary>
    internal class DiskDeviceClass : DeviceClass<Disk, int>
    {
        private static readonly Guid DiskClassGuid = new Guid("53f56307-b6bf-11d0-94f2-00a0c91efb8b");

        internal DiskDeviceClass()
            : base(DiskClassGuid)
        {
        }

        internal override KeyValuePair<int, Disk> CreateDevice(IntPtr deviceInfoSet, SP_DEVINFO_DATA deviceInfoData, string path)
        {
            var disk = new Disk(deviceInfoSet, this, deviceInfoData, path);
            return new KeyValuePair<int, Disk>(disk.DiskNumber, disk.DiskNumber < 0 ? null : disk);
        }
    }
}
