/*
 * Display settings group with one auto-adjust entry bound to the secondary monitor.
 */
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class DisplayAutoAdjustViewModel : GroupViewModel
    {
        public DisplayAutoAdjustViewModel(string name)
            : base(name)
        {
            Parameters.Add(new AutoAdjustViewModel("sysSettingDisplayConfigTouchScreenName", MonitorConfiguration.SecondaryMonitor));
        }

        /// <summary>
        /// 指定Secondary Monitor是否支持Auto Adjust
        /// </summary>
        public bool IsSupportAutoAdjust
        {
            get
            {
                // Read from MonitorConfiguration on every get, while the child entry keeps the
                // monitor it was given at construction.
                return MonitorConfiguration.SecondaryMonitor != null && MonitorConfiguration.SecondaryMonitor.IsSupportAutoAdjust;
            }
        }
    }
}
