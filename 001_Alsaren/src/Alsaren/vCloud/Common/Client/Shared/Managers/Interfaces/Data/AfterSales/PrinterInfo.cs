namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales
{
    /// <summary>
    /// A printer found on this computer or its network, by name.
    /// </summary>
    public class PrinterInfo
    {
        public string Name { get; set; }
    }
}
