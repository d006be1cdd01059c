/*
 * Offers buttons that export user-defined configuration to USB storage, import it from USB
 * storage, and delete user-defined presets or configurations. Each button forwards to the
 * configuration transfer object taken from the system setting manager. The export and import
 * buttons are enabled only while the device manager lists at least one USB volume. The volume
 * handler runs once from the constructor to set the starting state, then again on each volume
 * change event.
 */
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.SystemServices;
using Alsaren.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class ConfigurationImportExportGroupViewModel : GroupViewModel
    {
        private readonly IDeviceManager _deviceManager;
        private readonly IConfigurationFileTransfer _fileTransfer;

        public ButtonCommand ExportToUSB { get; private set; }
        public ButtonCommand ImportFromUSB { get; private set; }

        public ButtonCommand DeleteUserDefinePreset { get; private set; }
        public ButtonCommand DeleteUserDefineData { get; private set; }

        public ConfigurationImportExportGroupViewModel()
            : base("Export&ImportUserDefineConfig")
        {
            _deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();

            _deviceManager.StorageVolumeChanged += OnDeviceManagerStorageVolumeChanged;

            DeleteUserDefinePreset = new ButtonCommand("DeleteUserDefinePreset", OnDeleteUserDefinePresetExecuted);
            DeleteUserDefineData = new ButtonCommand("DeleteUserDefineConfigurations", OnDeleteUserDefineDataExecuted);

            ExportToUSB = new ButtonCommand("ExportToUSB", ExportToUSBExecuted);
            ImportFromUSB = new ButtonCommand("ImportFromUSB", ImportFromUSBExecuted);

            // Calls the handler directly with a USB event and no sender to set the starting
            // enabled state of the USB buttons. It must come after both USB commands are created
            // because the handler writes to them. It runs before _fileTransfer is assigned, which
            // works because the handler uses only the device manager.
            OnDeviceManagerStorageVolumeChanged(null, new StorageVolumeEventArgs(StorageVolumeType.USB));

            _fileTransfer = ServiceManager.Instance.GetService<ISystemSettingManager>().ConfigTransfer;
        }

        private void OnDeleteUserDefineDataExecuted(object args)
        {
            // The two delete buttons make the same transfer call and differ only in this flag:
            // false here, true for presets.
            _fileTransfer.DeleteUserDefineConfigurations(false);
        }

        private void OnDeleteUserDefinePresetExecuted(object args)
        {
            _fileTransfer.DeleteUserDefineConfigurations(true);
        }

        private void OnDeviceManagerStorageVolumeChanged(object sender, StorageVolumeEventArgs e)
        {
            // Events for any other volume type leave the buttons unchanged.
            if (e.StorageVolumeType == StorageVolumeType.USB)
            {
                // Both buttons get the same value: true when one or more USB volumes are listed,
                // false when none are.
                ImportFromUSB.IsEnabled = ExportToUSB.IsEnabled = _deviceManager.RetrieveStorageVolumes(StorageVolumeType.USB).Count > 0;
            }
        }

        private void ExportToUSBExecuted(object args)
        {
            _fileTransfer.Export(StorageVolumeType.USB);
        }

        private void ImportFromUSBExecuted(object args)
        {
            _fileTransfer.Import(StorageVolumeType.USB);
        }
    }
}
