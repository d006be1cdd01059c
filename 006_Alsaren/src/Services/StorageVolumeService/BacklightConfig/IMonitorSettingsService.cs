/*
 * Contract for setting a monitor's backlight and gamma. It announces readiness through Initialized
 * and per-monitor changes through MonitorSettingsChanged, and ends with Terminate.
 */
using System;
using Alsaren.Services.StorageVolumeService.CustomEventArgs;
using Alsaren.Services.StorageVolumeService.Utilities;
namespace Alsaren.Services.StorageVolumeService.BacklightConfig
{
    public interface IMonitorSettingsService
    {
        event EventHandler Initialized;
        event EventHandler<MonitorSettingsChangeEventArgs> MonitorSettingsChanged;
        bool SetBacklightValue(MonitorInfo monitor, int value);
        bool SetGamma(MonitorInfo monitor, int gammxIndex);
        int GetGamma(MonitorInfo monitor);
        void Terminate();
        bool Available { get; }
        bool AutoAdjust(MonitorInfo monitor);
    }
}
