/*
 * Report storage named "DICOM" that supports only the image zone and sets no HDD or USB storage.
 * Initialize registers an instance and records that registration.
 */
using Alsaren.Infrastructure;
using Alsaren.Modules.ArchiveModule.View.Reports;
using Alsaren.Modules.Dicom.Print;

namespace Alsaren.Modules.Dicom.View.ViewModels.Reports
{
    public class DicomReportStorage : ReportStorage
    {
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Protected, so callers outside subclasses obtain the storage only through Initialize.
        /// </summary>
        protected DicomReportStorage()
            : base("DICOM")
        {
            this.PrinterProviderName = "DICOM";
            this.DefaultSectionName = "ImageZone";
            this.SupportPatientInfo = false;
            this.SupportImageZone = true;
            this.SupportComment = false;
            this.SupportOBGraph = false;
            this.SupportWorksheet = false;
            this.TemplateSectionName = "DICOM";
            this.StoreToHDD = null;
            this.StoreToUsb = null;
        }

        /// <summary>
        /// Initialized becomes true only after RegisterStorage returns.
        /// </summary>
        public static void Initialize()
        {
            RegisterStorage(new DicomReportStorage());
            Initialized = true;
        }
    }
}
