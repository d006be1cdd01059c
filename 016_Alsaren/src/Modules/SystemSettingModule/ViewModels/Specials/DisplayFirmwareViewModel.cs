/*
 * Builds a group that shows the firmware version of each configured monitor. The primary monitor
 * uses the main-screen label and the secondary monitor uses the touch-screen label. A null monitor
 * gets no entry, so the group holds zero, one or two items. The values are read once, at
 * construction.
 */
using Alsaren.Infrastructure;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class DisplayFirmwareViewModel : GroupViewModel
    {
        public DisplayFirmwareViewModel(string name) :
            base(name)
        {
            if (MonitorConfiguration.PrimaryMonitor != null)
            {
                var mainFirmwareVm = new SingleStringViewModel("sysSettingDisplayConfigMainScreenName");
                mainFirmwareVm.UpdateValue(MonitorConfiguration.PrimaryMonitor.FirmwareVersion.ToString());
                Parameters.Add(mainFirmwareVm);
            }

            if (MonitorConfiguration.SecondaryMonitor != null)
            {
                var touchFirmwareVm = new SingleStringViewModel("sysSettingDisplayConfigTouchScreenName");
                touchFirmwareVm.UpdateValue(MonitorConfiguration.SecondaryMonitor.FirmwareVersion.ToString());
                Parameters.Add(touchFirmwareVm);
            }
        }
        
    }
}
