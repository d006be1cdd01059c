namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A printer found on the local network: its address and maker besides its name.
    /// </summary>
    public class NetworkPrinterInfo : PrinterInfo
    {
        public string IPAddress { get; set; }

        public string Manufacturer { get; set; }
    }
}
