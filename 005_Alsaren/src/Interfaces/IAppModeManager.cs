/*
 * Declares startup and display options as registry-key enum values 0 to 7. It also declares a
 * manager that exposes seven read-only flags with similar names and OrderAppRunOnce.
 */
namespace Alsaren.Interfaces
{
    public enum ControlledRegistryKey
    {
        AllowConfigStartSetting = 0,
        PowerMaximumPerformance = 1,
        ShowShutdownButton = 2,
        TabletMode = 3,
        StartWithWindows = 4,
        StartWithWindowsOnce = 5,
        ExclusiveMode = 6,
        NoNeedUserOrPassword = 7,
    }

    public interface IAppModeManager
    {
        bool NeedAllowConfigStartSetting { get; }
        bool NeedPowerMaximumPerformance { get; }
        bool NeedShowShutdownButton { get; }
        bool IsExclusiveMode { get; }
        bool IsStartWithWindows { get; }
        bool IsTabletMode { get; }
        bool NoNeedUserOrPassword { get; }
        void OrderAppRunOnce();
    }
}
