using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Presentation.ViewModels.Archive.Archive;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Devices
{
    /// <summary>
    /// A USB stick put in or pulled out while the archive's export panel is open: the device
    /// manager reports the USB volumes changed and the panel's USB buttons follow.
    /// </summary>
    [Collection("Foundation statics")]
    public class UsbVolumeTests
    {
        [Fact]
        public void TheExportPanelOffersUsbWhileAStickIsInAndShowsItsFreeSpace()
        {
            using (var settings = new ModelSettings())
            {
                var volumes = new NotificationList<DriveInfo>();
                EventHandler<StorageVolumeEventArgs> volumesChanged = null;
                var devices = new InterfaceDouble<IDeviceManager>()
                    .Answer("RetrieveStorageVolumes", args => (StorageVolumeType)args[0] == StorageVolumeType.USB ? volumes : new NotificationList<DriveInfo>())
                    .Answer("add_StorageVolumeChanged", args => { volumesChanged += (EventHandler<StorageVolumeEventArgs>)args[0]; return null; });
                settings.Services.RegisterService(typeof(IDeviceManager), devices.Object);
                settings.Services.RegisterService(typeof(IArchiveService), new InterfaceDouble<IArchiveService>().Object);
                settings.Services.RegisterService(typeof(IPatientManager), new InterfaceDouble<IPatientManager>().Object);
                settings.Services.RegisterService(typeof(ISystemSettingManager), new InterfaceDouble<ISystemSettingManager>()
                    .Answer("Parameters", new NamedList<ParameterBase>()).Object);
                var selected = new ObservableCollection<PatientInfoProxy> { new PatientInfoProxy(Guid.NewGuid(), 2048) };
                var panel = new ExportDataPanelViewModel(new ReadOnlyObservableCollection<PatientInfoProxy>(selected));
                panel.OnActive();
                Assert.False(((ICommand)panel.StoreToUsb).CanExecute(null));

                var stick = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
                volumes.Add(stick);
                volumesChanged(devices.Object, new StorageVolumeEventArgs(StorageVolumeType.USB));
                Assert.True(((ICommand)panel.StoreToUsb).CanExecute(null));
                Assert.StartsWith(stick.Name.TrimEnd('\\') + " ", panel.StoreToUsb.MediaStatus);
                Assert.EndsWith("GB", panel.StoreToUsb.MediaStatus);

                volumes.Remove(stick);
                volumesChanged(devices.Object, new StorageVolumeEventArgs(StorageVolumeType.USB));
                Assert.False(((ICommand)panel.SaveImagesToUsb).CanExecute(null));
                Assert.Equal("NoUsbDiskStatusText", panel.StoreToUsb.MediaStatus);
            }
        }
    }
}
