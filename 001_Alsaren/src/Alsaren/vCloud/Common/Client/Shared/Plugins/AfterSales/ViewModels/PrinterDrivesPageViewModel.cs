using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.AfterSales;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// A page listing printer driver packages a page at a time; the window asks for the next page
    /// when its grid is scrolled to the bottom. No protocol message asks the server for printer
    /// drivers, so the list pages through the drivers this client holds (none until one is added).
    /// </summary>
    public abstract class PrinterDrivesPageViewModel : ModalPageViewModel
    {
        private const int PageSize = 20;
        private readonly List<PrinterDrive> _drives = new List<PrinterDrive>();

        public ObservableCollection<PrinterDrive> PrinterDrives { get; } = new ObservableCollection<PrinterDrive>();

        /// <summary>
        /// Appends the next page of drivers; nothing once all are shown.
        /// </summary>
        public void LoadMore()
        {
            foreach (var drive in _drives.Skip(PrinterDrives.Count).Take(PageSize).ToList())
            {
                PrinterDrives.Add(drive);
            }
        }
    }
}
