using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page of a terminal's printer settings.
    /// </summary>
    public class PrinterSettingPageViewModel : CurrentTaskPageViewModel, IPrinterSettingPageViewModel
    {
    }
}
