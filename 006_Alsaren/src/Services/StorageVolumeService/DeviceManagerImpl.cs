using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Xml;
using Alsaren.Devices.CustomEventArgs;
using Alsaren.Devices.Sensor;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService.AdvantechController;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Services.StorageVolumeService
{
    /// <summary>
    /// The device service: storage volumes (USB, DVD, network) by drive type, the print queues of
    /// this machine, the printer models the product supports, free disk space and the board's
    /// sensors. Volumes, DVD readiness and printers are polled once a second; a change raises its
    /// event on the polling thread.
    /// </summary>
    public class DeviceManagerImpl : IDeviceManager
    {
        private const int PollInterval = 1000;
        private const double BytesPerGb = 1024d * 1024 * 1024;

        private readonly NotificationList<PrinterAdditionalInformation> _printerAdditionalInformations;
        private readonly NotificationList<ISensor> _sensors;
        private readonly Dictionary<StorageVolumeType, string[]> _volumes = new Dictionary<StorageVolumeType, string[]>();
        private readonly Timer _pollTimer;
        private bool _isDvdDriverReady;
        private bool _isDvdRecorderReady;
        private string[] _printers;

        public event EventHandler<CardInfoEventArgs> CardInfoChanged;
        public event EventHandler<StorageVolumeEventArgs> StorageVolumeChanged;
        public event EventHandler PrinterChanged;
        public event EventHandler DvdDriverReadyChanged;
        public event EventHandler DvdRecorderReadyChanged;

        public DeviceManagerImpl()
        {
            _printerAdditionalInformations = new NotificationList<PrinterAdditionalInformation>(LoadPrinterAdditionalInformations(), null);
            CachePrinterAdditionalInformations = _printerAdditionalInformations.Select(PrinterAdditionalInformation.DeepCopy).ToList();
            _sensors = new NotificationList<ISensor> { new BoardTemperatureSensor("Local_Temp", SusiEcBoard.EapiIdHwmonSystemTemp) };
            foreach (StorageVolumeType type in Enum.GetValues(typeof(StorageVolumeType)))
            {
                _volumes[type] = DriveNames(type);
            }
            _isDvdDriverReady = IsDvdDriverReady;
            _printers = RetrievePrinters(PrinterType.All).Select(x => x.FullName).OrderBy(x => x).ToArray();
            _pollTimer = new Timer(Poll, null, PollInterval, PollInterval);
        }

        public IReadableList<PrinterAdditionalInformation> PrinterAdditionalInformations
        {
            get { return _printerAdditionalInformations; }
        }

        public IList<PrinterAdditionalInformation> CachePrinterAdditionalInformations { get; private set; }

        public IReadableList<ISensor> Sensors
        {
            get { return _sensors; }
        }

        /// <summary>
        /// The file server folder the user set (system setting ServerPath); empty when none.
        /// </summary>
        public string ServerPath
        {
            get
            {
                var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
                return settings != null ? settings.GetParameterValue("ServerPath") ?? string.Empty : string.Empty;
            }
        }

        public bool IsDvdDriverReady
        {
            get { return DriveInfo.GetDrives().Any(x => x.DriveType == DriveType.CDRom && x.IsReady); }
        }

        /// <summary>
        /// A recorder holds a blank disc.
        /// </summary>
        public bool IsDvdRecorderReady
        {
            get
            {
                try
                {
                    using (var detector = new OpticalMediaDetector())
                    {
                        return detector.IsMediaEmpty();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Optical recorder not probed: {0}", ex.Message);
                    return false;
                }
            }
        }

        public void RaiseCardInfoChanged(CardInfo cardInfo)
        {
            var handler = CardInfoChanged;
            if (handler != null)
            {
                handler(this, new CardInfoEventArgs(cardInfo));
            }
        }

        public IReadableList<DriveInfo> RetrieveStorageVolumes(StorageVolumeType storageVolumeType)
        {
            return new NotificationList<DriveInfo>(DriveInfo.GetDrives().Where(x => x.DriveType == (DriveType)storageVolumeType && x.IsReady), null);
        }

        public DriveInfo RetrieveStorageVolume(StorageVolumeType storageVolumeType)
        {
            return RetrieveStorageVolumes(storageVolumeType).FirstOrDefault();
        }

        /// <summary>
        /// The print queues of this machine whose connection (Local, Network) the type names; a
        /// type naming no connection takes both.
        /// </summary>
        public IReadableList<Printer> RetrievePrinters(PrinterType printerType)
        {
            var connections = printerType & (PrinterType.Local | PrinterType.NetWork);
            if (connections == 0)
            {
                connections = PrinterType.Local | PrinterType.NetWork;
            }
            var printers = new NotificationList<Printer>();
            try
            {
                using (var server = new LocalPrintServer())
                {
                    foreach (var queue in server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                    {
                        var printer = Printer.FromQueue(queue);
                        printer.PrinterAdditionalInformation = _printerAdditionalInformations.FirstOrDefault(x => x.DriverName == queue.QueueDriver.Name);
                        if ((printer.PrinterType & connections) != 0)
                        {
                            printers.Add(printer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to list printers. ex:{0}", ex);
            }
            return printers;
        }

        /// <summary>
        /// Waits until the drive can be ejected (nothing holds a file open on it), checking every
        /// retryInterval ms for at most timeout ms.
        /// </summary>
        public bool WaitForRemovalbeDriveIdle(string driveName, int timeout = 100, int retryInterval = 50)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeout);
            using (var helper = new RemovableMediaHelper(driveName))
            {
                while (true)
                {
                    if (helper.CheckCanEject())
                    {
                        return true;
                    }
                    if (DateTime.Now >= deadline)
                    {
                        return false;
                    }
                    Thread.Sleep(retryInterval);
                }
            }
        }

        /// <summary>
        /// The disk holding filePath has less free space than DiskSpace/MinDiskFreeSpace (GB).
        /// </summary>
        public bool IsDiskFull(string filePath, bool showTips = true)
        {
            double minFreeGb = ResourceManager.GetValue<double>("DiskSpace", "MinDiskFreeSpace", 10);
            bool isFull = GetAvailableFreeBytes(filePath) / BytesPerGb < minFreeGb;
            if (isFull && showTips)
            {
                var messageBox = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageBox != null)
                {
                    messageBox.ShowMessageBox("Prompt", "InsufficientHardDiskSpace", MessageBoxButtonEnum.Ok);
                }
            }
            return isFull;
        }

        public long GetAvailableFreeBytes(string directiryName)
        {
            string root = Path.GetPathRoot(Path.GetFullPath(directiryName));
            return new DriveInfo(root).AvailableFreeSpace;
        }

        /// <summary>
        /// The paper types of the supported model the printer's name holds (id and name).
        /// </summary>
        public List<Tuple<int, string>> GetPrinterPaperTypeInfos(string printerName, string printerPort)
        {
            var information = _printerAdditionalInformations.FirstOrDefault(x => !string.IsNullOrEmpty(x.Model) && printerName != null && printerName.Contains(x.Model));
            var result = new List<Tuple<int, string>>();
            if (information != null)
            {
                foreach (var paperType in information.SupportPaperType)
                {
                    int id;
                    if (int.TryParse(paperType.PaperTypeId, out id))
                    {
                        result.Add(Tuple.Create(id, paperType.PaperTypeName));
                    }
                }
            }
            return result;
        }

        public void Terminate()
        {
            _pollTimer.Dispose();
            foreach (var sensor in _sensors)
            {
                sensor.Dispose();
            }
        }

        /// <summary>
        /// The printer models of the product: the PrinterAddtionalInformation elements of the file
        /// PathManager/PrinterAdditionalInformation (under the root path); none when it is missing.
        /// </summary>
        private static IEnumerable<PrinterAdditionalInformation> LoadPrinterAdditionalInformations()
        {
            var result = new List<PrinterAdditionalInformation>();
            string file = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue("PathManager", "PrinterAdditionalInformation", @"..\etc\systemsetting\PrinterAdditionalInformation.xml"));
            if (!File.Exists(file))
            {
                Logger.WriteLineError("Printer information file {0} not found.", file);
                return result;
            }
            try
            {
                var document = new XmlDocument { XmlResolver = null };
                document.Load(file);
                foreach (XmlElement element in document.GetElementsByTagName(PrinterAdditionalInformation.TypeName))
                {
                    result.Add(PrinterAdditionalInformation.ToObject(null, element));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to load printer information file {0}. ex:{1}", file, ex);
            }
            return result;
        }

        private static string[] DriveNames(StorageVolumeType type)
        {
            return DriveInfo.GetDrives().Where(x => x.DriveType == (DriveType)type && x.IsReady).Select(x => x.Name).OrderBy(x => x).ToArray();
        }

        private void Poll(object state)
        {
            try
            {
                foreach (StorageVolumeType type in _volumes.Keys.ToList())
                {
                    var names = DriveNames(type);
                    if (!names.SequenceEqual(_volumes[type]))
                    {
                        _volumes[type] = names;
                        Raise(StorageVolumeChanged, new StorageVolumeEventArgs(type));
                    }
                }
                bool dvdDriverReady = IsDvdDriverReady;
                if (dvdDriverReady != _isDvdDriverReady)
                {
                    _isDvdDriverReady = dvdDriverReady;
                    Raise(DvdDriverReadyChanged, EventArgs.Empty);

                    // A disc went in or out: whether a recorder now holds a blank one.
                    bool dvdRecorderReady = dvdDriverReady && IsDvdRecorderReady;
                    if (dvdRecorderReady != _isDvdRecorderReady)
                    {
                        _isDvdRecorderReady = dvdRecorderReady;
                        Raise(DvdRecorderReadyChanged, EventArgs.Empty);
                    }
                }
                var printers = RetrievePrinters(PrinterType.All).Select(x => x.FullName).OrderBy(x => x).ToArray();
                if (!printers.SequenceEqual(_printers))
                {
                    _printers = printers;
                    Raise(PrinterChanged, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Device poll failed. ex:{0}", ex);
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
