/*
 * Keeps a static registry of report archiving strategies, each carrying section flags and three
 * delegates that store a report to local disk, a USB drive or a printer. The static constructor
 * registers the Default strategy and then the Empty one, and callers pick an entry with GetStorage
 * by printer provider name and invoke its delegates. The base constructor points the delegates at
 * the private implementations here, and subclasses may replace or null them afterwards. The disk
 * and USB paths copy a FixedReportDocument's file, while the USB and printer paths report failures
 * through the message box service instead of throwing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.PrintModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.ArchiveModule.View.Reports
{
    /// <summary>
    /// 报告归档类
    /// 1.归档到当前机器的本地硬盘。
    /// 2.归档到USB存储设备
    /// 3.归档到打印机
    /// </summary>
    public abstract class ReportStorage
    {
        /// <summary>
        /// Shared by all instances and lookups, so the registration order decides which storage
        /// GetStorage returns when provider names repeat.
        /// </summary>
        private static readonly NotificationList<ReportStorage> ReportStorages = new NotificationList<ReportStorage>();

        public static IReadableList<ReportStorage> Storages
        {
            get { return ReportStorages; }
        }

        #region Common

        #region Public Properties

        public string Name { get; private set; }

        public string PrinterProviderName { get; protected set; }

        public string DefaultSectionName { get; protected set; }

        public bool SupportPatientInfo { get; protected set; }

        public bool SupportImageZone { get; protected set; }

        public bool SupportComment { get; protected set; }

        public bool SupportOBGraph { get; protected set; }

        public bool SupportWorksheet { get; protected set; }

        public string TemplateSectionName { get; protected set; }

        /// <summary>
        /// 实际归档到Hdd的方法
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Func<ReportDocument, ExamInfo, bool> StoreToHDD { get; protected set; }

        /// <summary>
        /// 实际归档到Usb的方法
        /// </summary>
        public Action<ReportDocument, ExamInfo, DriveInfo> StoreToUsb { get; protected set; }

        /// <summary>
        /// 实际归档到打印机的方法
        /// </summary>
        public Action<ReportDocument, IPrinterProvider, PrintConfiguration> StoreToPrinter { get; protected set; }
        #endregion

        #endregion

        #region Storage management

        /// <summary>
        /// This runs before any static member is first used, so Storages and GetStorage always see
        /// these two entries. GetStorage() with its default empty name returns the Empty storage,
        /// because Default sets its provider name to "Local".
        /// </summary>
        static ReportStorage()
        {
            //This is the default type
            RegisterStorage(new DefaultReportStorage());
            RegisterStorage(new EmptyReportStorage());
        }

        /// <summary>
        /// Every storage starts with an empty provider name and the built-in store delegates.
        /// Derived constructors run after this and may overwrite any of them, as EmptyReportStorage
        /// does when it sets StoreToPrinter to null.
        /// </summary>
        protected ReportStorage(string name)
        {
            this.Name = name;
            PrinterProviderName = string.Empty;
            StoreToPrinter = StoreToPrinterImpl;
            StoreToHDD = StoreToHDDImpl;
            StoreToUsb = StoreToUsbImpl;
        }


        #region Private Methods

        #region StoreFixedDocumentToPrinter

        /// <summary>
        /// The printer lookup, job creation and printing all run inside the message box service's
        /// modal action, within the audit scope opened here. Exceptions raised inside the action
        /// are logged and turned into a translated error box rather than rethrown to the caller.
        /// </summary>
        private void StoreToPrinterImpl(ReportDocument reportDocument, IPrinterProvider printerProvider, PrintConfiguration printConfiguration)
        {
            //使用using语句来定义一段审计日志(AuditTrial)，打印报告动作包含在审计日志内
            using (new AuditTrial("Print report action is triggerd, PrinterName is {0}", printConfiguration.PrinterName))
            {
                IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageBoxService.DoModalAction(() =>
                {
                    try
                    {
                        var printer = printerProvider.GetPrinter(printConfiguration.PrinterName);
                        // A missing printer is raised as NoPrinterException so that the catch
                        // below can show the specific no-printer text instead of the generic print
                        // failure.
                        if (printer == null)
                        {
                            throw new NoPrinterException(printConfiguration.PrinterName);
                        }
                        var job = printer.CreatePrintJob(printConfiguration);
                        job.PrintReport(reportDocument);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError("Print report document error:{0}", e.Message);
                        if (e is NoPrinterException)
                        {
                            ShowErrorMessage(TranslateHelper.Translate("NoPrinterWarningText"));
                        }
                        else
                        {
                            ShowErrorMessage(TranslateHelper.Translate("PrintFailed.Report"));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Does nothing when no message box service is registered.
        /// </summary>
        private void ShowErrorMessage(string message)
        {
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (messageBoxService != null)
            {
                messageBoxService.ShowMessageBox("Error", message);
            }
        }
        #endregion

        #region StoreToHDD

        /// <summary>
        /// 把报告文档归档到硬盘
        /// </summary>
        /// <param name="reportDocument">报告文档</param>
        /// <param name="exam">检查实体对象</param>
        private bool StoreToHDDImpl(ReportDocument reportDocument, ExamInfo exam)
        {
            // Only a temporary FixedReportDocument with a non-null exam is archived. Any other
            // document, or a missing exam, returns false without touching the disk.
            FixedReportDocument fixedReport = reportDocument as FixedReportDocument;
            //如果是临时文档，将之移动到相应的文件夹下,并且将其改为正式文档
            if (fixedReport != null && fixedReport.IsTemporary && exam != null)
            {
                ClipImage clipImage = exam.GetClipImage(ReportDocumentImageType.Instance.Id);
                string directory = Path.GetDirectoryName(clipImage.GetImageFilePathPattern());

                // The target directory comes from the clip image's file path pattern, and an empty
                // result stops here with false.
                if (string.IsNullOrEmpty(directory)) return false;

                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // The report file is written to the clip image's visual data path for reference
                // area A, using the report image type's file extension.
                string visualDataFileName = clipImage.GetVisualDataFilePath(ReferenceAreaEnum.A, ReportDocumentImageType.Instance.FileExtension);

                //Copy报告            
                AlsarenIO.CopyFile(fixedReport.FilePath, visualDataFileName);

                // When a snapshot is present, it becomes the clip image's preview images.
                if (fixedReport.SnapShot != null)
                {
                    clipImage.SavePreviewImages(fixedReport.SnapShot, true);
                }

                //计算报告文件的大小
                ClipImageFileOperator clipImageFileOperator = ServiceManager.Instance.GetService<IClipboardService>().ImageFileOperator;
                // Adds the length of each listed image file that exists on disk to the clip
                // image's current ImageSize. Listed paths that are missing are skipped.
                foreach (string file in clipImageFileOperator.GetAllImageFiles(clipImage))
                {
                    if (File.Exists(file))
                    {
                        clipImage.ImageSize += new FileInfo(file).Length;
                    }
                }
                return true;
            }

            return false;
        }
        #endregion

        #region StoreToUsb
        /// <summary>
        /// 把报告归档到USB移动存储设备
        /// </summary>
        /// <param name="reportDocument">报告文档</param>
        /// <param name="exam">检查实体对象</param>
        /// <param name="usbDrive">USB移动存储设备</param>
        /// <remarks>存储到U盘上的报告将以病人和检查日期来命名储存到U盘根目录下的相应文件夹中</remarks>
        private void StoreToUsbImpl(ReportDocument reportDocument, ExamInfo exam, DriveInfo usbDrive)
        {
            // If the drive, the document or the exam is missing, or the document is not a
            // FixedReportDocument, the method returns silently with nothing written.
            if (usbDrive == null || reportDocument == null || exam == null) return;

            FixedReportDocument fixedReport = reportDocument as FixedReportDocument;
            if (fixedReport != null)
            {
                IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                try
                {
                    // Keeps a 5% margin of the drive's free space. With 1,000,000 bytes free the
                    // limit is 950,000, so a 960,000-byte report is refused with an error box.
                    double availableSpace = usbDrive.AvailableFreeSpace * 0.95;
                    if (new FileInfo(fixedReport.FilePath).Length > availableSpace)
                    {
                        messageBoxService.ShowMessageBox("Error", "NotEnoughSpaceUsb");
                        return;
                    }

                    // The folder sits directly under the drive root, named by
                    // GetUsbReportDirectory from the patient.
                    var directory = Path.Combine(usbDrive.RootDirectory.FullName, GetUsbReportDirectory(exam.Patient));
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    //拷贝报告到USB设备。 根据电脑系统时区设置来命名时间
                    var dateTime = exam.ExamDate.ToLocalTime();
                    // The name uses the exam date converted to local time, with no zero padding.
                    // Two exams on the same day share a base name, so GetFilePath then picks the
                    // next numeric suffix instead of overwriting.
                    string fileName = string.Format("[Report]-[{0}-{1}-{2}].{3}", dateTime.Year,
                                                        dateTime.Month, dateTime.Day, "xps");
                    string filePath = GetFilePath(directory, fileName);
                    AlsarenIO.CopyFile(fixedReport.FilePath, filePath);

                    //wait the USB device idle,otherwise there will be a security alert
                    ServiceManager.Instance.GetService<IDeviceManager>().WaitForRemovalbeDriveIdle(usbDrive.Name, 100, 50);
                    messageBoxService.ShowMessageBox("SaveTo", filePath);
                }
                catch (Exception ex)
                {
                    // Any failure in the space check, folder creation, copy or idle wait lands
                    // here. It is logged twice, once with the full exception and once with only
                    // its message, before a single generic error box is shown.
                    Logger.WriteLineError("ReportStorage.StoreToUsb failed. {0}", ex);
                    messageBoxService.ShowMessageBox("Error", "NotEnoughSpaceOrUsbRemoved");
                    Logger.WriteLineError("Archive: ExportPatientReport. Exception message:{0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Produces "[name]-[id]-[pkey]", with the name first passed through
        /// PatientUtilities.GetValidPatientName.
        /// </summary>
        private string GetUsbReportDirectory(PatientInfo patientInfo)
        {
            // [病人拼音名字]-[病人ID]-[病人PKey]
            var directory = string.Format("[{0}]-[{1}]-[{2}]", PatientUtilities.GetValidPatientName(patientInfo.FullName), patientInfo.PatientId, patientInfo.Pkey);

            return directory;
        }
        #endregion

        #region Common
        /// <summary>
        /// 用于保存字符串的文件路径
        /// 如果已存在此文件  则在字符串后加1
        /// </summary>
        /// <param name="directory">文件目录</param>
        /// <param name="filePath">文件路径</param>
        /// <returns>返回文件保存路径</returns>
        private string GetFilePath(string directory, string filePath)
        {
            // A free plain name is returned unchanged; only a clash with an existing file triggers
            // the suffix search.
            string originalFilePath = Path.Combine(directory, filePath);
            if (File.Exists(originalFilePath))
            {
                var filename = Path.GetFileNameWithoutExtension(filePath);
                var extension = Path.GetExtension(filePath);
                if (directory != null && filename != null && extension != null)
                {
                    // Collects the numeric tails of files with the same extension whose path
                    // contains the base name followed by '-'. For the base "[Report]-[Y-M-D]", a
                    // file "[Report]-[Y-M-D]-2.xps" yields 2. The plain "[Report]-[Y-M-D].xps"
                    // lacks "[Report]-[Y-M-D]-" and is left out.
                    var matchFiles = Directory
                        .GetFiles(directory, string.Format("*{0}", extension))
                        .Where(p => p.IndexOf(filename + "-", StringComparison.Ordinal) > -1
                            && IsNumeric(GetFileNamePostfix(p)) > -1)
                        .Select(v => int.Parse(GetFileNamePostfix(v))).ToList();

                    // With no numbered copies the value is 0, so the first clash becomes "-1".
                    // With -2 and -4 present the next is "-5": the highest plus one, so gaps are
                    // not reused.
                    var matchNumber = matchFiles.Count == 0 ? 0 : matchFiles.Max();
                    return Path.Combine(directory, string.Format("{0}-{1}{2}", filename, matchNumber + 1, extension));
                }
            }

            return originalFilePath;
        }

        /// <summary>
        /// 判断字符串是否为数字类型
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns>若为数字则返回int数据 否则返回-1</returns>
        private int IsNumeric(string str)
        {
            // Returns the parsed value for an optionally signed digit string and -1 otherwise, so
            // callers test for values above -1.
            return str != null && Regex.IsMatch(str, @"^-?\d+$") ? int.Parse(str) : -1;
        }

        /// <summary>
        /// 获取文件名中最后一个'-'后面的部分
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>若存在返回该部分 否则返回空</returns>
        private string GetFileNamePostfix(string path)
        {
            var directory = Path.GetDirectoryName(path);
            var originalFileName = Path.GetFileNameWithoutExtension(path);
            if (directory != null && originalFileName != null)
            {
                // Takes the text after the last '-' in the file name without its extension.
                // "[Report]-[Y-M-D]-3" gives "3", "[Report]-[Y-M-D]" gives "D]", and a name with
                // no '-' gives an empty string.
                return originalFileName.Contains("-") ? originalFileName.Split(new[] { '-' }).Last() : string.Empty;
            }
            return string.Empty;
        }
        #endregion
        #endregion

        #endregion

        /// <summary>
        /// Allow external application to add new methods to process FixedReportDocument
        /// </summary>
        /// <param name="storage"></param>
        public static void RegisterStorage(ReportStorage storage)
        {
            // Appends without checking for duplicates, so an earlier entry with the same provider
            // name keeps winning in GetStorage.
            ReportStorages.Add(storage);
        }

        /// <summary>
        /// Matches PrinterProviderName exactly, case included, and returns null when no registered
        /// storage has that name.
        /// </summary>
        public static ReportStorage GetStorage(string printerProviderName = "")
        {
            return ReportStorages.FirstOrDefault(x => x.PrinterProviderName == printerProviderName);
        }


    }
}
