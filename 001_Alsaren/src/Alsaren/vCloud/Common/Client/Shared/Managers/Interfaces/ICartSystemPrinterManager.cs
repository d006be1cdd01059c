namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The cart system's printers.
    /// </summary>
    public interface ICartSystemPrinterManager : IClientManager
    {
        /// <summary>
        /// Installs the driver of an .inf file and the printer of that name with it.
        /// </summary>
        bool InstallPrinterDriver(string printerName, string drivePath);
    }
}
