/*
 * Adapts the print module's IPrintJob contract to a DICOM print job. The constructor builds the
 * underlying job from a printer and a DicomPrintConfiguration, translating the module's format,
 * size and orientation, plus a system-setting medium type, into the DICOM library's enums. Added
 * images go both to a local list, which drives ImageCount and IsReady, and to the underlying job.
 * Print queues the job on the print task manager found through the DICOM service, where PrintTask
 * runs it inside an executor bounded by the SCU's print timeout and reports failure with a message
 * box on the main dispatcher. PrintReport instead prints synchronously on the caller's thread.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.MessageService;
using Alsaren.Utilities;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Dicom.Network.SCU;

namespace Alsaren.Modules.Dicom.Print
{
    internal class DicomPrintJob : IPrintJob
    {
        /// <summary>
        /// Mirrors the images handed to the underlying job through AddImage, and Clear empties both
        /// so they stay in step. Images added by PrintReport reach only the underlying job, not
        /// this list.
        /// </summary>
        private readonly NotificationList<BitmapSource> _images = new NotificationList<BitmapSource>();
        /// <summary>
        /// The library-side job that carries format, size, copies and images; Format and
        /// NumberOfCopies read and write it directly.
        /// </summary>
        private readonly Models.Dicom.Network.Scu.Print.PrintJobs.PrintJob _printJob;
        private readonly DicomPrintScu _printScu;
        private bool _isDrawBackground;

        /// <summary>
        /// Shared by all instances and filled on first use. The cached value is whatever the "as"
        /// cast yields, so if the DICOM service does not implement IDicomPrintingManager the field
        /// stays null and the lookup repeats on each access.
        /// </summary>
        private static IDicomPrintingManager _dicomPrintingManager;

        private static IDicomPrintingManager DicomPrintingManager
        {
            get
            {
                return _dicomPrintingManager ?? (_dicomPrintingManager = ServiceManager.Instance.GetService<IDicomService>() as IDicomPrintingManager);
            }
        }

        /// <summary>
        /// Reads back through ConvertBackFormat. A format that ConvertFormat does not map, for
        /// example PdfFile or ImageOnlyA42X3, is stored as Images1X1 and reads back as Images1X1.
        /// </summary>
        public PrintFormat Format
        {
            get { return ConvertBackFormat(_printJob.Format); }
            set { _printJob.Format = ConvertFormat(value); }
        }

        public bool IsDrawBackground
        {
            get { return _isDrawBackground; }
            set
            {
                if (_isDrawBackground == value) return;
                _isDrawBackground = value;
            }
        }

        public int ImageCount
        {
            get { return _images.Count; }
        }
        public IReadableList<BitmapSource> Images
        {
            get { return _images; }
        }

        /// <summary>
        /// Works out how many cells the current layout needs and reports whether at least that many
        /// images were added. The first number in a format's name is the column count and the
        /// second the row count: Images2X3 sets row 3 and col 2, so six images are needed, and
        /// Images3X5 needs 15. A format with no case keeps 1 by 1, so one image is enough.
        /// </summary>
        public bool IsReady
        {
            get
            {
                int row = 1;
                int col = 1;
                switch (Format)
                {
                    case PrintFormat.Images1X1:
                        row = 1;
                        col = 1;
                        break;
                    case PrintFormat.Images1X2:
                        row = 2;
                        col = 1;
                        break;
                    case PrintFormat.Images2X1:
                        row = 1;
                        col = 2;
                        break;
                    case PrintFormat.Images2X2:
                        row = 2;
                        col = 2;
                        break;
                    case PrintFormat.Images1X3:
                        row = 3;
                        col = 1;
                        break;
                    case PrintFormat.Images3X1:
                        row = 1;
                        col = 3;
                        break;
                    case PrintFormat.Images2X3:
                        row = 3;
                        col = 2;
                        break;
                    case PrintFormat.Images3X2:
                        row = 2;
                        col = 3;
                        break;
                    case PrintFormat.Images3X3:
                        row = 3;
                        col = 3;
                        break;
                    case PrintFormat.Images3X4:
                        row = 3;
                        col = 4;
                        break;
                    case PrintFormat.Images3X5:
                        row = 3;
                        col = 5;
                        break;
                }
                // Extra images do not make the job unready, because the test is at least, not
                // exactly.
                return _images.Count >= row * col;
            }
        }

        public int NumberOfCopies
        {
            get { return _printJob.NumberOfCopies; }
            set { _printJob.NumberOfCopies = value; }
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if configuration is not a
        /// DicomPrintConfiguration. NumberOfCopies comes from the base configuration, while layout,
        /// orientation and size come from the DICOM one.
        /// </summary>
        public DicomPrintJob(DicomPrintScu printScu, Printer printer, PrintConfiguration configuration)
        {
            _printScu = printScu;
            var dicomPrintConfiguration = (DicomPrintConfiguration)configuration;

            // The job comes from the printer, and every setting below is written onto it before
            // any image can be added.
            _printJob = printer.CreatePrintJob();
            _printJob.NumberOfCopies = configuration.NumberOfCopies;
            _printJob.Format = ConvertFormat(dicomPrintConfiguration.Format);
            _printJob.Orienation = ConvertOrienation(dicomPrintConfiguration.Orienation);
            _printJob.Size = ConvertSize(dicomPrintConfiguration.Size);

            var setting = ServiceManager.Instance.GetService<Services.SystemServices.ISystemSettingManager>();
            // The medium type stays "Paper" when the DICOMPrintMediumType parameter is absent or
            // is not a StringParameter.
            string mediumType = "Paper";
            var mediumTypeParameter = setting.Parameters.TryGetItem("DICOMPrintMediumType") as StringParameter;
            if (mediumTypeParameter != null)
            {
                mediumType = mediumTypeParameter.Value;
            }
            _printJob.MediumType = ConvertMeiumType(mediumType);
        }

        /// <summary>
        /// Empties the local list and the underlying job together, so ImageCount and IsReady match
        /// what would be printed.
        /// </summary>
        public void Clear()
        {
            if (_images != null)
            {
                _images.Clear();
            }
            if (_printJob != null)
            {
                _printJob.ClearImage();
            }
        }

        /// <summary>
        /// Adds to both lists in the same order: the local list feeds ImageCount and IsReady, and
        /// the underlying job receives the image that gets printed.
        /// </summary>
        public void AddImage(BitmapSource image)
        {
            _images.Add(image);
            _printJob.AddImage(image);
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the upper-case labels. Any other string,
        /// including the constructor's "Paper" fallback, reaches the default branch and maps to
        /// PAPER.
        /// </summary>
        private Models.Dicom.Network.Scu.Print.PrintJobs.MediumType ConvertMeiumType(string mediumType)
        {
            switch (mediumType)
            {
                case "PAPER":
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.PAPER;
                case "CLEAR_FILM":
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.CLEAR_FILM;
                case "BLUE_FILM":
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.BLUE_FILM;
                case "MAMMO_BLUE_FILM":
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.MAMMO_BLUE_FILM;
                case "MAMMO_CLEAR_FILM":
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.MAMMO_CLEAR_FILM;
                default:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.MediumType.PAPER;
            }
        }

        /// <summary>
        /// Maps each PrintSize member one to one; any value outside the enum falls back to S810.
        /// </summary>
        private Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize ConvertSize(PrintSize size)
        {
            switch (size)
            {
                case PrintSize.Size8Inx10In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S810;
                case PrintSize.Size85Inx11In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S8511;
                case PrintSize.Size10Inx12In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1012;
                case PrintSize.Size10Inx14In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1014;
                case PrintSize.Size11Inx14In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1114;
                case PrintSize.Size11Inx17In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1117;
                case PrintSize.Size14Inx14In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1414;
                case PrintSize.Size14Inx17In:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S1417;
                case PrintSize.Size24Cmx24Cm:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S2424;
                case PrintSize.Size24Cmx30Cm:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S2430;
                case PrintSize.SizeA4:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.A4;
                case PrintSize.SizeA3:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.A3;
                default:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperSize.S810;
            }
        }

        /// <summary>
        /// Only Horizontal maps to Horizontal; every other value, including an out-of-range cast,
        /// becomes Vertical.
        /// </summary>
        private Models.Dicom.Network.Scu.Print.PrintJobs.PaperOrienation ConvertOrienation(PrintOrienation orienation)
        {
            if (orienation == PrintOrienation.Horizontal)
                return Models.Dicom.Network.Scu.Print.PrintJobs.PaperOrienation.Horizontal;
            return Models.Dicom.Network.Scu.Print.PrintJobs.PaperOrienation.Vertical;
        }

        /// <summary>
        /// Covers eleven grid layouts, the same ones ConvertBackFormat maps back. PrintFormat
        /// values outside them, such as the template and file formats, become Images1X1 here, and
        /// any unmapped library format reads back as Images1X1.
        /// </summary>
        private Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat ConvertFormat(PrintFormat format)
        {
            switch (format)
            {
                case PrintFormat.Images1X1:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X1;
                case PrintFormat.Images1X2:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X2;
                case PrintFormat.Images2X1:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X1;
                case PrintFormat.Images2X2:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X2;
                case PrintFormat.Images1X3:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X3;
                case PrintFormat.Images3X1:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X1;
                case PrintFormat.Images2X3:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X3;
                case PrintFormat.Images3X2:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X2;
                case PrintFormat.Images3X3:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X3;
                case PrintFormat.Images3X4:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X4;
                case PrintFormat.Images3X5:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X5;
                default:
                    return Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X1;
            }
        }

        private PrintFormat ConvertBackFormat(Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat format)
        {
            switch (format)
            {
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X1:
                    return PrintFormat.Images1X1;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X2:
                    return PrintFormat.Images1X2;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X1:
                    return PrintFormat.Images2X1;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X2:
                    return PrintFormat.Images2X2;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images1X3:
                    return PrintFormat.Images1X3;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X1:
                    return PrintFormat.Images3X1;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images2X3:
                    return PrintFormat.Images2X3;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X2:
                    return PrintFormat.Images3X2;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X3:
                    return PrintFormat.Images3X3;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X4:
                    return PrintFormat.Images3X4;
                case Models.Dicom.Network.Scu.Print.PrintJobs.PaperFormat.Images3X5:
                    return PrintFormat.Images3X5;
                default:
                    return PrintFormat.Images1X1;
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued, so printing and any error message happen later on
        /// the task. The job and SCU travel in a PrintContext, which PrintTask reads back from the
        /// task proxy's Tag.
        /// </summary>
        public void Print()
        {
            var printContext = new PrintContext(_printJob, _printScu);
            DicomPrintingManager.PrintTaskManager.StartNewTaskProxy("DicomPrint", PrintTask, null, printContext);
        }

        /// <summary>
        /// Runs on the task started by Print. The print call is wrapped in a DicomScuExecutor whose
        /// ExecuteAction is given the SCU's PrintTimeout, and the executor is registered with the
        /// printing manager only while it runs.
        /// </summary>
        private void PrintTask(UtilityService.TaskProxy taskProxy)
        {
            var printContext = (PrintContext)taskProxy.Tag;
            if (printContext != null)
            {
                // The lambda captures success, so a failure inside the print action and a failure
                // in the executor both clear the same flag.
                bool success = true;
                var printExecutor = new DicomScuExecutor(_printScu, "DicomPrintJob.Print", () =>
                {
                    // Errors thrown by the print call itself are logged here and do not reach the
                    // outer catch.
                    try
                    {
                        printContext.PrintJob.Print();
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        Logger.WriteLineError("DicomPrintJob.Print error:{0}", ex.Message);
                    }
                });
                try
                {
                    // Registration comes before ExecuteAction and removal sits in finally. The
                    // manager therefore holds the executor only for the length of the run, whether
                    // it ends normally or by exception.
                    if (DicomPrintingManager != null)
                    {
                        DicomPrintingManager.AddPrintExecutor(printExecutor);
                    }
                    printExecutor.ExecuteAction(printContext.PrintScu.PrintTimeout);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(ex.Message);
                    success = false;
                }
                finally
                {
                    if (DicomPrintingManager != null)
                    {
                        DicomPrintingManager.RemovePrintExecutor(printExecutor);
                    }
                }

                // BeginInvoke posts the message box to the main dispatcher without waiting, so the
                // task thread finishes while the dialog is shown.
                if (!success)
                {
                    ServiceManager.MainDispatcher.BeginInvoke(new Action(() =>
                    {
                        IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                        if (messageBoxService != null)
                        {
                            messageBoxService.ShowMessageBox("Error", TranslateHelper.Translate("PrintException"));
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Unlike Print, this prints synchronously on the caller's thread, without the task
        /// manager, executor or timeout, and lets errors propagate. An empty report throws
        /// InvalidDataException before anything reaches the job.
        /// </summary>
        public void PrintReport(ReportDocument reportDocument)
        {
            if (reportDocument.Images.Count == 0)
            {
                Logger.WriteLineError("DicomPrintJob print report failed. No image.");
                throw new InvalidDataException("No image in report document.");
            }

            try
            {
                UpdateReportImages(reportDocument);
                _printJob.Print();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("DicomPrintJob print report failed. {0}.", ex.Message);
                // The bare throw rethrows the original exception with its stack trace after
                // logging.
                throw;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the loop on the main dispatcher at Background priority and blocks
        /// until it finishes, so the Print call in PrintReport starts only once every image is
        /// added. Images are appended to whatever the job already holds and bypass _images, so
        /// ImageCount does not count them.
        /// </summary>
        private void UpdateReportImages(ReportDocument reportDocument)
        {
            ServiceManager.MainDispatcher.Invoke(new Action(() =>
            {
                foreach (BitmapSource item in reportDocument.Images)
                {
                    _printJob.AddImage(item);
                }
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Immutable pair of the job and its SCU, carried as the task's tag from Print to
        /// PrintTask.
        /// </summary>
        class PrintContext
        {
            public Models.Dicom.Network.Scu.Print.PrintJobs.PrintJob PrintJob { get; private set; }
            public DicomPrintScu PrintScu { get; private set; }

            public PrintContext(Models.Dicom.Network.Scu.Print.PrintJobs.PrintJob printJob, DicomPrintScu printScu)
            {
                PrintJob = printJob;
                PrintScu = printScu;
            }
        }
    }
}
