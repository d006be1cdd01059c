namespace Alsaren.Services.StorageVolumeService.Enums
{
    public enum StorageVolumeType
    {
        /// <summary>
        /// The numbers match Windows drive types, and enum order does not matter.
        /// </summary>
        USB = 2,
        Usb = USB,
        CDRom = 5,
        Network = 4,
        // names the archive storage panel uses
        UsbDrive = USB, NFS = Network, DvdRecorder = CDRom, NetworkFileServer = Network, Dvd = CDRom,
        Removable = USB,
        // and those the import window uses
        USBDisk = USB, OpticalDisk = CDRom, RemoteStorage = Network,
        // and those the status bar uses (its USB icon counts the removable volumes, its server icon follows the network ones)
        SDCard = USB, Server = Network
    }
}
