using System;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Services.StorageVolumeService.CustomEventArgs
{
    /// <summary>
    /// Says which kind of storage volume arrived or went away.
    /// </summary>
    public class StorageVolumeEventArgs : EventArgs
    {
        public StorageVolumeType StorageVolumeType { get; private set; }

        public StorageVolumeEventArgs(StorageVolumeType storageVolumeType)
        {
            StorageVolumeType = storageVolumeType;
        }
    }
}
