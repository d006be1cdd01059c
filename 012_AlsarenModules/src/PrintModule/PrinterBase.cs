/*
 * Models local printers and the jobs that print to them. PrinterBase keeps the lists of supported
 * page sizes, paper types and orientations and picks a default from each list.
 * LocalPrinterProvider lists printer names from the device manager and hands out LocalPrinter
 * objects, and each LocalPrinter turns a PrintConfiguration into a LocalPrintJob. A job collects
 * bitmaps, checks that the printer is present and online, writes each bitmap to a temporary PNG
 * and queues PrintTask on the "Print" task manager, which sends the files to the remote print
 * service client. PrintReport takes the same path for a fixed report document, which it first
 * copies to a ".job" file. Failures are logged and shown as a translated warning box, marshalled
 * to the main dispatcher when they occur on the task thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Devices;
using Alsaren.Services.SystemServices;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.IO.RemotePrintService;

namespace Alsaren.Modules.PrintModule
{
    /// <summary>
    /// Shared state for a printer: the supported option lists, the default chosen from each list,
    /// and the current selections callers set. Subclasses supply job creation and the change flag.
    /// </summary>
    public abstract class PrinterBase : IPrinter
    {
        /// <summary>
        /// Notification lists, so observers of the read-only views below see Clear and AddRange as
        /// they happen.
        /// </summary>
        private readonly NotificationList<string> _supportedPageSizes;
        private readonly NotificationList<string> _supportedPageTypes;
        private readonly NotificationList<PageOrientation> _supportedPageOrientations;

        public IReadableList<string> SupportedPageSizes { get { return _supportedPageSizes; } }
        public IReadableList<string> SupportedPageTypes { get { return _supportedPageTypes; } }
        public IReadableList<PageOrientation> SupportedPageOrientations { get { return _supportedPageOrientations; } }
        /// <summary>
        /// The defaults are set only by the constructor and the Update methods and always come from
        /// the matching list (or are null/default when the list is empty). The current selections
        /// below are independent and are never checked against the lists.
        /// </summary>
        public string DefaultPrinterPaperSize { get; protected set; }
        public PageOrientation DefaultPageOrientation { get; protected set; }
        public string DefaultPaperType { get; protected set; }
        public string PrinterPaperSize { get; set; }
        public PageOrientation PageOrientations { get; set; }
        public string PaperType { get; set; }
        public string PrinterName { get; protected set; }
        public string Provider { get; protected set; }
        /// <summary>
        /// Evaluated on each read through the subclass hook; LocalPrinter always answers false.
        /// </summary>
        public bool IsChanged { get { return OnGetIsChanged(); } }

        /// <summary>
        /// Each list starts with one placeholder entry ("Default" or PageOrientation.Unknown), so
        /// every default has a value before any Update call.
        /// </summary>
        protected PrinterBase()
        {
            _supportedPageSizes = new NotificationList<string>();
            _supportedPageTypes = new NotificationList<string>();
            _supportedPageOrientations = new NotificationList<PageOrientation>();
            _supportedPageSizes.Add("Default");
            _supportedPageTypes.Add("Default");
            _supportedPageOrientations.Add(PageOrientation.Unknown);
            DefaultPrinterPaperSize = _supportedPageSizes.FirstOrDefault();
            DefaultPaperType = _supportedPageTypes.FirstOrDefault();
            DefaultPageOrientation = _supportedPageOrientations.FirstOrDefault();
            // The current size and type start empty rather than null. PageOrientations keeps the
            // enum's default value.
            PrinterPaperSize = string.Empty;
            PaperType = string.Empty;
        }

        /// <summary>
        /// Replaces the size list and picks the default. A requested default is used only if it is
        /// in the new list; otherwise the first entry is used. Example: sizes {"A4","Letter"} with
        /// requested "Legal" finds no match, so the default becomes "A4". An empty list leaves the
        /// default null.
        /// </summary>
        public void UpdateSupportedPageSizes(IEnumerable<string> supportedPageSizes, string defalutSupportedPageSize = null)
        {
            _supportedPageSizes.Clear();
            _supportedPageSizes.AddRange(supportedPageSizes);
            if (!string.IsNullOrEmpty(defalutSupportedPageSize))
            {
                // Exact, case-sensitive string match against the new list.
                DefaultPrinterPaperSize = _supportedPageSizes.FirstOrDefault(x => x == defalutSupportedPageSize);
                if (string.IsNullOrEmpty(DefaultPrinterPaperSize))
                {
                    DefaultPrinterPaperSize = _supportedPageSizes.FirstOrDefault();
                }
            }
            else
            {
                DefaultPrinterPaperSize = _supportedPageSizes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Replaces the paper type list. A requested type is used when present. The first entry is
        /// used when the lookup leaves DefaultPaperType null or empty.
        /// </summary>
        public void UpdateSupportedPageTypes(IEnumerable<string> supportedPageTypes, string defalutSupportedPageType = null)
        {
            _supportedPageTypes.Clear();
            _supportedPageTypes.AddRange(supportedPageTypes);
            if (!string.IsNullOrEmpty(defalutSupportedPageType))
                DefaultPaperType = _supportedPageTypes.FirstOrDefault(x => x == defalutSupportedPageType);
            if (string.IsNullOrEmpty(DefaultPaperType))
            {
                DefaultPaperType = _supportedPageTypes.FirstOrDefault();
            }
        }

        /// <summary>
        /// Replaces the orientation list. There is no fallback: a requested orientation missing
        /// from the list, or an empty list, yields default(PageOrientation) from FirstOrDefault
        /// rather than the first entry.
        /// </summary>
        public void UpdateSupportedPageOrientations(IEnumerable<PageOrientation> supportedPageOrientations, PageOrientation? defalutSupportedPageOrientation = null)
        {
            _supportedPageOrientations.Clear();
            _supportedPageOrientations.AddRange(supportedPageOrientations);

            DefaultPageOrientation = defalutSupportedPageOrientation != null
                                         ? _supportedPageOrientations.FirstOrDefault(x => x == defalutSupportedPageOrientation.Value)
                                         : _supportedPageOrientations.FirstOrDefault();
        }

        public abstract IPrintJob CreatePrintJob(PrintConfiguration configuration);

        protected abstract bool OnGetIsChanged();
    }

    /// <summary>
    /// Printer bound to one name and tagged with provider "Local". Its only job is LocalPrintJob.
    /// </summary>
    class LocalPrinter : PrinterBase
    {
        public LocalPrinter(string printerName)
        {
            PrinterName = printerName;
            Provider = "Local";
        }

        /// <summary>
        /// Copies every setting from the configuration into a new job. Assigning Format runs the
        /// job's setter, which recomputes the grid used by IsReady.
        /// </summary>
        public override IPrintJob CreatePrintJob(PrintConfiguration configuration)
        {
            return new LocalPrintJob(this) {
                                               Format = configuration.Format, 
                                               NumberOfCopies = configuration.NumberOfCopies, 
                                               IsDrawBackground = configuration.IsDrawBackground,
                                               PageSize = configuration.PageSize,
                                               PageOrientation = configuration.Orientation,
                                               PageType = configuration.PageType                                                                                           
                                           };
        }

        protected override bool OnGetIsChanged()
        {
            return false;
        }
    }

    /// <summary>
    /// Provider that lists installed printers by full name and creates LocalPrinter instances on
    /// request.
    /// </summary>
    class LocalPrinterProvider : IPrinterProvider
    {
        #region Implementation of IPrinterProvider

        public string ProviderName { get; private set; }

        public LocalPrinterProvider()
        {
            ProviderName = "Local";
        }

        public IReadableList<IPrinter> GetPrintersWithDetail()
        {
            throw new System.NotImplementedException();
        }
        
        /// <summary>
        /// Always includes local printers. Network printers are added when the "Network Printer"
        /// option under "Product-OptionalFeatures" reads "1" (the fallback is "0"). The result is
        /// an empty list when the device manager service or its printer list is null.
        /// </summary>
        public virtual List<string> GetPrinters()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null)
            {
                var printerType = PrinterType.Local;
                if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Network Printer", "0"))
                {
                    printerType |= PrinterType.Network;
                }

                IReadableList<Printer> printerArray = deviceManager.RetrievePrinters(printerType);
                return printerArray == null ? new List<string>() : printerArray.Select(printer => printer.FullName).ToList();
            }
            else
                return new List<string>();
        }

        /// <summary>
        /// Starting configuration for any printer: a single image per page and an Unknown
        /// orientation. All other settings keep PrintConfiguration's own defaults.
        /// </summary>
        public virtual PrintConfiguration GetDefaultConfiguration(string printerName)
        {
            return new PrintConfiguration(printerName) {
                                                           Format = PrintFormat.Images1X1,
                                                           Orientation = PageOrientation.Unknown,
                                                       };
        }

        #endregion

        public override string ToString()
        {
            return ProviderName;
        }

        #region Implementation of IPrinterProvider

        /// <summary>
        /// Builds a new printer object on each call, without checking that the name appears in
        /// GetPrinters.
        /// </summary>
        public IPrinter GetPrinter(string printerName)
        {
            return new LocalPrinter(printerName);
        }

        #endregion
    }

    /// <summary>
    /// One print request. Images are collected in memory, then handed off as files to a background
    /// task. The job holds no result; failures surface only as log lines and message boxes.
    /// </summary>
    class LocalPrintJob : IPrintJob
    {
        /// <summary>
        /// Argument bundle for a plain grid print. PrintTask recognises it by type from the task's
        /// Tag.
        /// </summary>
        private class ImagePrintConfigContent
        {
            public ImagePrintConfigContent(PrintFormat format, string[] imageList, string printName, PrintConfig printConfig)
            {
                Format = format;
                ImageList = imageList;
                PrintName = printName;
                PrintConfig = printConfig;
            }

            public string[] ImageList { get; private set; }

            public string PrintName { get; private set; }

            public PrintConfig PrintConfig { get; private set; }

            public PrintFormat Format { get; private set; }
        }

        /// <summary>
        /// Argument bundle for the three template formats. It also carries the header text from
        /// GenerateTemplateInfo.
        /// </summary>
        private class TemplatePrintConfigContent
        {
            public TemplatePrintConfigContent(PrintFormat format, string[] imageList, string printName, PrintConfig printConfig, TemplateInfo templateInfo)
            {
                Format = format;
                ImageList = imageList;
                PrintName = printName;
                PrintConfig = printConfig;
                TemplateInfo = templateInfo;
            }

            public string[] ImageList { get; private set; }

            public string PrintName { get; private set; }

            public PrintConfig PrintConfig { get; private set; }

            public PrintFormat Format { get; private set; }

            public TemplateInfo TemplateInfo { get; private set; }
        }

        /// <summary>
        /// Argument bundle for a report file already on disk, used by PrintReport.
        /// </summary>
        private class XpsPrintConfigContent
        {
            public XpsPrintConfigContent(string fileName, string printName, PrintConfig printConfig)
            {
                FileName = fileName;
                PrintName = printName;
                PrintConfig = printConfig;
            }

            public string FileName { get; private set; }

            public string PrintName { get; private set; }

            public PrintConfig PrintConfig { get; private set; }
        }

        private readonly LocalPrinter _printer;

        public int NumberOfCopies { get; set; }
        /// <summary>
        /// Setting the format also resets _columns and _rows, so IsReady tracks the current layout.
        /// </summary>
        public PrintFormat Format 
        {
            get { return _format; }
            set
            {
                _format = value;
                UpdateColumsAndRows();
            }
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
        public string PageType { get; set; }
        public string PageSize { get; set; }
        public PageOrientation PageOrientation { get; set; }
        public IReadableList<BitmapSource> Images { get { return _images; } }
        public int ImageCount { get { return _images.Count; } }

        /// <summary>
        /// Ready when there is at least one image and at least one image per grid cell. Example:
        /// Images2X3 maps to 3 columns by 2 rows, so 5 images are not enough and 6 are. Before any
        /// Format is set, the grid is 0 by 0, so a single image already counts as ready.
        /// </summary>
        public bool IsReady
        {
            get
            {
                if (_images.Count == 0) { return false; }
                return _images.Count >= (_columns * _rows);
            }
        }

        private readonly NotificationList<BitmapSource> _images = new NotificationList<BitmapSource>();
        private int _columns;
        private int _rows;
        private bool _isDrawBackground;
        private PrintFormat _format;
        /// <summary>
        /// Read once, when the job is constructed, from the "PrintService" section. It decides
        /// whether fault backtraces are logged.
        /// </summary>
        private readonly bool _logBackTrace = ResourceManager.GetValue<bool>("PrintService", "LogBackTrace", false);
        /// <summary>
        /// Both Print and PrintReport queue on this named task manager.
        /// </summary>
        private const string PrintTaskManagerName = "Print";

        public LocalPrintJob(LocalPrinter printer)
        {
            _printer = printer;
        }

        public void AddImage(BitmapSource image)
        {
            _images.Add(image);
        }

        public void Clear()
        {
            if (_images != null)
            {
                _images.Clear();
            }
        }

        /// <summary>
        /// Checks the printer, saves each image to a temporary PNG and empties the in-memory list.
        /// It then builds the template or plain-grid argument bundle and queues PrintTask. Any
        /// exception, including those thrown by CheckPrinter, is logged and shown as the generic
        /// print warning.
        /// </summary>
        public void Print()
        {
            try
            {                    
                // A false result already queued its own message when the printer is offline, so
                // this returns without a second report.
                if (!CheckPrinter())
                {
                    return;
                }

                var imageList = new List<string>();
                foreach (var image in Images)
                {
                    // GetTempFileName creates a unique empty file and returns its full path.
                    // SaveBitmapToFile then overwrites it, because it opens with FileMode.Create.
                    string tempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Path.GetTempFileName());
                    SaveBitmapToFile(tempFilePath, image);
                    imageList.Add(tempFilePath);
                }
                // The images are dropped once saved, before the task is queued, so the job can be
                // refilled even if printing later fails.
                if (_images != null)
                {
                    _images.Clear();
                }

                object taskArguments;
                // Only these three formats go to PrintTemplate with header info. Every other
                // format, including Images3X4 and Images3X5, goes to PrintImage through
                // FormatConvert.
                if (Format == PrintFormat.ImageOnlyA42X3 ||
                    Format == PrintFormat.ImageOnly6R2X3 || Format == PrintFormat.ImageOnlyS8R2X4)
                {
                    taskArguments = new TemplatePrintConfigContent(_format, imageList.ToArray(),
                                                                   _printer.PrinterName, new PrintConfig
                                                                                             {
                                                                                                 NumberOfCopies = NumberOfCopies,
                                                                                                 IsDrawBackground = IsDrawBackground,
                                                                                                 PageOrientation = PageOrientation,
                                                                                                 PageSize = PageSize,
                                                                                                 PaperType = PageType
                                                                                             },
                                                                    GenerateTemplateInfo());
                    
                }
                else
                {
                    taskArguments = new ImagePrintConfigContent(_format, imageList.ToArray(),
                                                                _printer.PrinterName, new PrintConfig
                                                                                          {
                                                                                              NumberOfCopies = NumberOfCopies,
                                                                                              IsDrawBackground = IsDrawBackground,
                                                                                              PageOrientation = PageOrientation,
                                                                                              PageSize = PageSize,
                                                                                              PaperType = PageType
                                                                                          });
                }

                // If no task manager is returned, nothing is queued and no error is shown.
                ITaskManager taskManager = TaskManagerFactory.Instance.GetTaskManager(PrintTaskManagerName,
                                                                                      ThreadPriority.Normal);
                if (taskManager != null)
                {
                    // The bundle passed here is what PrintTask reads back from taskProxy.Tag on
                    // the task thread.
                    taskManager.StartNewTaskProxy("Print images", PrintTask, null, taskArguments);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("PrintException : {0}", ex);
                ReportError(string.Empty);
            }
        }

        /// <summary>
        /// Runs on the print task thread. The Tag matches at most one bundle type, and that decides
        /// which service call is made. After the client is disposed, the task waits one second and
        /// then asks the print service to check this printer. Errors are marshalled to the main
        /// dispatcher, because the message box must not be raised from this thread.
        /// </summary>
        private void PrintTask(TaskProxy taskProxy)
        {            
            try
            {
                using (PrinteSeriviceClient printeSeriviceClient = new PrinteSeriviceClient())
                {
                    var c = taskProxy.Tag as ImagePrintConfigContent;
                    if (c != null)
                        printeSeriviceClient.PrintImage(c.ImageList, c.PrintName, FormatConvert(c.Format), c.PrintConfig);

                    var tc = taskProxy.Tag as TemplatePrintConfigContent;
                    if (tc != null)
                        printeSeriviceClient.PrintTemplate(tc.ImageList, tc.PrintName, TemplateFormatConvert(tc.Format),
                                                           tc.PrintConfig, tc.TemplateInfo);


                    var xpsC = taskProxy.Tag as XpsPrintConfigContent;
                    if (xpsC != null)
                        printeSeriviceClient.PrintXpsFile(xpsC.FileName, xpsC.PrintName, xpsC.PrintConfig);
                }
                System.Threading.Thread.Sleep(1000);
                var printService = ServiceManager.Instance.GetService<IPrintService>();
                if (printService != null)
                {
                        printService.CheckPrinter(_printer.PrinterName);
                }
            }
            catch (System.ServiceModel.FaultException<PrintServiceError> e)
            {
                var serviceError = e.Detail;
                Logger.WriteLineError("An exception is thrown,Message:{0}", serviceError.ErrorMessage);
                ServiceManager.MainDispatcher.BeginInvoke(new Action<string>(ReportError), string.Empty);

                //write back trac to log file
                if (_logBackTrace)
                    Logger.WriteLineError("Print service backtrace {0}", serviceError.BackTrace);
            }
            catch (Exception exception)
            {               
                ServiceManager.MainDispatcher.BeginInvoke(new Action<string>(ReportError), string.Empty);
                Logger.WriteLineError("PrintXpsFileTask failed.detail {0}", exception.Message);
            }
            
        }

        /// <summary>
        /// Prints a FixedReportDocument by copying its file to "&lt;path&gt;.job" and queuing that
        /// copy as an XPS print. Example: "report.xps" is sent as "report.xps.job". Any other
        /// document type throws InvalidDataException, which the outer catch logs and shows as the
        /// generic warning.
        /// </summary>
        public void PrintReport(ReportDocument reportDocument)
        {
            try
            {
                if (!CheckPrinter())
                {
                    return;
                }
                var fixReportDocument = reportDocument as FixedReportDocument;
                if (fixReportDocument != null)
                {
                    var jobFilePath = fixReportDocument.FilePath + ".job";
                    // A leftover job file is removed first, because File.Copy without overwrite
                    // throws when the destination exists.
                    DeleteFile(jobFilePath);

                    var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
                    // When the device manager is missing or the disk is full, the method returns
                    // without printing and without a message.
                    if (deviceManager != null && !deviceManager.IsDiskFull(fixReportDocument.FilePath, true))
                    {
                        // If the source file is missing, nothing is copied, but the task is still
                        // queued with the job path.
                        if (File.Exists(fixReportDocument.FilePath))
                        {
                            File.Copy(fixReportDocument.FilePath, jobFilePath);
                        }

                        try
                        {
                            var config = new XpsPrintConfigContent(jobFilePath, _printer.PrinterName, new PrintConfig
                                                                       {
                                                                           NumberOfCopies = NumberOfCopies,
                                                                           IsDrawBackground = IsDrawBackground,
                                                                           PageOrientation = PageOrientation,
                                                                           PageSize = PageSize,
                                                                           PaperType = PageType
                                                                       });
                            ITaskManager taskManager = TaskManagerFactory.Instance.GetTaskManager(PrintTaskManagerName, ThreadPriority.Normal);
                            if (taskManager != null)
                            {
                                taskManager.StartNewTaskProxy("Print xps file", PrintTask, null, config);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("LocalPrintJob print report failed. {0}", ex);
                            // Rethrown so the outer catch also reports it to the user. The error
                            // is therefore logged twice.
                            throw;
                        }
                    }
                }
                else
                {
                    throw new System.IO.InvalidDataException("ReportDocument is not FixedReportDocument");
                }                
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Print exception : {0}", ex);
                ReportError(string.Empty);
            }

        }

        /// <summary>
        /// Writes one HKLM value and returns true only when it actually wrote it. It returns false
        /// for a null value, a missing key, an unchanged value or any exception, which is logged.
        /// CheckPrinter uses the true results to decide on a spooler restart.
        /// </summary>
        private static bool UpdatePrinterRegisterSetting(string location, string subKeyName, object value, RegistryValueKind valueType)
        {
            if (value != null)
                try
                {
                    var key = Registry.LocalMachine.OpenSubKey(location,true);
                    if (key != null)
                    {
                        try
                        {
                            var oldValue = key.GetValue(subKeyName);
                            if (oldValue != null)
                            {
                                string[] ss;
                                byte[] bytes;
                                switch (valueType)
                                {
                                    // Multi-string values count as unchanged only when both are
                                    // string arrays of equal length with equal elements in order.
                                    case RegistryValueKind.MultiString:
                                        ss = oldValue as string[];
                                        var newstrings = value as string[];
                                        if (ss != null && newstrings != null && ss.Length == newstrings.Length)
                                        {
                                            var c = !ss.Where((t, i) => t != newstrings[i]).Any();
                                            if (c)
                                                return false;
                                        }
                                        break;
                                    // Binary values are compared byte by byte, and only when both
                                    // are byte arrays of the same length.
                                    case RegistryValueKind.Binary:
                                        bytes = oldValue as byte[];
                                        var newbytes = value as byte[];
                                        if (bytes != null && newbytes != null && bytes.Length == newbytes.Length)
                                        {
                                            var c = !bytes.Where((t, i) => t != newbytes[i]).Any();
                                            if (c)
                                                return false;
                                        }
                                        break;
                                    // Other kinds compare the stored value's ToString with the new
                                    // value only when the new value is a string. Example: a stored
                                    // DWORD 1 against the string "1" is equal and skipped, while a
                                    // non-string new value is always written.
                                    default:
                                        string s = oldValue.ToString();
                                        var val = value as string;
                                        if (val != null && s.Equals(val))
                                            return false;
                                        break;
                                }
                            }
                            key.SetValue(subKeyName, value, valueType);                           
                        }
                        finally
                        {
                            // Disposed in finally so the writable handle is released even when
                            // GetValue or SetValue throws. The outer catch still logs the error.
                            key.Dispose();
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Printer update registry failed {0}", ex);
                }
            return false;
        }

        /// <summary>
        /// Encodes the bitmap as a single PNG frame into memory first, then writes the whole buffer
        /// to disk with write-through and a 64 KiB buffer. FileMode.Create truncates any existing
        /// file.
        /// </summary>
        private static void SaveBitmapToFile(string filePath, BitmapSource source)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var ms = new System.IO.MemoryStream())
            {
                encoder.Save(ms);
                using (var file = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
                {
                    ms.WriteTo(file);
                }
            }
        }

        /// <summary>
        /// Clears attributes first so a read-only file can still be deleted. Failures are only
        /// logged, so callers carry on.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception when delete file {0},detail:{1}", filePath, ex);
            }
        }

        /// <summary>
        /// An empty message shows the translated "PrintException" text. Any other message is
        /// treated as a translation key, as CheckPrinter does with "PrinterOffline". Nothing is
        /// shown when no message box service is registered.
        /// </summary>
        private static void ReportError(string errorMessage)
        {
            var messageboxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (messageboxService != null)
            {
                if (string.IsNullOrEmpty(errorMessage))
                    messageboxService.ShowMessageBox("Warning", TranslateHelper.Translate("PrintException"), MessageBoxButtonEnum.Ok, true);
                else
                    messageboxService.ShowMessageBox("Warning", TranslateHelper.Translate(errorMessage), MessageBoxButtonEnum.Ok, true);
            }
        }

        /// <summary>
        /// Maps the nine grid formats one to one. Any other format falls back to Images1X1.
        /// </summary>
        private static ImageFormat FormatConvert(PrintFormat format)
        {
            switch (format)
            {
                case PrintFormat.Images1X1:
                    return ImageFormat.Images1X1;
                case PrintFormat.Images1X2:
                    return ImageFormat.Images1X2;
                case PrintFormat.Images1X3:
                    return ImageFormat.Images1X3;
                case PrintFormat.Images2X1:
                    return ImageFormat.Images2X1;
                case PrintFormat.Images2X2:
                    return ImageFormat.Images2X2;
                case PrintFormat.Images2X3:
                    return ImageFormat.Images2X3;
                case PrintFormat.Images3X1:
                    return ImageFormat.Images3X1;
                case PrintFormat.Images3X2:
                    return ImageFormat.Images3X2;
                case PrintFormat.Images3X3:
                    return ImageFormat.Images3X3;
                default:
                    return ImageFormat.Images1X1;
            }
        }

        /// <summary>
        /// Only the three template formats reach this from Print. Any other value maps to
        /// ImageOnlyA42X3.
        /// </summary>
        private static TemplateImageFormat TemplateFormatConvert(PrintFormat format)
        {
            switch (format)
            {
                case PrintFormat.ImageOnly6R2X3:
                    return TemplateImageFormat.ImageOnly6R2X3;
                case PrintFormat.ImageOnlyA42X3:
                    return TemplateImageFormat.ImageOnlyA42X3;
                case PrintFormat.ImageOnlyS8R2X4:
                    return TemplateImageFormat.ImageOnlyS8R2X4;
                default:
                    return TemplateImageFormat.ImageOnlyA42X3;
            }
        }

        /// <summary>
        /// Generate template info
        /// </summary>
        private static TemplateInfo GenerateTemplateInfo()
        {
            var templateInfo = new TemplateInfo();

            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // The hospital name is left unset when the "Hospitalname" parameter is absent.
            var parameter = systemSettingManager.Parameters.GetItem<Models.Base.Parameters.StringParameter>("Hospitalname");
            if (parameter != null)
            {
                templateInfo.HospitalName = parameter.Value;
            }

            var currentExam = ServiceManager.Instance.GetService<IRunningExam>();
            var exam = (currentExam == null) ? null : currentExam.CurrentExam;

            // Each header field is a translated label, a colon and the value. With no running
            // exam, the name, physician and operator values are empty and the date is the current
            // time.
            templateInfo.PatientName = string.Format("{0}:{1}", TranslateHelper.Translate("Name"), exam == null ? string.Empty : exam.Patient.FullName);

            var date = (exam == null ? DateTime.Now : exam.ExamDate);
            // The date is written as month-day-year with two-digit month and day and a four-digit
            // year.
            templateInfo.Date = string.Format("{0}:{1}", TranslateHelper.Translate("Date"), date.ToString("MM-dd-yyyy"));

            var referringPhysician = (exam == null ? string.Empty : exam.ReferringPhysician);
            templateInfo.ReferringPhysician = string.Format("{0}:{1}", TranslateHelper.Translate("ReferringPhysician"), referringPhysician);

            var Operator = ( exam == null ? string.Empty : exam.Operator);
            templateInfo.Operator = string.Format("{0}:{1}", TranslateHelper.Translate("Operator"), Operator);

            return templateInfo;
        }

        /// <summary>
        /// Returns true when the printer may be used, after applying any registry settings it
        /// requires. It throws when the job has no printer or the printer list comes back null. It
        /// returns false without a message when there is no device manager. The printer is matched
        /// by full name across local and network printers.
        /// </summary>
        private bool CheckPrinter()
        {
            if (_printer == null)
            {
                throw new Exception("Printer not initilized on pritejob");
            }
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (deviceManager != null)
            {
                const PrinterType printerType = PrinterType.Local | PrinterType.Network;
                var printerArray =
                    deviceManager.RetrievePrinters(printerType);
                if (printerArray == null)
                {
                    throw new Exception("Error when  retrieve printers");
                }

                var printer = printerArray.FirstOrDefault(x => x.FullName == _printer.PrinterName);

                // A printer missing from the list counts as offline. The "AllowOffLinePrinters"
                // setting under "FactoryDebug" skips this check.
                bool printerOnline = printer != null && printer.IsOnline;
                if (!ResourceManager.GetValue<bool>("FactoryDebug", "AllowOffLinePrinters", false) && !printerOnline)
                {
                    ServiceManager.MainDispatcher.BeginInvoke(new Action<string>(ReportError), "PrinterOffline");
                    return false;
                }


                if (printer != null && printer.PrinterAdditionalInformation != null)
                {
                    var printerAdditionalInformat = printer.PrinterAdditionalInformation;


                    if (printerAdditionalInformat.RegistryInfomation != null &&
                        printerAdditionalInformat.RegistryInfomation.Count > 0)
                    {
                        bool needReStartPrintSpoolerService = false;

                        foreach (var process in printerAdditionalInformat.RegistryInfomation)
                        {
                            // RegistryKeyName is a format string: {0} is replaced by the printer
                            // name to give the HKLM key path.
                            string location = string.Format(process.RegistryKeyName, _printer.PrinterName);

                            bool ret = UpdatePrinterRegisterSetting(location, process.SubKeyName, process.Value, process.ValueType);
                            if (ret)
                            {
                                needReStartPrintSpoolerService = true;
                            }
                        }

                        // The spooler is restarted at most once, and only when the printer asks
                        // for it and at least one registry value was actually written.
                        if ((printerAdditionalInformat.IsReStartSpoolerService) && needReStartPrintSpoolerService)
                        {
                            var printService = ServiceManager.Instance.GetService<IPrintService>();
                            printService.ReStartPrintSpoolerService();
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the grid from the format. For the Images formats, the first number is the rows and
        /// the second the columns: Images1X2 gives 2 columns and 1 row. The ImageOnly formats set
        /// the first number as columns: ImageOnlyS8R2X4 gives 2 columns and 4 rows. A format not
        /// listed here keeps the previous grid.
        /// </summary>
        private void UpdateColumsAndRows()
        {
            switch (_format)
            {
                case PrintFormat.Images1X1:
                    _columns = 1;
                    _rows = 1;
                    break;
                case PrintFormat.Images1X2:
                    _columns = 2;
                    _rows = 1;
                    break;
                case PrintFormat.Images2X1:
                    _columns = 1;
                    _rows = 2;
                    break;
                case PrintFormat.Images2X2:
                    _columns = 2;
                    _rows = 2;
                    break;
                case PrintFormat.Images1X3:
                    _columns = 3;
                    _rows = 1;
                    break;
                case PrintFormat.Images3X1:
                    _columns = 1;
                    _rows = 3;
                    break;
                case PrintFormat.Images2X3:
                    _columns = 3;
                    _rows = 2;
                    break;
                case PrintFormat.Images3X2:
                    _columns = 2;
                    _rows = 3;
                    break;
                case PrintFormat.Images3X3:
                    _columns = 3;
                    _rows = 3;
                    break;
                case PrintFormat.ImageOnlyA42X3:
                    _columns = 2;
                    _rows = 3;
                    break;
                case PrintFormat.ImageOnly6R2X3:
                    _columns = 2;
                    _rows = 3;
                    break;
                case PrintFormat.ImageOnlyS8R2X4:
                    _columns = 2;
                    _rows = 4;
                    break;
                case PrintFormat.Images3X4:
                    _columns = 4;
                    _rows = 3;
                    break;
                case PrintFormat.Images3X5:
                    _columns = 5;
                    _rows = 3;
                    break;
            }
        }
    }
}
