/*
 * Groups two backlight range editors, one for the primary monitor and one for the secondary
 * monitor. Each time the group becomes active, it refreshes them from the monitor configuration.
 * The refresh copies the minimum, maximum and current backlight values and the support flag into
 * each editor. It then raises a change for SupportBacklightConfig, which is true when either
 * editor supports backlight. CheckValueIfChanged compares each monitor's current backlight value
 * with the value MonitorBacklightHelper holds under the same key, and reports whether any eligible
 * monitor differs.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.BacklightConfig;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class DisplayBacklightConfigGroupViewModel : GroupViewModel
    {
        private readonly IMonitorSettingsService _monitorService;

        public const string MainScreenLblLangKey = @"sysSettingDisplayConfigMainScreenName";
        public const string TouchScreenLblLangKey = @"sysSettingDisplayConfigTouchScreenName";

        public DisplayBacklightConfigGroupViewModel(string name)
            : base(name)
        {
            MainScreenRangeVm = new DisplayBacklightConfigViewModel(MainScreenLblLangKey, MonitorConfiguration.PrimaryMonitor);
            Parameters.Add(MainScreenRangeVm);
            TouchScreenRangeVm = new DisplayBacklightConfigViewModel(TouchScreenLblLangKey, MonitorConfiguration.SecondaryMonitor);
            Parameters.Add(TouchScreenRangeVm);

            // The service is fetched after the editors are built. It is only checked for null, and
            // that check gates the refresh.
            _monitorService = ServiceManager.Instance.GetService<IMonitorSettingsService>();
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // The refresh happens only when the group becomes active, not when it becomes
            // inactive. It is skipped entirely when no monitor service is registered.
            if (_monitorService != null && IsActive)
            {
                UpdateViewModel();
            }
        }

        public bool CheckValueIfChanged()
        {
            var result = false;
            // The keys are the names passed to MonitorBacklightHelper's indexer. A monitor that is
            // null, does not support backlight, or has no backlight value is skipped.
            var monitorsInfo = new Dictionary<string, MonitorInfo>() { { @"PrimaryMonitor", MonitorConfiguration.PrimaryMonitor }, { @"SecondaryMonitor", MonitorConfiguration.SecondaryMonitor } };
            foreach (var monitorInfo in monitorsInfo)
            {
                var monitor = monitorInfo.Value;
                if (monitor != null && monitor.IsSupportBacklight && monitor.BackLightValue != null)
                {
                    // Once a difference is found, the loop stops at the next eligible monitor. For
                    // example, if the primary differs, result becomes true and the secondary is
                    // never compared.
                    if (result)
                        break;
                    if (monitor.BackLightValue.CurrentValue != MonitorBacklightHelper.Instance[monitorInfo.Key].CurrentValue)
                        result = true;
                }
            }

            return result;
        }

        private void UpdateViewModel()
        {
            try
            {
                UpdateViewModel(MonitorConfiguration.PrimaryMonitor, MainScreenRangeVm);
                UpdateViewModel(MonitorConfiguration.SecondaryMonitor, TouchScreenRangeVm);

                // Raised after both editors are updated, so the combined flag reads their new
                // SupportBacklight values.
                RaisePropertyChanged(() => SupportBacklightConfig);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. An editor updated before the failure keeps its
                // new values.
                Logger.WriteLineError(@"UpdateViewModel error:{0}", ex.Message);
            }
        }

        private void UpdateViewModel(MonitorInfo monitor, DisplayBacklightConfigViewModel screenRangeVm)
        {
            if (monitor != null && _monitorService != null)
            {
                // BackLightValue may be missing even when the monitor exists; the range values
                // are then left as they are.
                if (monitor.BackLightValue != null)
                {
                    screenRangeVm.MinValue = monitor.BackLightValue.MinValue;
                    screenRangeVm.MaxValue = monitor.BackLightValue.MaxValue;
                    screenRangeVm.CurrentValue = monitor.BackLightValue.CurrentValue;
                }
                // The support flag is copied even when the backlight value is missing.
                screenRangeVm.SupportBacklight = monitor.IsSupportBacklight;
            }
        }

        public bool SupportBacklightConfig
        {
            get
            {
                bool result = false;
                // Combines the two editors' support flags with OR, and a null editor counts as
                // false. For example, primary false and secondary true gives true.
                if (MainScreenRangeVm != null)
                    result = MainScreenRangeVm.SupportBacklight;
                if (TouchScreenRangeVm != null)
                    result = TouchScreenRangeVm.SupportBacklight || result;
                return result;
            }
        }

        private DisplayBacklightConfigViewModel MainScreenRangeVm { get; set; }

        private DisplayBacklightConfigViewModel TouchScreenRangeVm { get; set; }
    }
}
