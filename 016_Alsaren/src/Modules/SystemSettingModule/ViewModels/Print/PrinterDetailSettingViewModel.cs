/*
 * Edits the detailed print settings of one configured printer: output format, page size,
 * orientation, paper type, and flags such as background drawing, patient info on snapshots and
 * saving data. The base constructor first fills the supported size, type and orientation lists
 * from the saved configuration. This constructor then adds printer hints from the device manager,
 * builds the list of offered formats, and restores the saved format and flags. Choosing a file
 * format hides size and orientation and resets the orientation, and GetPrintConfiguration turns
 * the current choices back into a new PrintConfiguration.
 */
using System;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.Dicom.Print;
using Alsaren.Modules.IO;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Print
{
    public class PrinterDetailSettingViewModel : PrinterInfoViewModel
    {
        private PrintFormatViewModel _format;

        /// <summary>
        /// Win32 call that moves the mouse pointer to absolute screen coordinates; it is called
        /// only after the print dialog has been opened.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetCursorPos(int x, int y);

        public IReadableList<PrintFormatViewModel> FormatList { get; private set; }

        public PrintFormatViewModel Format
        {
            get
            {
                return _format;
            }
            set
            {
                // Only a different instance triggers updates. When the new format hides
                // orientation (PDF, XPS or JPEG file output), orientation is reset to the Portrait
                // entry, or to the first supported entry when no Portrait entry exists, so file
                // output never keeps a printer orientation.
                if (!Object.ReferenceEquals(_format, value))
                {
                    _format = value;
                    this.RaisePropertyChanged(() => this.IsPageSizeShow);

                    if (!IsPrintOrientationShow)
                    {
                        PrintOrientation = SupportedPageOrientations.FirstOrDefault(x => x.Orientation == PageOrientation.Portrait) ?? SupportedPageOrientations.FirstOrDefault();
                    }

                    this.RaisePropertyChanged(() => this.IsPrintOrientationShow);
                }
            }
        }

        public string PaperTypeHints { get; set; }

        public bool IsDrawBackground { get; set; }

        public bool IncludingPatientInfoOnSnapshot { get; set; }

        public bool NeedSaveData { get; set; }

        public bool IsNeedSaveDataVisible { get; private set; }

        /// <summary>
        /// True for any printer format; false for PDF, XPS and JPEG file output and when no format
        /// is selected.
        /// </summary>
        public bool IsPageSizeShow
        {
            get
            {
                if (Format == null)
                    return false;
                return Format.Format != PrintFormat.PdfFile && Format.Format != PrintFormat.XpsFile
                    && Format.Format != PrintFormat.JpegFile;
            }
        }

        /// <summary>
        /// Uses the same rule as IsPageSizeShow, and the Format setter relies on it to decide when
        /// to reset the orientation.
        /// </summary>
        public bool IsPrintOrientationShow
        {
            get
            {
                if (Format == null)
                    return false;
                return Format.Format != PrintFormat.PdfFile && Format.Format != PrintFormat.XpsFile
                    && Format.Format != PrintFormat.JpegFile;
            }
        }

        public bool IsOpenPrintDialogShow { get; private set; }

        public bool IsPageTypeShow { get; private set; }

        public ButtonCommand OpenPrintDialog { get; private set; }

        public PrinterDetailSettingViewModel(PrintConfiguration printConfiguration)
            : base(printConfiguration)
        {
            NotificationList<PrintFormatViewModel> formatList = new NotificationList<PrintFormatViewModel>();
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            OpenPrintDialog = new ButtonCommand("OpenPrintDialog", OnOpenPrintDialog) { Description = "Open" };
            // Both visibility flags come from the PrintService resource section, with true passed
            // as the fallback value.
            IsOpenPrintDialogShow = ResourceManager.GetValue<bool>("PrintService", "OpenPrintDialog", true);
            IsNeedSaveDataVisible = ResourceManager.GetValue("PrintService", "IsNeedSaveDataVisible", true);
            
            // Hint text and paper-type visibility are filled only when the device manager lists a
            // printer whose FullName equals the PrinterName that the base constructor set.
            if (deviceManager != null)
            {
                IReadableList<Printer> printers = deviceManager.RetrievePrinters(PrinterType.LaserPrinter | PrinterType.ColorVedioPrinter | PrinterType.ThermalPrinter);
                if (printers != null)
                {
                    Printer printer = printers.FirstOrDefault(p => p.FullName == PrinterName);
                    if (printer != null && printer.PrinterAdditionalInformation != null)
                    {
                        String bidiString = String.Empty;

                        // A printer without bidirectional support gets an extra translated hint
                        // appended after its paper-type hints.
                        if (!printer.IsSupportBidi)
                        {
                            bidiString = TranslateHelper.Translate("PrinterBidiHint");
                        }
                        if (printer.PrinterAdditionalInformation.SupportPaperType != null) 
                        { 
                            // Assigns the IsPageTypeShow declared in this class, not the base
                            // property of the same name that InitSupportList updates. Here it is
                            // true whenever the printer reports any paper type.
                            IsPageTypeShow = printer.PrinterAdditionalInformation.SupportPaperType.Count > 0;
                        }
                        // For bidi-capable printers the second part is empty, leaving only the
                        // printer's own hints followed by the separator.
                        PaperTypeHints = string.Format("{0}\n\r  {1}", printer.PrinterAdditionalInformation.PaperTypeHints, bidiString);
                    }
                }
            }
            // Every PrintFormat value is considered in declaration order. DICOM configurations
            // lose the three file formats, while PrintLastPage and PrintQRS are offered only for
            // DICOM. For example, a DicomPrintConfiguration lists PrintLastPage but not PdfFile,
            // and a plain PrintConfiguration lists PdfFile but not PrintLastPage.
            foreach (var format in Enum.GetValues(typeof(PrintFormat)))
            {
                bool offered = true;
                switch ((PrintFormat)format)
                {
                    case PrintFormat.JpegFile:
                    case PrintFormat.PdfFile:
                    case PrintFormat.XpsFile:
                        if (printConfiguration is DicomPrintConfiguration)
                        {
                            offered = false;
                        }
                        break;
                }
                if ((PrintFormat)format == PrintFormat.PrintLastPage || (PrintFormat)format == PrintFormat.PrintQRS)
                {
                    offered = printConfiguration is DicomPrintConfiguration;
                }
                if (offered)
                {
                    formatList.Add(new PrintFormatViewModel((PrintFormat)format));
                }
            }

            IsDrawBackground = printConfiguration.IsDrawBackground;
            IncludingPatientInfoOnSnapshot = printConfiguration.IncludingPatientInfoOnSnapshot;
            NeedSaveData = printConfiguration.NeedSaveData;

            FormatList = formatList;
            // Assigned last, so the setter sees the filled FormatList and the orientation list the
            // base populated. If the saved format is not offered here, the setter compares null
            // with null, sees no change and does nothing, so the base's orientation choice stays.
            Format = FormatList.FirstOrDefault(p => p.Format == printConfiguration.Format);
        }

        /// <summary>
        /// Builds a fresh configuration from the current selections. A missing page type becomes an
        /// empty string, while Format, PageSize and PrintOrientation are read directly and must be
        /// selected.
        /// </summary>
        public virtual PrintConfiguration GetPrintConfiguration()
        {
            string pageType = string.Empty;
            if (PageType != null)
                pageType = PageType.PageType;

            return new PrintConfiguration(PrinterName)
            {
                Format = Format.Format,
                IsDrawBackground = IsDrawBackground,
                PageSize = PageSize.PageSize,
                Orientation = PrintOrientation.Orientation,
                PageType = pageType,
                IncludingPatientInfoOnSnapshot = IncludingPatientInfoOnSnapshot,
                NeedSaveData = NeedSaveData
            };
        }

        /// <summary>
        /// Opens the system print dialog for the named printer through the print service, then
        /// moves the pointer to a fixed position chosen by the configured layout name, with LayoutA
        /// passed as the fallback. LayoutA and Debug share one position, LayoutB uses another, and
        /// any other name leaves the pointer untouched. Nothing happens without a print service or
        /// a printer name.
        /// </summary>
        private void OnOpenPrintDialog(object args)
        {
            IPrintService printService = ServiceManager.Instance.GetService<IPrintService>();
            if (printService != null)
            {
                if (!String.IsNullOrEmpty(PrinterName))
                {
                    printService.OpenPrintDialog(PrinterName);
                    String layOut = ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA");
                    if (String.Equals(layOut, "LayoutA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(960, 540);
                    }
                    if (String.Equals(layOut, "Debug", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(960, 540);
                    }
                    if (String.Equals(layOut, "LayoutB", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(680, 384);
                    }
                }
            }
        }
    }
}
