using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page of a terminal's monitor RGB settings.
    /// </summary>
    public class MonitorRGBSettingPageViewModel : CurrentTaskPageViewModel, IMonitorRGBSettingPageViewModel
    {
    }
}
