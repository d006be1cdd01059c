/*
 * Holds one printer's selectable page sizes, paper types and orientations plus the current choice
 * of each, and opens the detail settings window on ConfigDetailCommand. Every public constructor
 * chains to the private one, which seeds each list with a single ReferToPrinter or Unknown entry.
 * The lists are then filled from a device printer, from a saved PrintConfiguration, or from
 * explicit values. For a saved configuration, the Local provider is looked up through the device
 * manager and any other provider through the print service's providers. InitSupportList replaces
 * the lists with the device capabilities and puts the sentinel entry back at the front, so
 * afterwards each list has at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure;
using Alsaren.Modules.IO;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    public class PrinterInfoViewModel : ModalUiViewModel
    {
        private PrintOrientationViewModel _printOrientation;
        private bool _iPageTypeShow;
        /// <summary>
        /// The lists are readonly and are exposed only as read-only views. Constructors change
        /// their contents in place rather than replacing them, so bound views keep the same
        /// instance.
        /// </summary>
        private readonly NotificationList<PageSizeViewModel> _supportedPageSizes;
        private readonly NotificationList<PageTypeViewModel> _supportedPageTypes;
        private readonly NotificationList<PrintOrientationViewModel> _supportedPageOrientations;

        public IReadableList<PageSizeViewModel> SupportedPageSizes
        {
            get
            {
                return _supportedPageSizes;
            }
        }

        public IReadableList<PageTypeViewModel> SupportedPageTypes
        {
            get
            {
                return _supportedPageTypes;
            }
        }

        public IReadableList<PrintOrientationViewModel> SupportedPageOrientations
        {
            get
            {
                return _supportedPageOrientations;
            }
        }

        public ButtonCommand ConfigDetailCommand { get; private set; }

        /// <summary>
        /// PageSize and PageType raise no change notification when set, unlike PrintOrientation.
        /// </summary>
        public PageSizeViewModel PageSize { get; set; }

        public PageTypeViewModel PageType { get; set; }

        public string PrinterName { get; protected set; }

        public string Provider { get; private set; }

        public PrintOrientationViewModel PrintOrientation
        {
            get
            {
                return _printOrientation;
            }
            set
            {
                if (!Object.ReferenceEquals(_printOrientation, value))
                {
                    _printOrientation = value;
                    this.RaisePropertyChanged(() => this.PrintOrientation);
                }
            }
        }

        /// <summary>
        /// True only when the paper-type list holds more than the sentinel entry. It is set solely
        /// by InitSupportList and notifies only on a real change.
        /// </summary>
        public bool IsPageTypeShow
        {
            get
            {
                return _iPageTypeShow;
            }
            private set
            {
                if (_iPageTypeShow != value)
                {
                    _iPageTypeShow = value;
                    this.RaisePropertyChanged(() => this.IsPageTypeShow);
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="PrinterInfoViewModel"/> class.
        /// </summary>
        public PrinterInfoViewModel(Printer printer)
            : this()
        {
            Validator.CheckArgumentNotNull(printer, "PrinterInfoViewModel");
            PrinterName = printer.FullName;
            // Printers from the device manager are tagged with the Local provider, the same name
            // the PrintConfiguration constructor tests to choose its device lookup path.
            Provider = "Local";
            
            InitSupportList(printer);
            // The initial picks are the first entries, which are the sentinels unless the
            // printer's list already contained them elsewhere. First() on the orientations cannot
            // throw because InitSupportList guarantees an entry.
            PageSize = SupportedPageSizes.FirstOrDefault();
            PageType = SupportedPageTypes.FirstOrDefault();
            PrintOrientation = SupportedPageOrientations.First();

            // Without additional information, only the first-entry picks remain.
            if (printer.PrinterAdditionalInformation == null)
                return;
            if (printer.PrinterAdditionalInformation.DefaultPrinterPaperSize != null)
            {
                // The default paper size is matched by its Description against the PageSize
                // strings; no match falls back to the first entry.
                PageSize = SupportedPageSizes.FirstOrDefault(p => p.PageSize == printer.PrinterAdditionalInformation.DefaultPrinterPaperSize.Description)
                                ?? SupportedPageSizes.First();
            }
            if (printer.PrinterAdditionalInformation.DefaultSupportPaperType != null)
            {
                PageType = SupportedPageTypes.FirstOrDefault(p => p.PageType == printer.PrinterAdditionalInformation.DefaultSupportPaperType.PaperTypeName)
                                ?? SupportedPageTypes.FirstOrDefault();
            }
            // DefaultPageOrientation is compared even when no default size or type is given. For
            // example, a default of Landscape selects the Landscape entry if the printer listed
            // it, and otherwise the first entry.
            PrintOrientation = SupportedPageOrientations.FirstOrDefault(p => p.Orientation == printer.PrinterAdditionalInformation.DefaultPageOrientation)
                ?? SupportedPageOrientations.First();
        }

        /// <summary>
        /// Initializes the <see cref="PrinterInfoViewModel"/> class.
        /// </summary>
        public PrinterInfoViewModel(PrintConfiguration printConfiguration)
            : this()
        {
            // PrinterName must be assigned before InitPrinter, which looks the device up by this
            // name.
            PrinterName = printConfiguration.PrinterName;
            Provider = printConfiguration.ProviderName;

            // The Local path keeps the sentinel-only lists when the printer is not found, so the
            // First() fallbacks below always have an entry.
            if (printConfiguration.ProviderName == "Local")
            {
                Printer printer = InitPrinter();
                if(printer != null)
                    InitSupportList(printer);
                PageSize = SupportedPageSizes.FirstOrDefault(p => p.PageSize == printConfiguration.PageSize)
                                ?? SupportedPageSizes.First();
                PageType = SupportedPageTypes.FirstOrDefault(p => p.PageType == printConfiguration.PageType)
                                ?? SupportedPageTypes.First();
                PrintOrientation = SupportedPageOrientations.FirstOrDefault(p => p.Orientation == printConfiguration.Orientation)
                                        ?? SupportedPageOrientations.First();
            }
            else
            {
                // For other providers, the lists are rebuilt from the provider's reported
                // capabilities without sentinels, so a saved value the provider no longer reports
                // leaves that selection null. When no provider of that name is registered, the
                // lists are emptied and the selections are built straight from the saved values.
                // If the print service itself is missing, the sentinel lists stay and no selection
                // is made.
                IPrintService service = ServiceManager.Instance.GetService<IPrintService>();
                if (service != null)
                {
                    var provider = service.PrinterProviders
                                    .FirstOrDefault(x => x.ProviderName == printConfiguration.ProviderName);
                    if (provider != null)
                    {
                        var printerConfig = provider.GetPrintersWithDetail().FirstOrDefault(x => x.PrinterName == printConfiguration.PrinterName);
                        if (printerConfig != null)
                        {
                            _supportedPageSizes.Clear();
                            foreach (var value in printerConfig.SupportedPageSizes)
                            {
                                _supportedPageSizes.Add(new PageSizeViewModel(value));
                            }
                            _supportedPageTypes.Clear();
                            foreach (var value in printerConfig.SupportedPageTypes)
                            {
                                _supportedPageTypes.Add(new PageTypeViewModel(value));
                            }
                            _supportedPageOrientations.Clear();
                            foreach (var value in printerConfig.SupportedPageOrientations)
                            {
                                _supportedPageOrientations.Add(new PrintOrientationViewModel(value));
                            }
                            PageType = SupportedPageTypes.FirstOrDefault(x => x.PageType == printConfiguration.PageType);
                            PageSize = SupportedPageSizes.FirstOrDefault(x => x.PageSize == printConfiguration.PageSize);
                            PrintOrientation = SupportedPageOrientations.FirstOrDefault(x => x.Orientation == printConfiguration.Orientation);
                        }
                    }
                    else
                    {
                        _supportedPageSizes.Clear();
                        _supportedPageTypes.Clear();
                        _supportedPageOrientations.Clear();
                        PageType = new PageTypeViewModel(printConfiguration.PageType);
                        PageSize = new PageSizeViewModel(printConfiguration.PageSize);
                        PrintOrientation = new PrintOrientationViewModel(printConfiguration.Orientation);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the <see cref="PrinterInfoViewModel"/> class.
        /// </summary>
        public PrinterInfoViewModel(string provider, string printer, IEnumerable<string> supportPageSizes, IEnumerable<string> supportPageTypes, IEnumerable<PageOrientation> supporOrietations)
            : this()
        {
            Provider = provider;
            PrinterName = printer;
            // Only the DICOM provider drops the sentinels; other providers keep them at the front,
            // followed by the given values. This constructor leaves all selections unset.
            if (provider == "DICOM")
            {
                _supportedPageSizes.Clear();
                _supportedPageTypes.Clear();
                _supportedPageOrientations.Clear();
            }
            foreach (var x in supportPageSizes)
            {
                _supportedPageSizes.Add(new PageSizeViewModel(x));
            }
            foreach (var x in supportPageTypes)
            {
                _supportedPageTypes.Add(new PageTypeViewModel(x));
            }
            foreach (var x in supporOrietations)
            {
                _supportedPageOrientations.Add(new PrintOrientationViewModel(x));
            }
        }

        /// <summary>
        /// Shared setup for every public constructor: the command, the submit label and the
        /// sentinel-seeded lists, so no list is null or starts empty.
        /// </summary>
        private PrinterInfoViewModel()
        {
            ConfigDetailCommand = new ButtonCommand("ConfigDetailCommand", OnShowDetail);
            this.Submit.Description = "Confirm";

            _supportedPageSizes = new NotificationList<PageSizeViewModel>() { new PageSizeViewModel("ReferToPrinter") };
            _supportedPageTypes = new NotificationList<PageTypeViewModel>() { new PageTypeViewModel("ReferToPrinter") };
            _supportedPageOrientations = new NotificationList<PrintOrientationViewModel>() { new PrintOrientationViewModel(PageOrientation.Unknown) };
        }
        /// <summary>
        /// Opens the detail window with this same instance as its data context, so edits made there
        /// act on this object's selections.
        /// </summary>
        private void OnShowDetail(Object obj)
        {
            CreateWindow("PrinterDetailSettingsWindow", this);
        }

        private void CreateWindow(String windowName, Object dataContext)
        {
            IUiService uiService = ServiceManager.Instance.GetService<IUiService>();
            // The window is shown only when the UI service manages to create it.
            IWindow window = uiService.CreateWindow(windowName, dataContext);
            if (window != null)
            {
                uiService.ShowUi(window);
            }
        }

        /// <summary>
        /// Looks up the configured printer among laser, color video and thermal printers by exact
        /// FullName. It returns null when the device manager, its list or a match is missing.
        /// </summary>
        private Printer InitPrinter()
        {
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null)
            {
                IReadableList<Printer> printers = deviceManager.RetrievePrinters(PrinterType.LaserPrinter | PrinterType.ColorVedioPrinter | PrinterType.ThermalPrinter);
                if (printers != null)
                {
                    return printers.FirstOrDefault(p => p.FullName == PrinterName);
                }
            }
            return null;
        }

        /// <summary>
        /// Each list is replaced only when the printer reports that capability, then the sentinel
        /// is reinserted at index 0 if absent. For example, a printer reporting A4 and Letter
        /// yields ReferToPrinter, A4, Letter. A printer reporting an empty paper-type list yields
        /// just ReferToPrinter, so IsPageTypeShow becomes false.
        /// </summary>
        private void InitSupportList(Printer printer)
        {
            if (printer != null && printer.PrinterAdditionalInformation != null)
            {
                if (printer.PrinterAdditionalInformation.SupportPaperSizes != null)
                {
                    _supportedPageSizes.Clear();
                    _supportedPageSizes.AddRange(printer.PrinterAdditionalInformation.SupportPaperSizes.Select(value => new PageSizeViewModel(value.Description)));
                }
                if (printer.PrinterAdditionalInformation.SupportPagerOrientations != null)
                {
                    _supportedPageOrientations.Clear();
                    _supportedPageOrientations.AddRange(printer.PrinterAdditionalInformation.SupportPagerOrientations.Select(o => new PrintOrientationViewModel(o)));
                }
                if (printer.PrinterAdditionalInformation.SupportPaperType != null) 
                {
                    _supportedPageTypes.Clear();
                    _supportedPageTypes.AddRange(printer.PrinterAdditionalInformation.SupportPaperType.Select(x => new PageTypeViewModel(x.PaperTypeName)));
                }
            }

            if (_supportedPageSizes.All(x => x.PageSize != "ReferToPrinter"))
            {
                _supportedPageSizes.Insert(0, new PageSizeViewModel("ReferToPrinter"));
            }
            if (_supportedPageTypes.All(x => x.PageType != "ReferToPrinter"))
            {
                _supportedPageTypes.Insert(0, new PageTypeViewModel("ReferToPrinter"));
            }
            if (_supportedPageOrientations.All(x => x.Orientation != PageOrientation.Unknown))
            {
                _supportedPageOrientations.Insert(0, new PrintOrientationViewModel(PageOrientation.Unknown));
            }
     
            // A count above one means at least one real paper type besides the sentinel.
            IsPageTypeShow = SupportedPageTypes.Count > 1;
        }
    }
}
