/*
 * Runs the USB transfer window. It lists the USB volumes reported by the device manager, marks the
 * chosen drive as selected, and sends exports or snapshot saves to that drive through the archive
 * service. While the window is active it listens for storage volume changes and reconciles the
 * list by drive name: it removes vanished drives, adds new ones, and picks the first drive when
 * none is marked. Title, VRD-to-AVI intervals and control visibility follow MediaUsage.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class UsbDataTransferViewModel : DataTransferViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly ObservableCollection<UsbDriverViewModel> _usbDevices;

        /// <summary>
        /// _selectedUsbDevice is assigned only in the SelectedUsbDrvice setter, which keeps the
        /// IsSelected flags in step with it.
        /// </summary>
        private UsbDriverViewModel _selectedUsbDevice;
        public ReadOnlyObservableCollection<UsbDriverViewModel> UsbDevices { get; private set; }

        public Command SelectUsbDeviceCommand { get; private set; }

        /// <summary>
        /// The setter clears IsSelected on the previous drive before marking the new one, so
        /// picking E: after D: leaves only E: flagged. Setting null just clears the old flag, and
        /// assigning the current drive does nothing.
        /// </summary>
        public UsbDriverViewModel SelectedUsbDrvice
        {
            get
            {
                return _selectedUsbDevice;
            }
            set
            {
                if (_selectedUsbDevice != value)
                {
                    if (_selectedUsbDevice != null && _selectedUsbDevice.IsSelected)
                    {
                        _selectedUsbDevice.IsSelected = false;
                    }

                    _selectedUsbDevice = value;

                    if (_selectedUsbDevice != null)
                    {
                        _selectedUsbDevice.IsSelected = true;
                    }

                    RaisePropertyChanged(() => SelectedUsbDrvice);
                }
            }
        }            

        /// <summary>
        /// LoadUsbDevices fills the list, selects the first drive and creates
        /// SelectUsbDeviceCommand during construction; volume change events are not heard until
        /// OnActive subscribes.
        /// </summary>
        internal UsbDataTransferViewModel(DataTransferContext context): base(context)
        {
            _deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            _usbDevices = new ObservableCollection<UsbDriverViewModel>();
            UsbDevices = _usbDevices.AsReadOnly();            

            LoadUsbDevices();
            SetWindowTitle();
            InitializeVrdConvertionConfiguration();

            UpdateButtonsState();            
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDeActive limits volume updates to the active
        /// window. Each OnActive needs a matching OnDeActive, or the handler is attached twice and
        /// runs twice per event.
        /// </summary>
        public override void OnActive()
        {            
            base.OnActive();
            _deviceManager.StorageVolumeChanged += OnStorageVolumeChanged;
        }
        
        public override void OnDeActive()
        {            
            base.OnDeActive();
            _deviceManager.StorageVolumeChanged -= OnStorageVolumeChanged;
        }

        private void LoadUsbDevices()
        {
            IReadableList<DriveInfo> drivers = _deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB);

            // The drive picker is shown only when there is more than one drive. With no drives
            // SelectedUsbDrvice ends up null.
            ShowUsbDriversList = drivers.Count > 1;
            foreach (var driver in drivers)
            {
                _usbDevices.Add(new UsbDriverViewModel(driver));
            }

            SelectedUsbDrvice = _usbDevices.FirstOrDefault();

            SelectUsbDeviceCommand = new Command("SelectUsb", OnSelectUsbDeviceCommandExecute);
        }        

        private void OnStorageVolumeChanged(object sender, StorageVolumeEventArgs e)
        {
            // Only USB volume events are handled; events for other volume types are ignored.
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                try
                {
                    var deviceManager = sender as IDeviceManager;
                    if (deviceManager != null)
                    {
                        // The sender is cast to DeviceManagerImpl, so any other IDeviceManager
                        // implementation throws InvalidCastException here; the catch below logs
                        // it.
                        var driversOnDeviceManager = ((DeviceManagerImpl)deviceManager).RetrieveStorageVolumes(StorageVolumeType.USB).ToList();

                        // Removal iterates a copy because removing from _usbDevices while
                        // enumerating it would throw.
                        var clonedDrivers = _usbDevices.ToList();

                        foreach (var usbDevice in clonedDrivers)
                        {
                            // Drives are matched by Name alone, so a drive that keeps its name
                            // keeps its existing view model and selection.
                            var target = driversOnDeviceManager.FirstOrDefault(x => x.Name == usbDevice.Drive.Name);

                            if (target == null)
                            {
                                _usbDevices.Remove(usbDevice);// reomove old                              
                            }
                        }

                        foreach (var driver in driversOnDeviceManager)
                        {
                            var target = _usbDevices.FirstOrDefault(x => x.Drive.Name == driver.Name);
                            if (target == null)
                            {
                                _usbDevices.Add(new UsbDriverViewModel(driver));// add new
                            }
                        }

                        RaisePropertyChanged(() => UsbDevices);

                        // If the selected drive was removed, no remaining entry is flagged and the
                        // first drive is selected. With an empty list SelectedUsbDrvice becomes
                        // null, and the setter only clears the removed drive's flag.
                        if (!_usbDevices.Any(x => x.IsSelected))
                        {
                            var usb = _usbDevices.FirstOrDefault();
                            SelectedUsbDrvice = usb;
                        }

                        this.ShowUsbDriversList = (_usbDevices.Count > 1);
                        RaisePropertyChanged(() => ShowUsbDriversList);
                    }
                }
                catch(Exception ex)
                {
                    // Exceptions are logged and not rethrown; list changes made before the failure
                    // stay in place.
                    Logger.WriteLineError("DataTransferViewModel OnStorageVolumeChanged exception:{0}",ex);
                }                
            }
        }              

        private void OnSelectUsbDeviceCommandExecute(object parameter)
        {
            // A parameter that is not a UsbDriverViewModel, including null, leaves the selection
            // unchanged.
            var selectUsb = parameter as UsbDriverViewModel;

            if (selectUsb != null)
            {
                SelectedUsbDrvice = selectUsb;
            }
        }

        private void UpdateButtonsState()
        {
            // FullFunction shows the format choices and StartCommand; any other usage shows only
            // the snapshot and VRD-to-AVI commands.
            bool visiable = MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.FullFunction;
            VrdFormat.IsVisible = visiable;
            DicomFormat.IsVisible = visiable;
            AviOrImageForamt.IsVisible = visiable;
            StartCommand.IsVisible = visiable;
            SaveSnapshotsCommand.IsVisible = !visiable;
            ConvertVrdToAviCommand.IsVisible = !visiable;
        }
        private void InitializeVrdConvertionConfiguration()
        {
            // Missing VrdToAvi settings give a 0 to 30 range and a default interval of 10.
            VrdToAviIntervalMin = ResourceManager.GetValue<int>("VrdToAvi",
                "IntervalMin",
                0);

            VrdToAviIntervalMax = ResourceManager.GetValue<int>("VrdToAvi",
                "IntervalMax",
                30);

            AviIntervals = ResourceManager.GetValue<int>("VrdToAvi",
                "DefaultAviInterval",
                10);
        }

        private void SetWindowTitle()
        {
            // Only FullFunction and SaveImageOnly set Title; other usages leave it unchanged.
            if (MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.FullFunction)
            {
                Title = string.Format(
                    TranslateHelper.Translate("BackupToExportMedia"),
                    TranslateHelper.Translate("USB"));
            }
            else if (MediaUsage == Modules.ExamInfoModule.ExportMediaUsage.SaveImageOnly)
            {
                Title = string.Format(
                    TranslateHelper.Translate("OnlySaveImagesToExportMedia"),
                    TranslateHelper.Translate("USB"));                
            }            
        }

        protected override void ExecuteExportPatientsData(
            SaveItemGroup group, 
            IReadableList<ExportImageFormat> formats, 
            bool autoShutdown)
        {
            // Without a selected drive, no export starts and a warning message box appears
            // instead; otherwise the DriveInfo itself goes to the archive service as the target.
            if (this.SelectedUsbDrvice != null)
            {
                var service = ServiceManager.Instance.GetService<IArchiveService>();
                service.ExportPatientsData(
                    group,
                    this.MediaType,
                    formats,
                    autoShutdown,
                    this.SelectedUsbDrvice.Drive);
            }
            else
            {
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageBoxService.ShowMessageBox("Warning", "NoUsbDiskStatusText");                
            }
        }

        protected override void ExecuteSaveSnapshots(SaveItemGroup group, IReadableList<ExportImageFormat> formats)
        {
            // Uses the same guard as the export: snapshots go to the selected drive, or a warning
            // appears when none is selected.
            if (this.SelectedUsbDrvice != null)
            {
                var service = ServiceManager.Instance.GetService<IArchiveService>();
                service.SaveSnapshots(
                    group,
                    this.MediaType,
                    formats,
                    this.SelectedUsbDrvice.Drive);
            }
            else
            {
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageBoxService.ShowMessageBox("Warning", "NoUsbDiskStatusText");
            }
        }
    }
}
