/*
 * A modal page that lists installed network printers and uninstalls the selected one. The
 * collection and command exist only when the Network Printer optional feature setting equals "1".
 * Otherwise both stay null, and activation skips discovery. Uninstalling needs a selection whose
 * port name parses as an IP address. It calls the network printer manager, reports the result in a
 * message box, and always reloads the list.
 */
using System.Collections.ObjectModel;
using System.Net;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.SystemServices.NetworkPrinter;
using System.Xml.XPath;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class UninstallNetworkPrinterViewModel : ModalUiViewModel
    {
        public ObservableCollection<Printer> InstallledPrinters { get; private set; }

        Printer _selectedPrinter;
        public Printer SelectedPrinter
        {
            get { return _selectedPrinter; }

            set
            {
                // A reference comparison means reassigning the same printer object does not
                // requery the command.
                if (!ReferenceEquals(_selectedPrinter, value))
                {          
                    _selectedPrinter = value;
                    // Refreshes the command's enabled state, since CanUninstall depends on the
                    // selection.
                    UnInstall.RaiseCanExecuteChanged();
                }
            }
        }

        public ButtonCommand UnInstall { get; private set; }

        readonly bool _isFeatureOpen;
        public UninstallNetworkPrinterViewModel()
        {
            // A missing setting falls back to "0", which leaves the feature off.
            _isFeatureOpen = "1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0");
            if (_isFeatureOpen)
            {
                InstallledPrinters = new ObservableCollection<Printer>();

                UnInstall = new ButtonCommand("UnInstallNetworkPrinter", OnUninsall, CanUninstall) { Description = "NetworkPrinterUninstall", Icon = IconEnum.Uninstall };

                // The list is filled at construction and again on every activation.
                DiscoverInstalledPrinters();
            }
        }

        public override void OnActive()
        {
            base.OnActive();
            if (_isFeatureOpen)
                DiscoverInstalledPrinters();
        }

        private void OnUninsall(object parameter)
        {
            if (SelectedPrinter != null)
            {
                IPAddress ip;
                // A port name that is not an IP address skips the uninstall and shows no message,
                // but the list is still reloaded.
                if (IPAddress.TryParse(SelectedPrinter.PortName, out ip))
                {
                    INetworkPrinterManager printerMgr =
                        ServiceManager.Instance.GetService<INetworkPrinterManager>();
                    bool result = printerMgr.UnInstallNetworkPrinter(ip , SelectedPrinter.FullName);
                    IMessageBoxService msgSvc = ServiceManager.Instance.GetService<IMessageBoxService>();
                    // The message box shows the translated success or failure text for the
                    // manager's bool result.
                    msgSvc.ShowMessageBox("Message", Infrastructure.Utilities.TranslateHelper.Translate(result ? "RemoveNetworkPrinterSuccessfully":"RemoveNetworkPrinterFailed", true, false), MessageBoxButtonEnum.OK);
                }
            }

            DiscoverInstalledPrinters();
        }

        /// <summary>
        /// Expects the feature to be on, because InstallledPrinters is only created in that case.
        /// Each call clears the list and rebuilds it from the device manager.
        /// </summary>
        public void DiscoverInstalledPrinters()
        {
            InstallledPrinters.Clear();

            IDeviceManager devMgr = ServiceManager.Instance.GetService<IDeviceManager>();
            IReadableList<Printer> printers = devMgr.RetrievePrinters(PrinterType.Network);
            // A null result from the device manager leaves the list empty.
            if (printers != null)
                foreach (Printer printer in printers)
                {
                    InstallledPrinters.Add(printer);
                }
        }

        private bool CanUninstall(object obj)
        {
            return SelectedPrinter != null;
        }
    }
}
