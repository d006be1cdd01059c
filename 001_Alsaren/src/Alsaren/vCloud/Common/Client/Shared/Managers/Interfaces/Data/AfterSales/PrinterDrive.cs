using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A printer driver package: its file name and the printer models it drives.
    /// </summary>
    public class PrinterDrive
    {
        public string Name { get; set; }

        public List<string> SupportedPrinterModels { get; set; } = new List<string>();
    }
}
