/*
 * Lets the user choose which fixed drive holds local storage for the current account. On
 * construction it lists the machine's fixed drives and looks up the account's entry in the
 * parameter by AccountId. If there is no entry, it adds one that defaults to the platform's root
 * folder path. The selection setter asks for confirmation before changing the disk. A confirmed
 * change is written back into the parameter and saved to the common user settings rather than the
 * per-user ones.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    public class StorageDiskOptionViewModel : SettingOptionViewModel<EnumStorageDiskParametrer>
    {
        readonly StorageDiskInfo _storageDiskInfo;
        public List<string> Disks { get; }

        public string SelectedDisk
        {
            get { return _storageDiskInfo?.Disk; }
            set
            {
                // The && short-circuits, so the confirmation box appears only when the value
                // differs. Cancelling leaves the disk unchanged and raises no notification.
                if (_storageDiskInfo.Disk != value &&
                    AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("Warning", "ConfirmChangeDisk", MessageBoxButtonEnum.OkCancel) == MessageBoxResult.Ok)
                {
                    _storageDiskInfo.Disk = value;
                    this.SaveCommonChange();
                    this.OnPropertyChanged(() => this.SelectedDisk);
                }
            }
        }

        public StorageDiskOptionViewModel(EnumStorageDiskParametrer parameter) : base(parameter)
        {
            this.Disks = new List<string>(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed).Select(d => d.Name));
            var accountManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var accountId = accountManager.AccountId;
            // One entry per account, matched by the account id held in the local data manager.
            this._storageDiskInfo = parameter.StorageDiskInfos.FirstOrDefault(i => i.AccountId == accountId);
            if (_storageDiskInfo == null)
            {
                var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                _storageDiskInfo = new StorageDiskInfo { AccountId = accountId, Disk = platformManager.RootFolderPath };
                parameter.AddStorageDiskParameter(_storageDiskInfo);
            }
            // This assigns the disk the entry already holds, so the inequality check fails and no
            // prompt or save happens.
            this.SelectedDisk = _storageDiskInfo.Disk;
        }

        private void SaveCommonChange()
        {
            // The modified parameter is handed to ChangeParameterValue before the common settings
            // are saved.
            this.Parameter.ChangeParameterValue(this.Parameter);
            var manager = AppManager.Instance.GetManager<ISystemManager>();
            manager.SaveUserCommonSetting();
        }
    }
}
