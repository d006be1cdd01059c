using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page managing the printer driver packages.
    /// </summary>
    public class PrinterDriveManagementPageViewModel : PrinterDrivesPageViewModel, IPrinterDriveManagementPageViewModel
    {
    }
}
