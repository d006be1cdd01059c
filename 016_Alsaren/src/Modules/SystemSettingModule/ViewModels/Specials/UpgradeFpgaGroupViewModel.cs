/*
 * A settings group that offers an FPGA upgrade, visible only when the upgrade service reports the
 * feature as available. When visible, it builds the upgrade button and sets UpgradeStatus from
 * whether an FPGA update is found. The button is enabled only while the status is HasUpgrade. It
 * also subscribes to device-manager volume changes, so any USB change repeats that check. Pressing
 * the button hands off to the service's UpgradeFirmware. When the group is hidden, the command
 * stays null and no handler is attached.
 */
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class UpgradeFpgaGroupViewModel:GroupViewModel
    {
        /// <summary>
        /// The field starts as HasUpgrade, and the setter raises a change only when the value
        /// differs. So if an update is found at construction, no notification is raised.
        /// </summary>
        private UpgradeStatus _upgradeStatus = UpgradeStatus.HasUpgrade;
        public ButtonCommand UpgradeFpgaVersion { get; private set; }

        public UpgradeStatus UpgradeStatus
        {
            get { return _upgradeStatus; }
            private set
            {
                if (_upgradeStatus != value)
                {
                    _upgradeStatus = value;
                    RaisePropertyChanged(() => UpgradeStatus);
                }
            }
        }

        public UpgradeFpgaGroupViewModel(string name) : base(name)
        {
            // Visibility is decided once, here. The command and the USB subscription exist only if
            // this is true.
            IsVisible = UpgradeService.Instance.FpgaUpgradeAvaliable;
            if (IsVisible)
            {
                UpgradeFpgaVersion = new ButtonCommand("CheckFpgaUpgrade", OnUpgradeFpgaVersion, null) {Description = "Upgrade" };
                UpgradeStatus = UpgradeService.Instance.HasFpgaUpdate() ? UpgradeStatus.HasUpgrade : UpgradeStatus.Nodatafound;
                UpgradeFpgaVersion.IsEnabled = UpgradeStatus == UpgradeStatus.HasUpgrade;
                IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                deviceManager.StorageVolumeChanged += OnStorageVolumeManagerVolumeStateChanged;
            }
        }

        private void OnStorageVolumeManagerVolumeStateChanged(object sender,StorageVolumeEventArgs eventArgs)
        {
            // Other volume types are ignored. Only USB insertion or removal can change whether an
            // update file is present.
            if (eventArgs.StorageVolumeType == StorageVolumeType.USB)
            {
                UpgradeStatus = UpgradeService.Instance.HasFpgaUpdate() ? UpgradeStatus.HasUpgrade : UpgradeStatus.Nodatafound;
                UpgradeFpgaVersion.IsEnabled = UpgradeStatus == UpgradeStatus.HasUpgrade;
            }
        }

        private void OnUpgradeFpgaVersion(object args)
        {
            UpgradeService.Instance.UpgradeFirmware();
        }
    }
}
