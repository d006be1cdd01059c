using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page choosing a printer driver package.
    /// </summary>
    public class ChoosePrinterDrivePageViewModel : PrinterDrivesPageViewModel, IChoosePrinterDrivePageViewModel
    {
    }
}
