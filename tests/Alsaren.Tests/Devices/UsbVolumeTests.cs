using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Presentation.ViewModels.Archive.Archive;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Devices
{
    /// <summary>
    /// A USB stick put in or pulled out while the archive's export panel is open: the device
    /// manager reports the USB volumes changed and the panel's USB buttons follow (over the workstation's start).
    /// IDeviceManager is doubled: its implementation needs WPF's printing (System.Printing's PageOrientation).
    /// </summary>
    [Collection("Foundation statics")]
    public class UsbVolumeTests
    {
        [Fact]
        public void TheExportPanelOffersUsbWhileAStickIsInAndShowsItsFreeSpace()
        {
            using (var shipped = new ShippedStart())
            {
                var volumes = new NotificationList<DriveInfo>();
                EventHandler<StorageVolumeEventArgs> volumesChanged = null;
                // Only a USB query gets the shared list; any other volume type gets a new empty
                // list. The add_ answer keeps the subscribed handler in volumesChanged so the test
                // can fire it.
                var devices = new InterfaceDouble<IDeviceManager>()
                    .Answer("RetrieveStorageVolumes", args => (StorageVolumeType)args[0] == StorageVolumeType.USB ? volumes : new NotificationList<DriveInfo>())
                    .Answer("add_StorageVolumeChanged", args => { volumesChanged += (EventHandler<StorageVolumeEventArgs>)args[0]; return null; });
                // Of the services App would hand in, only the device manager double is given.
                shipped.Start(new ServiceRegistration(() => devices.Object, typeof(IDeviceManager)));
                var selected = new ObservableCollection<PatientInfoProxy> { new PatientInfoProxy(Guid.NewGuid(), 2048) };
                var panel = new ExportDataPanelViewModel(new ReadOnlyObservableCollection<PatientInfoProxy>(selected));
                // Activating the panel is the step before the first check; with the USB list still
                // empty, storing to USB cannot run.
                panel.OnActive();
                Assert.False(((ICommand)panel.StoreToUsb).CanExecute(null));

                // A real drive (the temp folder's root) stands in for the stick, so its free space
                // can be read.
                var stick = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
                volumes.Add(stick);
                // The list is changed first and the event is raised after, as the device manager
                // would do.
                volumesChanged(devices.Object, new StorageVolumeEventArgs(StorageVolumeType.USB));
                Assert.True(((ICommand)panel.StoreToUsb).CanExecute(null));
                // The status begins with the drive name minus any trailing backslash, then a
                // space; on Linux the root "/" gives the prefix "/ ".
                Assert.StartsWith(stick.Name.TrimEnd('\\') + " ", panel.StoreToUsb.MediaStatus);
                Assert.EndsWith("GB", panel.StoreToUsb.MediaStatus);

                volumes.Remove(stick);
                volumesChanged(devices.Object, new StorageVolumeEventArgs(StorageVolumeType.USB));
                Assert.False(((ICommand)panel.SaveImagesToUsb).CanExecute(null));
                // With no USB volume left, the status falls back to the literal
                // "NoUsbDiskStatusText".
                Assert.Equal("NoUsbDiskStatusText", panel.StoreToUsb.MediaStatus);
            }
        }
    }
}
