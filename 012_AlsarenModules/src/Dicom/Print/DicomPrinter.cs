/*
 * Represents a DICOM print destination: it turns a print configuration into a DicomPrintJob bound
 * to the print SCU and the SCU-reported printer, and reports the printer as changed when its color
 * mode differs from the system setting.
 */
using System.Printing;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Modules.PrintModule;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Dicom.Network.SCU;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.Dicom.Print
{
    ///<summary>
    ///DicomPrinter
    ///</summary>
    class DicomPrinter:PrinterBase
    {
        #region Fields

        private readonly Printer _printer;
        private readonly DicomPrintScu _printScu;
        #endregion

        ///<summary>
        ///construtor
        ///</summary>
        public DicomPrinter(DicomPrintScu printScu, Printer printer)
        {
            _printScu = printScu;
            PrinterName = printer.PrinterName;
            // Only the name comes from the printer argument; the stored Printer is fetched again
            // from the SCU.
            _printer = printScu.GetPrinter();
            Provider = DicomPrintConfiguration.ProviderID;
        }

        ///<summary>
        ///construtor
        ///</summary>
        public DicomPrinter(string printName)
        {
            // This form leaves the SCU and Printer fields null; the provider uses it for listing.
            PrinterName = printName;
            Provider = DicomPrintConfiguration.ProviderID;
        }

        ///<summary>
        /// Creates a print job.
        ///</summary>
        public override IPrintJob CreatePrintJob(PrintConfiguration configuration)
        {
            return new DicomPrintJob(_printScu, _printer, configuration);
        }
        
        ///<summary>
        ///is printer configurantion is changed
        ///</summary>
        protected override bool OnGetIsChanged()
        {
            ISystemSettingManager manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            StringParameter colorType= manager.Parameters.GetItem<StringParameter>(SysSettingParamKeys.DICOMPrinterColorType);
            var color = colorType.Value == "Color";

            // Only the exact text "Color" means color; e.g. setting "Color" with ColorPrinting
            // false reports a change.
            return _printer.ColorPrinting != color;
        }
    }
}
