/*
 * Exposes at most one DICOM printer to the print module, and only while the DICOM print setting is
 * enabled, naming it from the configured SCP title plus "(DICOM)". GetPrintersWithDetail and
 * GetPrinters read the system settings through ServiceManager on each call, so a settings change
 * shows on the next call. GetPrintersWithDetail fills a listing printer with every PrintSize name
 * and the mapped orientations, while GetPrinter applies the color setting to the shared SCU and
 * wraps the printer the SCU returns.
 */
using System.Collections.Generic;
using System.Printing;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Dicom.Network.SCU;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.Dicom.Print
{
    /// <summary>
    /// DicomPrinterProvider
    /// </summary>
    public class DicomPrinterProvider : IPrinterProvider
    {
        ///<summary>
        ///constructor
        ///</summary>
        public DicomPrinterProvider(DicomPrintScu printScu)
        {
            ProviderName = DicomPrintConfiguration.ProviderID;
            // The SCU is kept and passed to every printer GetPrinter creates.
            PrintScu = printScu;
        }

        #region Implementation of IPrinterProvider

        ///<summary>
        /// Get the printer list that includes printer details.
        ///</summary>
        public IReadableList<IPrinter> GetPrintersWithDetail()
        {
            var printers = new NotificationList<IPrinter>();

            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            BoolParameter printEnabled= manager.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnablePrint);
            // When printing is disabled the returned list is empty, not null.
            if(printEnabled.Value)
            {
                StringParameter title = manager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrintSCPTitle);
                // E.g. a title of SCP1 gives the name "SCP1(DICOM)", the same form GetPrinters
                // returns.
                DicomPrinter dicomPrinter = new DicomPrinter(title.Value + "(" + DicomPrintConfiguration.ProviderID + ")");

                //filling size
                NotificationList<string> pageSize = new NotificationList<string>();
                // One entry per PrintSize member, in enum order, named by a copy of
                // DicomPrintConfiguration's table; both tables must stay identical so listed sizes
                // match what configurations store.
                foreach (PrintSize size in System.Enum.GetValues(typeof (PrintSize)))
                {
                    pageSize.Add(GetSizeDescription(size));
                }
                dicomPrinter.UpdateSupportedPageSizes(pageSize, null);

                //filling orienation
                NotificationList<PageOrientation> orienations=new NotificationList<PageOrientation>();
                foreach (PrintOrienation orienation in System.Enum.GetValues(typeof(PrintOrienation)))
                {
                    // Horizontal maps to Landscape and every other member to Portrait, so Portrait
                    // is added once per non-Horizontal member.
                    orienations.Add(GetOrienationDescription(orienation));
                }
                dicomPrinter.UpdateSupportedPageOrientations(orienations, null);


                printers.Add(dicomPrinter);
            }
            
            return printers;
        }

        /// <summary>
        /// Gets the size description.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns></returns>
        private string GetSizeDescription(PrintSize size)
        {
            switch (size)
            {
                case PrintSize.Size8Inx10In:
                    return "8INX10IN";
                case PrintSize.Size85Inx11In:
                    return "8.5INX11IN";
                case PrintSize.Size10Inx12In:
                    return "10INX12IN";
                case PrintSize.Size10Inx14In:
                    return "10INX14IN";
                case PrintSize.Size11Inx14In:
                    return "11INX14IN";
                case PrintSize.Size11Inx17In:
                    return "11INX17IN";
                case PrintSize.Size14Inx14In:
                    return "14INX14IN";
                case PrintSize.Size14Inx17In:
                    return "14INX17IN";
                case PrintSize.Size24Cmx24Cm:
                    return "24CMX24CM";
                case PrintSize.Size24Cmx30Cm:
                    return "24CMX30CM";
                case PrintSize.SizeA4:
                    return "A4";
                case PrintSize.SizeA3:
                    return "A3";
                default:
                    return "8INX10IN";
            }
        }
        ///<summary>
        /// Gets the orienation description.
        ///</summary>
        public PageOrientation GetOrienationDescription(PrintOrienation orienation)
        {
            // Public here, unlike the private copy in DicomPrintConfiguration, but with the same
            // Horizontal-to-Landscape rule.
            if (orienation == PrintOrienation.Horizontal)
            {
                return PageOrientation.Landscape;
            }
            return PageOrientation.Portrait;
        }

        public string ProviderName { get; private set; }

        /// <summary>
        /// Gets or sets the print scu.
        /// </summary>
        /// <value>The print scu.</value>
        public DicomPrintScu PrintScu { get; set; }

        ///<summary>
        /// Gets the printer list.
        ///</summary>
        public List<string> GetPrinters()
        {
            List<string> printers = new List<string>();

            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            BoolParameter printEnabled = manager.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.DICOMEnablePrint);
            if (printEnabled.Value)
            {
                StringParameter title = manager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrintSCPTitle);
                // Same enable check and name format as GetPrintersWithDetail, returned as plain
                // strings.
                printers.Add(title.Value + "(" + DicomPrintConfiguration.ProviderID + ")");
            }

            return printers;
        }

        ///<summary>
        /// Gets the default printer configuration.
        ///</summary>
        public PrintConfiguration GetDefaultConfiguration(string printerName)
        {
            // The printer name only fills PrinterName; the defaults are Horizontal, "8INX10IN" and
            // the DICOM provider.
            return new DicomPrintConfiguration(printerName);
        }

        ///<summary>
        /// Gets a printer object by specified printer name.
        ///</summary>
        public IPrinter GetPrinter(string printerName)
        {
            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            StringParameter colorType = manager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrinterColorType);
            // Color is assigned on the shared SCU before GetPrinter is called, and every
            // DicomPrinter holding this SCU sees the new value.
            PrintScu.Color = colorType.Value == "Color";

            Printer printer = PrintScu.GetPrinter();

            // Returns null when the SCU reports no printer.
            return printer != null ? new DicomPrinter(PrintScu,printer) : null;
        }
        #endregion
    }
}
