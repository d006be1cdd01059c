/*
 * Defines a device-manager contract covering storage volumes, printers, DVD drive readiness, card
 * info and hardware sensors. It raises an event when any of these changes. Callers query volumes
 * by StorageVolumeType, printers by PrinterType and free space by path. The enum gives the outcome
 * of a Bluetooth dongle check, and Terminate ends the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Infrastructure.Enums;
using Alsaren.Devices.CustomEventArgs;
using Alsaren.Devices.Sensor;

namespace Alsaren.Services.StorageVolumeService
{
    public enum BluetoothDongleCheckStatus
    {
        // 没有检测到硬件
        NoDongle = 0,

        Updated = 1,

        // 检测过了硬件，与目标不符
        Checked = 2
    }

    public interface IDeviceManager
    {
        event EventHandler<CardInfoEventArgs> CardInfoChanged;

        /// <summary>
        /// Lets code outside the implementation fire CardInfoChanged with a given payload.
        /// </summary>
        void RaiseCardInfoChanged(CardInfo cardInfo);

        IReadableList<PrinterAdditionalInformation> PrinterAdditionalInformations { get; }

        /// <summary>
        /// Exposed as a mutable IList, unlike the read-only PrinterAdditionalInformations list.
        /// </summary>
        IList<PrinterAdditionalInformation> CachePrinterAdditionalInformations { get; }

        event EventHandler<StorageVolumeEventArgs> StorageVolumeChanged;

        event EventHandler PrinterChanged;

        event EventHandler DvdDriverReadyChanged;

        event EventHandler DvdRecorderReadyChanged;

        IReadableList<DriveInfo> RetrieveStorageVolumes(StorageVolumeType storageVolumeType);

        DriveInfo RetrieveStorageVolume(StorageVolumeType storageVolumeType);

        string ServerPath { get; }

        bool IsDvdDriverReady { get; }

        bool IsDvdRecorderReady { get; }

        IReadableList<Devices.Printer> RetrievePrinters(PrinterType printerType);

        void Terminate();

        /// <summary>
        /// The defaults are timeout 100 and retryInterval 50, so a call that relies on them leaves
        /// room for about two checks.
        /// </summary>
        bool WaitForRemovalbeDriveIdle(string driveName, int timeout = 100, int retryInterval = 50);

        bool IsDiskFull(string filePath, bool showTips = true);

        long GetAvailableFreeBytes(string directiryName);

        List<Tuple<int, string>> GetPrinterPaperTypeInfos(string printerName, string printerPort);

        IReadableList<ISensor> Sensors { get; }
    }
}
