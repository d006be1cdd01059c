/*
 * Builds the list of printers and page settings a modal panel offers, and turns the user's
 * confirmed choice into the panel's result through Submit. The constructor merges device-manager
 * printers with printers from print-service providers. A device-manager printer whose name matches
 * the saved configuration is built from that configuration instead. Provider printers are cached
 * so a later printer-change event can rebuild only the device-manager part. Each printer view
 * model's close request is subscribed, and OnClosed detaches both those handlers and the
 * device-manager handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SystemSettingModule.ViewModels.Print;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Presentation.ViewModels.Archive.Reports.Printer
{
    public class PrintersConfigPanelViewModel : ModalUiViewModel
    {
        #region Fields

        private PrinterInfoViewModel _selecttedPrinter;
        private readonly PrintConfiguration _config;
        /// <summary>
        /// Provider printers found at construction, reused on each rebuild so providers are not
        /// queried again and their chosen page settings are kept.
        /// </summary>
        private readonly List<PrinterInfoViewModel> _providerPrinters = new List<PrinterInfoViewModel>();
        #endregion

       #region Properties

        public IReadableList<PrinterInfoViewModel> Printers { get; private set; }

        public PrinterInfoViewModel SelecttedPrinter
        {
            get { return _selecttedPrinter; }
            // Every assignment runs Submit with the new value. There is no equality check, so
            // assigning the same printer or null still submits.
            set
            {
                _selecttedPrinter = value;
                Submit.Execute(_selecttedPrinter);
            }
        }
       #endregion

        #region .ctor

        public PrintersConfigPanelViewModel(PrintConfiguration config, bool showDicomPrinter)
        {
            _config = config;

            var printers = new List<PrinterInfoViewModel>();

            var devicemanager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (devicemanager != null)
            {
                devicemanager.PrinterChanged += DeviceManagerOnPrinterChanged;


                var localprinters = devicemanager.RetrievePrinters(PrinterType.Printer);

                if (localprinters != null)
                {
                    foreach (var printer in localprinters)
                    {
                        // The saved configuration only replaces a device-manager printer when its
                        // provider is "Local" and the name matches. This restores the saved
                        // settings for that printer alone.
                        if (printer.FullName == config.PrinterName && config.ProviderName == "Local")
                        {
                            printers.Add(new PrinterInfoViewModel(config));
                        }
                        else
                        {
                            printers.Add(new PrinterInfoViewModel(printer));
                        }
                    }
                }
            }

            var printService = ServiceManager.Instance.GetService<IPrintService>();
            if (printService != null)
            {
                foreach (var provider in printService.PrinterProviders)
                {
                    // DICOM printers are left out unless the caller passes showDicomPrinter as
                    // true.
                    if (!showDicomPrinter && provider.ProviderName.Equals("DICOM"))
                        continue;

                    // The "Local" provider is skipped here, so in this list local printers come
                    // only from the device manager above.
                    if (provider.ProviderName.Equals("Local"))
                        continue;

                    foreach (var printer in provider.GetPrintersWithDetail())
                    {
                        var printerinfo = new PrinterInfoViewModel(provider.ProviderName,printer.PrinterName,
                            printer.SupportedPageSizes, printer.SupportedPageTypes, printer.SupportedPageOrientations);

                        // For the saved printer, the page type, size and orientation are looked up
                        // among the supported values. If a saved value is not supported,
                        // FirstOrDefault leaves that property at its default.
                        if (printer.PrinterName == config.PrinterName && config.ProviderName == provider.ProviderName)
                        {
                            printerinfo.PageType = printerinfo.SupportedPageTypes.FirstOrDefault(x => x.PageType == config.PageType);
                            printerinfo.PageSize = printerinfo.SupportedPageSizes.FirstOrDefault(x => x.PageSize == config.PageSize);
                            printerinfo.PrintOrientation = printerinfo.SupportedPageOrientations.FirstOrDefault(x => x.Orientation == config.Orientation);
                        }
                        else
                        {
                            // Other provider printers start from the printer's own defaults,
                            // matched the same way against the supported lists.
                            printerinfo.PageType = printerinfo.SupportedPageTypes.FirstOrDefault(x => x.PageType == printer.DefaultPaperType);
                            printerinfo.PageSize = printerinfo.SupportedPageSizes.FirstOrDefault(x => x.PageSize == printer.DefaultPrinterPaperSize);
                            printerinfo.PrintOrientation = printerinfo.SupportedPageOrientations.FirstOrDefault(x => x.Orientation == printer.DefaultPageOrientation);
                        }
                        printers.Add(printerinfo);
                        // Kept in the cache as well as the list, so GetPrinters can append the
                        // same instances after rebuilding.
                        _providerPrinters.Add(printerinfo);
                    }
                }
            }

            Printers = new NotificationList<PrinterInfoViewModel>(printers);

            foreach (var printerInfoViewModel in Printers)
            {
                // A printer view model closing with OK becomes the selection, which in turn
                // submits this panel.
                printerInfoViewModel.CloseViewRequested += PrinterInfoOnCloseViewRequested;
            }

        }

        protected override void OnClosed()
        {
            if (Printers != null)
            {
                foreach (var printerInfoViewModel in Printers)
                {
                    // Detaching lets the printer view models no longer reach this closed panel.
                    printerInfoViewModel.CloseViewRequested -= PrinterInfoOnCloseViewRequested;
                }
            }

            var devicemanager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (devicemanager != null)
            {
                // Stops printer-change events from rebuilding the list after the panel has closed.
                devicemanager.PrinterChanged -= DeviceManagerOnPrinterChanged;
            }

            base.OnClosed();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds Printers when the device manager reports a change. The device-manager printers
        /// are fetched again, the cached provider printers are appended after them, and handlers
        /// are moved from the old list to the new one.
        /// </summary>
        private void GetPrinters(PrintConfiguration config)
        {
            if (Printers != null)
            {
                // Old view models are unsubscribed first, so a discarded entry can no longer set
                // the selection.
                foreach (var printerInfoViewModel in Printers)
                {
                    printerInfoViewModel.CloseViewRequested -= PrinterInfoOnCloseViewRequested;
                }
            }

           var printers = new List<PrinterInfoViewModel>();

            var devicemanager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (devicemanager != null)
            {
                var localprinters = devicemanager.RetrievePrinters(PrinterType.Printer);

                if (localprinters != null)
                {
                    // Unlike the constructor, this match checks only the name and ignores the
                    // saved provider. Provider printers found at construction are kept after the
                    // rebuilt device-manager printers.
                    foreach (var localprinter in localprinters)
                    {
                        if (localprinter.FullName == config.PrinterName)
                        {
                            printers.Add(new PrinterInfoViewModel(config));
                        }
                        else
                        {
                            printers.Add(new PrinterInfoViewModel(localprinter));
                        }
                    }
                }
            }

            printers.AddRange(_providerPrinters);

            Printers = new NotificationList<PrinterInfoViewModel>(printers);

            // Printers is replaced rather than changed in place, so the binding must be told the
            // property itself changed.
            RaisePropertyChanged(() => Printers);

            foreach (var printerInfoViewModel in Printers)
            {
                printerInfoViewModel.CloseViewRequested += PrinterInfoOnCloseViewRequested;
            }
        }

        private void DeviceManagerOnPrinterChanged(object sender, EventArgs eventArgs)
        {
            GetPrinters(_config);
        }

        private void PrinterInfoOnCloseViewRequested(object sender, EventArgs eventArgs)
        {
            // Senders of any other type are ignored.
            var printerInfo = sender as PrinterInfoViewModel;
            if (printerInfo != null)
            {
                // Results other than OK leave the selection unchanged and submit nothing.
                if (printerInfo.Result == ModalUiResult.OK)
                {
                    SelecttedPrinter = printerInfo;
                }
            }
        }
        #endregion
    }
}
