/*
 * Drives a maintenance dialog that toggles three system flags, wipes user data and databases,
 * exports user data, test data and factory presets to a USB drive, saves monitor backlight
 * defaults and starts test tools. The constructor copies the flags from ISystemSettingManager
 * parameters into bindable properties and wires each ButtonCommand to a private handler. The flags
 * are written back only in OnClosed, which then asks to restart the application. Export handlers
 * find a USB volume, prompt before replacing an existing export folder, and copy through the
 * recursive helpers CopyDirectory or WriteSourceFiles. The wipe handler deletes folders through
 * DeleteDirectory and then restarts, and handlers report their outcome through ShowMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.UtilityService;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.FTP;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.BacklightConfig;
using Alsaren.Services.StorageVolumeService.Enums;
using Alsaren.Services.StorageVolumeService.Utilities;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule
{
    /// <summary>
    /// Modal view model whose Cancel command is relabelled "Back"; closing the dialog, not a
    /// separate save command, is what commits the edited flags.
    /// </summary>
    public class ResetWindowViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Working copies of the three flags, bound to the view; they may differ from the stored
        /// parameters while the dialog is open and are compared against them in OnClosed.
        /// </summary>
        private bool _imageMaintainMode;
        private bool _paramsPresetMode;
        private bool _isTendRunMode;

        private readonly ISystemSettingManager _systemSettingManager;
        /// <summary>
        /// Paths are resolved once at construction. The user-defined, image and report folders are
        /// both exported by OnExportTestData and deleted by OnDeleteTestData; the ExportMedias.ini
        /// file, dump, upload and RF buffer paths are only deleted.
        /// </summary>
        private readonly string _userdefinedPath = ServiceManager.UserDefinedPath;
        private readonly string _exportMediasFilePath = Path.Combine(ServiceManager.UserDefinedPath, "ExportMedias.ini");
        private readonly string _dumpFilesPath = ResourceManager.GetValue("PathManager", "DumpRepository", "c:\\DumpFiles");
        private readonly string _reportsPath = ResourceManager.GetValue("PathManager", "ReportRepository", "d:\\ReportRepository");
        private readonly string _uploadPath = ResourceManager.GetValue("PathManager", "UploadRepository", "d:\\UploadRepository");
        private readonly string _ultrasoundImagesPath = ResourceManager.GetValue("PathManager", "ImageRepository", "d:\\UltrasoundImages");
        private readonly string _rfFrameBufferPath = ResourceManager.GetValue("RFFrameBuffer", "RfDataRootPath", "D:\\RFFrameBuffer2");

        /// <summary>
        /// Receives database backups made during test-data export; OnDeleteTestData removes it, and
        /// CopyDirectory copies only its newest file to USB.
        /// </summary>
        private const string DbBackupFolder = "D:\\PatientDatabaseBackup";
        /// <summary>
        /// Texts shown through ShowMessage; each failure text is followed by a space and the
        /// exception message.
        /// </summary>
        private const string ClearTestDataFailed = "Clear user data failed!";
        private const string ClearTestDataSuccess = "Clear all user data successfully!";
        private const string DelTestDataConfirmation = "It will delete all(including database) user data and then restart application. Do you confirm to continue?";
        private const string DriverNotReady = "Usb is not ready!";
        private const string ExpFactDataFailed = "Factory parameters preset export failed!";
        private const string ExpFactDataSuccess = "Factory parameters preset export successfully!";
        private const string ExpTestDataFailed = "Data export failed!";
        private const string ExpTestDataSuccess = "Data export successfully!";
        /// <summary>
        /// Folder names on the USB root, some used as prefixes with a suffix such as
        /// "TestDataExported.&lt;yyyyMMdd_HHmmss&gt;". FactoryDataExportedFolder and
        /// UserDataExportedFolder also serve as the names of two ButtonCommands.
        /// </summary>
        private const string FactoryDataExportedFolder = "FactoryDataExported";
        private const string FactoryExportedFolder = "FacotryParamsPresetExported";
        private const string UserDataExpFailed = "Userdefine data export failed!";
        private const string UserDataExportedFolder = "UserDataExported";
        private const string UserDataExpSuccess = "Userdefine data export successfully!";
        private const string UserDefinedExportedFolder = "TestDataExported";
        private const string FactoryPresetsIsEmpty = "There is no facotry presets!";

        public ResetWindowViewModel()
        {
            _systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            // These three flags are read with GetItem, and their Value is used at once, so a
            // missing parameter fails construction; OnClosed instead tolerates a missing
            // TendRunMode through TryGetItem.
            ParamsPresetMode = _systemSettingManager.Parameters.GetItem<BoolParameter>("ParamsPresetMode").Value;
            ImageMaintainMode = _systemSettingManager.Parameters.GetItem<BoolParameter>("ImageMaintainMode").Value;
            IsTendRunMode = _systemSettingManager.Parameters.GetItem<BoolParameter>("TendRunMode").Value;

            VideoOutputSizes = _systemSettingManager.Parameters.GetItem<StringParameter>("S-VideoOutputSize");
            // Builds display names index for index with the enum values of S-VideoOutputSize:
            // "800x600" is shown as "VGA" and every other value as "S-Video". For values
            // {"720x576", "800x600"} the result is {"S-Video", "VGA"}.
            var videoOutputSizecValues = ((EnumMeta)VideoOutputSizes.Meta).Values;
            VideoOutputSizesMeta = new string[videoOutputSizecValues.Length];
            for (var i = 0; i < videoOutputSizecValues.Length; i++)
            {
                var item = videoOutputSizecValues[i];
                var name = "S-Video";
                switch (item)
                {
                    case "800x600":
                        name = "VGA";
                        break;
                }
                VideoOutputSizesMeta[i] = name;
            }

            DeleteAllTestData = new ButtonCommand("DeleteAllTestData", OnDeleteTestData)
                {
                    Description = "Delete user data AND temp database"
                };

            ExportUserDefined = new ButtonCommand("ExportUserDefined", OnExportTestData)
                {
                    Description =
                        "Export user data AND backup temp database To USB (named by date)"
                };

            // Only this command gets a third argument, a can-execute check that depends on monitor
            // backlight support.
            SaveMonitorDefaultBacklightCommand = new ButtonCommand("SaveMonitorDefaultBacklightCommand", OnSaveMonitorDefaultBacklightCommandExecute, OnSaveMonitorDefaultBacklightCommandCanExecute)
                {
                    Description = "Save monitor's backlight as default"
                };
            
            ExportFactoryPresetByDate = new ButtonCommand("ExportFactory", OnExportFactoryPresetByDate)
                {
                    Description = "Export Factory Preset To USB (named by date)"
                };

            ExportFactoryPresetByChannel = new ButtonCommand(FactoryDataExportedFolder, OnExportFactoryPresetByChannel) { Description = "Export factory preset To USB (named by #Channel)" };
            UserDataExported = new ButtonCommand(UserDataExportedFolder, OnUserDataExported)
                {
                    Description = "Export userdefine data To USB"
                };

            PerformanceTest = new ButtonCommand("PerformanceTest", OnPerformanceTest) { Description = "Run Performance Test" };
            AutoTest = new ButtonCommand("RandomTest", OnAutoTest) { Description = "Open Auto Test UI" };
            // Cancel comes from ModalUiViewModel; only its description is changed here.
            Cancel.Description = "Back";
        }

        public ButtonCommand DeleteAllTestData { get; private set; }
        public ButtonCommand SaveMonitorDefaultBacklightCommand { get; private set; }
        public ButtonCommand ExportFactoryPresetByDate { get; private set; }
        public ButtonCommand ExportUserDefined { get; private set; }
        public ButtonCommand ExportFactoryPresetByChannel { get; private set; }

        /// <summary>
        /// Writes each changed flag into its parameter and, if any changed, asks whether to
        /// restart. On Ok the parameters are saved and the application is shut down and a script is
        /// run. On Cancel each changed parameter is negated, which restores its old value because a
        /// changed bool can only have been inverted, and the view model property is set back to
        /// match it.
        /// </summary>
        protected override void OnClosed()
        {
            bool imageMaintainChanged = false;
            bool presetParamsChanged = false;
            bool isTendRunModeChanged = false;

            var imageMaintainModeParam = _systemSettingManager.Parameters.GetItem<BoolParameter>("ImageMaintainMode");
            if (imageMaintainModeParam.Value != ImageMaintainMode)
            {
                imageMaintainModeParam.Value = ImageMaintainMode;
                imageMaintainChanged = true;
            }

            var presetParamsMode = _systemSettingManager.Parameters.GetItem<BoolParameter>("ParamsPresetMode");
            if (presetParamsMode.Value != ParamsPresetMode)
            {
                presetParamsMode.Value = ParamsPresetMode;
                presetParamsChanged = true;
            }
            // TendRunMode is fetched with TryGetItem and a type test, so a missing or non-bool
            // parameter is simply skipped rather than failing the close.
            var isTendRunModeParam = _systemSettingManager.Parameters.TryGetItem("TendRunMode") as BoolParameter;
            if (isTendRunModeParam != null && isTendRunModeParam.Value != IsTendRunMode)
            {
                isTendRunModeParam.Value = IsTendRunMode;
                isTendRunModeChanged = true;
            }

            if (imageMaintainChanged || presetParamsChanged || isTendRunModeChanged)
            {
                var srv = ServiceManager.Instance.GetService<IMessageBoxService>();
                // The "_old" suffix is added when there is no host manager or it reports it cannot
                // restart; with a host manager the same CanRestartSoftware test later picks
                // RestartApp.vbs over ShutDown.vbs.
                var messageKey = "RestartAppConfirmInfo";
                var hostMgr = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
                if (hostMgr == null || !hostMgr.CanRestartSoftware)
                {
                    messageKey += "_old";
                }
                var result = srv.ShowMessageBox("Warning", messageKey, MessageBoxButtonEnum.OkCancel);
                if (result == MessageBoxResultExtend.Ok)
                {
                    // Parameter values were already changed above; saving happens only here after
                    // Ok, which is why the Cancel branch must undo them.
                    _systemSettingManager.SaveModifiedParameters();
                    if (hostMgr != null)
                    {
                        // Order is: IHormManager call if that service exists, shutdown request,
                        // then the script. With no host manager the settings are saved but nothing
                        // shuts down or restarts; only an error is logged.
                        var hormMgr = ServiceManager.Instance.GetService<IHormManager>();
                        if (hormMgr != null)
                            hormMgr.CommitanddisalbeIF();
                        Application.Current.Shutdown();
                        hostMgr.RunScript(hostMgr.CanRestartSoftware ? "RestartApp.vbs" : "ShutDown.vbs");
                    }
                    else
                    {
                        Logger.WriteLineError("There is no RestartOs command .");
                    }
                }
                else
                {
                    if (imageMaintainChanged)
                    {
                        imageMaintainModeParam.Value = !imageMaintainModeParam.Value;
                        ImageMaintainMode = imageMaintainModeParam.Value;
                    }
                    if (presetParamsChanged)
                    {
                        presetParamsMode.Value = !presetParamsMode.Value;
                        ParamsPresetMode = presetParamsMode.Value;
                    }
                    if (isTendRunModeChanged)
                    {
                        isTendRunModeParam.Value = !isTendRunModeParam.Value;
                        IsTendRunMode = isTendRunModeParam.Value;
                    }
                }
            }

            base.OnClosed();
        }

        /// <summary>
        /// Setters raise change notification only when the value actually changes.
        /// </summary>
        public bool ImageMaintainMode
        {
            get { return _imageMaintainMode; }
            set
            {
                if (_imageMaintainMode != value)
                {
                    _imageMaintainMode = value;
                    RaisePropertyChanged(() => ImageMaintainMode);
                }
            }
        }

        public bool IsTendRunMode
        {
            get { return _isTendRunMode; }
            set
            {
                if (_isTendRunMode != value)
                {
                    _isTendRunMode = value;
                    RaisePropertyChanged(() => IsTendRunMode);
                }
            }
        }

        public bool ParamsPresetMode
        {
            get { return _paramsPresetMode; }
            set
            {
                if (_paramsPresetMode != value)
                {
                    _paramsPresetMode = value;
                    RaisePropertyChanged(() => ParamsPresetMode);
                }
            }
        }

        public ButtonCommand PerformanceTest { get; private set; }

        public ButtonCommand AutoTest { get; private set; }
        /// <summary>
        /// Each access queries IDeviceManager anew and yields null when that service is missing;
        /// callers read it several times per command, so each read is a separate query.
        /// </summary>
        private IReadableList<DriveInfo> UsbDrivers
        {
            get
            {
                var srv = ServiceManager.Instance.GetService<IDeviceManager>();
                return srv == null ? null : srv.RetrieveStorageVolumes(StorageVolumeType.USB);
            }
        }
        public ButtonCommand UserDataExported { get; private set; }

        public StringParameter VideoOutputSizes { get; private set; }

        public string[] VideoOutputSizesMeta { get; private set; }

        /// <summary>
        /// Shows a modal box titled "Tip" and returns the pressed button so callers can test for
        /// Ok; the button set defaults to Ok alone.
        /// </summary>
        private MessageBoxResultExtend ShowMessage(string message, MessageBoxButtonEnum button = MessageBoxButtonEnum.Ok)
        {
            var srv = ServiceManager.Instance.GetService<IMessageBoxService>();
            return srv.ShowMessageBox("Tip", message, button);
        }

        /// <summary>
        /// For the primary and secondary monitor, copies the current backlight into the default
        /// both on the MonitorInfo and in the MonitorBacklightHelper entry under the same key,
        /// saves the helper once after the loop and shows one summary line per monitor. Example:
        /// primary supports backlight and secondary is null, so the message lists the primary
        /// default plus "Monitor:SecondaryMonitor not found or not support Backlight!", and the
        /// secondary line is also logged as an error.
        /// </summary>
        private void OnSaveMonitorDefaultBacklightCommandExecute(object arg)
        {
            var monitorSettingsService = ServiceManager.Instance.GetService<IMonitorSettingsService>();
            if (monitorSettingsService != null)
            {
                var monitorList = new Dictionary<string, MonitorInfo>()
                {
                    {"PrimaryMonitor", MonitorConfiguration.PrimaryMonitor},
                    {"SecondaryMonitor", MonitorConfiguration.SecondaryMonitor},
                };
                string message = "Set Monitors Default Backlight:";
                foreach (var keyValue in monitorList)
                {
                    var info = keyValue.Value;
                    if (info != null && info.IsSupportBacklight)
                    {
                        info.BackLightValue.DefaultValue = info.BackLightValue.CurrentValue;
                        // The helper entry gets both its default and current values set to the
                        // monitor's current backlight, so the stored pair matches.
                        MonitorBacklightHelper.Instance[keyValue.Key].DefaultValue = info.BackLightValue.CurrentValue;
                        MonitorBacklightHelper.Instance[keyValue.Key].CurrentValue = info.BackLightValue.CurrentValue;
                        message += string.Format("\n\t Monitor:{0},DefaultValue:{1}", keyValue.Key, info.BackLightValue.CurrentValue);
                    }
                    else
                    {
                        string info2;
                        if (info == null || !info.IsSupportBacklight)
                        {
                            info2 = string.Format("Monitor:{0} not found or not support Backlight!", keyValue.Key);
                        }
                        else
                        {
                            info2 = string.Format("Monitor:{0}, Failed SetDefaultBacklight to {1}!", keyValue.Key, info.BackLightValue.CurrentValue);
                        }
                        message += string.Format("\n\t {0}", info2);
                        Logger.WriteLineError("Set DefaultBacklight Failed! caused by:{0} ", info2);
                    }
                    
                }
                MonitorBacklightHelper.Instance.Save();
                ShowMessage(message);
            }
        }

        /// <summary>
        /// True when at least one of the two monitors exists and supports backlight.
        /// </summary>
        private bool OnSaveMonitorDefaultBacklightCommandCanExecute(object arg)
        {
            if ((MonitorConfiguration.PrimaryMonitor != null && MonitorConfiguration.PrimaryMonitor.IsSupportBacklight)
                || (MonitorConfiguration.SecondaryMonitor != null && MonitorConfiguration.SecondaryMonitor.IsSupportBacklight))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the running exam through the patient manager, passing false, or clears the current
        /// patient when there is no exam; it runs first in the wipe, before any data is deleted.
        /// </summary>
        private static void OnEndExam()
        {
            var runningExam = ServiceManager.Instance.GetService<IRunningExam>();
            var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
            if (runningExam.CurrentExam != null)
            {
                patientManager.EndExam(runningExam.CurrentExam, false);
            }
            else
            {
                runningExam.CurrentPatient = null;
            }
        }

        /// <summary>
        ///     将源文件夹及其文件、子目录删除。
        /// </summary>
        /// <param name="targetDir">要删除的文件夹。</param>
        private static void DeleteDirectory(string targetDir)
        {
            var files = Directory.GetFiles(targetDir);
            var dirs = Directory.GetDirectories(targetDir);
            foreach (var iFile in files)
            {
                // Clearing attributes first lets File.Delete remove read-only files, which it
                // would otherwise reject with an exception.
                File.SetAttributes(iFile, FileAttributes.Normal);
                File.Delete(iFile);
            }
            foreach (var item in dirs)
            {
                DeleteDirectory(item);
            }
            // Files and subfolders are already gone, so a non-recursive delete is enough; it
            // throws if the folder is not empty.
            Directory.Delete(targetDir, false);
        }

        /// <summary>
        /// After confirmation, ends the exam and deletes user folders, backups, logs, uploads and
        /// databases in that order, then restarts. An exception stops the remaining steps;
        /// everything already deleted stays deleted, the failure is shown and no restart happens.
        /// </summary>
        private void OnDeleteTestData(object arg)
        {
            if (ShowMessage(DelTestDataConfirmation, MessageBoxButtonEnum.OkCancel) != MessageBoxResultExtend.Ok)
                return;

            try
            {
                OnEndExam();
                // Every target is checked for existence first, so a missing file or folder is
                // skipped instead of throwing.
                if (File.Exists(_exportMediasFilePath))
                    File.Delete(_exportMediasFilePath);

                if (Directory.Exists(_userdefinedPath))
                    DeleteDirectory(_userdefinedPath);

                if (Directory.Exists(_ultrasoundImagesPath))
                    DeleteDirectory(_ultrasoundImagesPath);

                if (Directory.Exists(_dumpFilesPath))
                    DeleteDirectory(_dumpFilesPath);
                if (Directory.Exists(_reportsPath))
                    DeleteDirectory(_reportsPath);

                if (Directory.Exists(DbBackupFolder))
                    DeleteDirectory(DbBackupFolder);

                // The setting is semicolon separated and only its first field, the folder, is used
                // here. "D:\AutoBackup; 12; 1;" splits, with empty entries removed, into
                // "D:\AutoBackup", " 12" and " 1"; any other count falls back to that default, so
                // data[0] always exists. Fields are not trimmed.
                var autoBackupInfo = ResourceManager.GetValue<string>("Functions", "DatabaseAutoBackup", "D:\\AutoBackup; 12; 1;");
                var data = autoBackupInfo.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (data.Length != 3)
                {
                    data = "D:\\AutoBackup; 12; 1;".Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                var autoBackupFolder = data[0];
                if (Directory.Exists(autoBackupFolder))
                    DeleteDirectory(autoBackupFolder);

                // Only subfolders of the RF buffer root are removed; the root and any files
                // directly inside it remain.
                if (Directory.Exists(_rfFrameBufferPath))
                {
                    var dirs = Directory.GetDirectories(_rfFrameBufferPath);
                    foreach (var path in dirs)
                    {
                        DeleteDirectory(path);
                    }
                }

                // The log folder is derived from the logFileName app setting. Every file in it is
                // deleted except the one whose full path equals Logger.FileName, compared
                // ordinally and case-sensitively.
                var logFileName = ServiceManager.AppSettings("logFileName", "defaultlog.txt");
                var logfile = new FileInfo(logFileName);
                var logDir = logfile.Directory;
                if (logDir != null)
                {
                    foreach (var file in logDir.GetFiles())
                    {
                        if (!string.Equals(file.FullName, Logger.FileName))
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }

                // DICOM upload and FTP are switched off before the upload folder is deleted, and
                // only when that folder exists.
                if (Directory.Exists(_uploadPath))
                {
                    var dicomSrv = ServiceManager.Instance.GetService<IDicomService>();
                    if (dicomSrv != null) dicomSrv.EnableUpload = false;

                    var ftpSrv = ServiceManager.Instance.GetService<IFtpService>();
                    if (ftpSrv != null) ftpSrv.Enable = false;

                    DeleteDirectory(_uploadPath);

                }

                // Patient data is deleted and the PatientDbExport database on the local SQLEXPRESS
                // instance dropped. If the PatientDbContext connection string has
                // AttachDBFilename, its parent folder and sibling folders named "<folder>_*" are
                // deleted recursively; for D:\Db\Patient\p.mdf that removes D:\Db\Patient and,
                // say, D:\Db\Patient_1.
                DbVersionHelper.DeleteAllPatientData();
                DbVersionHelper.DropDatabase("Data Source=.\\SQLEXPRESS;Initial Catalog=PatientDbExport;Integrated Security=True;");
                var localDbConnStr = System.Configuration.ConfigurationManager.ConnectionStrings["PatientDbContext"].ConnectionString;
                var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(localDbConnStr);
                if (!string.IsNullOrEmpty(builder.AttachDBFilename))
                {
                    var dbPathDirInfo = Directory.GetParent(builder.AttachDBFilename);
                    if (dbPathDirInfo.Exists)
                    {
                        dbPathDirInfo.Delete(true);
                    }
                    if (dbPathDirInfo.Parent != null)
                    {
                        foreach (var backupDir in dbPathDirInfo.Parent.GetDirectories(dbPathDirInfo.Name + "_*", SearchOption.TopDirectoryOnly))
                        {
                            backupDir.Delete(true);
                        }
                    }
                }

                ShowMessage(ClearTestDataSuccess);

                // Shutdown is requested before the restart script runs; without a host manager the
                // application closes without restarting and an error is logged.
                Application.Current.Shutdown();
                var hostMgr = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
                if (hostMgr != null) hostMgr.RunScript("RestartApp.vbs");
                else Logger.WriteLineError("There is no [RestartApp.vbs] command.");
            }
            catch (Exception ex)
            {
                // The log gets only the stack trace, while the user sees the exception message.
                Logger.WriteLineError("OnDeleteTestData:{0}", ex.StackTrace);
                ShowMessage(string.Format("{0} {1}", ClearTestDataFailed, ex.Message));
            }
        }

        /// <summary>
        /// Names the export "FacotryParamsPresetExported.&lt;yyyyMMdd_HHmmss&gt;"; passing true
        /// nests the presets in a subfolder named after the source folder.
        /// </summary>
        private void OnExportFactoryPresetByDate(object arg)
        {
            var folderName = string.Format("{0}.{1}", FactoryExportedFolder, DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            ExportFactoryPresetToUsb(folderName, true);
        }

        /// <summary>
        /// Names the export after the channel count from ILicenseManager, so a count of 2 gives
        /// "FactoryDataExported.2"; presets go directly into it, and repeating the export with the
        /// same count hits the overwrite prompt.
        /// </summary>
        private void OnExportFactoryPresetByChannel(object arg)
        {
            var folderName = string.Format("{0}.{1}", FactoryDataExportedFolder, ServiceManager.Instance.GetService<ILicenseManager>().ProductChannelCount);
            ExportFactoryPresetToUsb(folderName);
        }

        /// <summary>
        /// Stops with a message if the factory folder is missing or the single volume from
        /// RetrieveUSBStorage is absent or not ready. An existing destination is deleted whole
        /// after Ok, while Cancel returns with no message; the copy then runs inside DoModalAction
        /// and any exception shows a failure message and is logged.
        /// </summary>
        private void ExportFactoryPresetToUsb(string destination, bool createChannelFolder = false)
        {
            var pathMgr = ServiceManager.Instance.GetService<IPathManager>();
            var srcFoldPath = pathMgr.FactoryDefaultPath;
            var sourcePresetsFoldPath = srcFoldPath;
            if (!Directory.Exists(sourcePresetsFoldPath))
            {
                ShowMessage(FactoryPresetsIsEmpty);
                return;
            }
            var usbInfo = RetrieveUSBStorage();
            if (usbInfo == null || !usbInfo.IsReady)
            {
                ShowMessage(DriverNotReady);
                return;
            }
            try
            {
                // RootDirectory.Name of a drive root is the root path itself, such as "E:\", so
                // this yields "E:\<destination>".
                var destPath = Path.Combine(usbInfo.RootDirectory.Name, destination);
                if (Directory.Exists(destPath))
                {
                    if (ShowMessage(TranslateHelper.Translate("OverrideOldExportDataWarning"), MessageBoxButtonEnum.OkCancel)
                        == MessageBoxResultExtend.Ok)
                    {
                        Directory.Delete(destPath, true);
                    }
                    else return;
                }

                if (createChannelFolder)
                {
                    // With a source folder named <name>, the target becomes
                    // E:\<destination>\<name>.
                    destPath = Path.Combine(destPath, Path.GetFileName(sourcePresetsFoldPath));
                }
                var sourceDirectory = new DirectoryInfo(sourcePresetsFoldPath);
                var destinationDirectory = new DirectoryInfo(destPath);
                ServiceManager.Instance.GetService<IMessageBoxService>().DoModalAction(() => WriteSourceFiles(destinationDirectory, sourceDirectory));
                ShowMessage(ExpFactDataSuccess);
            }
            catch (Exception e)
            {
                ShowMessage(string.Format("{0} {1}", ExpFactDataFailed, e.Message));
                Logger.WriteLineError("SystemSetting->PresetMode->Export factory params preset exception:{0}", e);
            }
        }

        /// <summary>
        /// Recursively mirrors srcDirectory into destDirectory, overwriting per file through
        /// AlsarenIO.CopyFile.
        /// </summary>
        private static void WriteSourceFiles(DirectoryInfo destDirectory, DirectoryInfo srcDirectory)
        {
            var isCreateDestFolder = false;
            if (!destDirectory.Exists)
            {
                destDirectory.Create();
                isCreateDestFolder = true;
            }

            foreach (var directoryInfo in srcDirectory.GetDirectories())
            {
                var subDestDirectory = new DirectoryInfo(Path.Combine(destDirectory.FullName, directoryInfo.Name));
                WriteSourceFiles(subDestDirectory, directoryInfo);
            }

            foreach (var sourceFile in srcDirectory.GetFiles())
            {
                var destFilePath = Path.Combine(destDirectory.FullName, sourceFile.Name);
                AlsarenIO.CopyFile(sourceFile.FullName, destFilePath);
            }

            // Timestamps are copied only onto folders created by this call, and only after their
            // contents are written, since adding entries updates a folder's write time; an
            // existing destination keeps its own times.
            if (isCreateDestFolder)
            {
                destDirectory.LastAccessTimeUtc = srcDirectory.LastAccessTimeUtc;
                destDirectory.LastWriteTimeUtc = srcDirectory.LastWriteTimeUtc;
                destDirectory.CreationTimeUtc = srcDirectory.CreationTimeUtc;
            }
        }

        /// <summary>
        /// Uses the first entry of UsbDrivers. Copies user-defined data, images and reports into
        /// "TestDataExported.&lt;yyyyMMdd_HHmmss&gt;", then backs up the primary database into
        /// DbBackupFolder and copies that folder. The flag is set as soon as a ready drive is
        /// found, so the final DriverNotReady message appears only when no drive exists or it is
        /// not ready.
        /// </summary>
        private void OnExportTestData(object arg)
        {
            var isUsbStorageNotFound = false;
            if (UsbDrivers != null && UsbDrivers.Count > 0)
            {
                var usbInfo = UsbDrivers[0];

                if (usbInfo.IsReady)
                {
                    try
                    {
                        isUsbStorageNotFound = true;
                        var now = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                        var folderByDate = string.Format("{0}.{1}", UserDefinedExportedFolder, now);
                        // A previous folder matches only if it carries the same second-resolution
                        // stamp; Ok deletes it, Cancel returns without any message.
                        var lastFolderInfo = usbInfo.RootDirectory.GetDirectories(UserDefinedExportedFolder + "*")
                                                    .ToList().Find(x => x.Name == folderByDate);
                        if (lastFolderInfo != null)
                        {
                            if (ShowMessage(TranslateHelper.Translate("OverrideOldExportDataWarning"), MessageBoxButtonEnum.OkCancel)
                                == MessageBoxResultExtend.Ok)
                                lastFolderInfo.Delete(true);
                            else return;
                        }

                        CopyDirectory(_userdefinedPath, Path.Combine(usbInfo.RootDirectory.Name, folderByDate, "AlsarenUserDefined"));
                        CopyDirectory(_ultrasoundImagesPath, Path.Combine(usbInfo.RootDirectory.Name, folderByDate, "UltrasoundImages"));
                        CopyDirectory(_reportsPath, Path.Combine(usbInfo.RootDirectory.Name, folderByDate, "ReportRepository"));

                        var fileName = now + ".bak";
                        // The backup is named "<yyyyMMdd_HHmmss>.bak" and made unique within
                        // DbBackupFolder before BackupPrimaryDatabase writes it.
                        var backupFile = Utility.GenerateUniqueFilePath(DbBackupFolder, fileName);
                        var archiveSrv = ServiceManager.Instance.GetService<IArchiveService>();
                        archiveSrv.BackupPrimaryDatabase(backupFile);

                        // Because the destination contains "PatientDatabaseBackup", CopyDirectory
                        // copies only the file with the latest creation time from each folder,
                        // which is the new backup unless another file was created later.
                        CopyDirectory(DbBackupFolder, Path.Combine(usbInfo.RootDirectory.Name, folderByDate, "PatientDatabaseBackup"));

                        ShowMessage(ExpTestDataSuccess);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage(string.Format("{0} {1}", ExpTestDataFailed, ex.Message));
                        Logger.WriteLineError("SystemSetting->PresetMode->Export test data exception:{0}", ex);
                    }
                }
            }

            if (!isUsbStorageNotFound)
                ShowMessage(DriverNotReady);
        }

        /// <summary>
        /// Recursively copies files, newest first, then subfolders. Throws when the destination's
        /// full path starts with the source's, ignoring case, which blocks copying a folder into
        /// itself or a descendant, and also cases like D:\Data to D:\Data2\x. A missing source
        /// returns without creating anything.
        /// </summary>
        private void CopyDirectory(string sourceDirectory, string destDirectory)
        {
            var sourceDirInfo = new DirectoryInfo(sourceDirectory);
            var destDirInfo = new DirectoryInfo(destDirectory);

            if (destDirInfo.FullName.StartsWith(sourceDirInfo.FullName,
                StringComparison.CurrentCultureIgnoreCase))
                throw new Exception("Same directory path can't be copied each other!");
            if (!sourceDirInfo.Exists)
                return;

            var isCreateDestFolder = false;
            if (!destDirInfo.Exists)
            {
                destDirInfo.Create();
                isCreateDestFolder = true;
            }

            var files = sourceDirInfo.GetFiles();
            // Every copy passes 65536 (1024 * 64) to AlsarenIO.CopyFile. When the destination path
            // contains "PatientDatabaseBackup" anywhere, the loop stops after the first, newest
            // file, but subfolders are still recursed below.
            foreach (var file in files.OrderByDescending(t => t.CreationTime))
            {
                if (destDirectory.Contains("PatientDatabaseBackup"))
                {
                    AlsarenIO.CopyFile(file.FullName, Path.Combine(destDirInfo.FullName, file.Name), 1024 * 64);
                    break;
                }
                else
                {
                    AlsarenIO.CopyFile(file.FullName, Path.Combine(destDirInfo.FullName, file.Name), 1024 * 64);
                }
            }

            var dirs = sourceDirInfo.GetDirectories();
            foreach (var diranotherpath in dirs)
            {
                CopyDirectory(diranotherpath.FullName, Path.Combine(destDirInfo.FullName, diranotherpath.Name));
            }

            // Timestamps are restored only on folders created here, after their contents are
            // written, as in WriteSourceFiles.
            if (isCreateDestFolder)
            {
                destDirInfo.LastAccessTimeUtc = sourceDirInfo.LastAccessTimeUtc;
                destDirInfo.LastWriteTimeUtc = sourceDirInfo.LastWriteTimeUtc;
                destDirInfo.CreationTimeUtc = sourceDirInfo.CreationTimeUtc;
            }
        }

        /// <summary>
        /// Exports into a fixed, undated UserDataExported\AlsarenUserDefined. With no USB drive it
        /// returns silently; a drive that is not ready gets the DriverNotReady message.
        /// </summary>
        private void OnUserDataExported(object arg)
        {
            var usbInfo = GetFirstUsbDriver();
            if (usbInfo == null)
                return;

            if (usbInfo.IsReady)
            {
                try
                {
                    // Any root folder whose name begins with UserDataExported counts as an old
                    // export, but Ok deletes only the first match returned.
                    var folderInfoList = usbInfo.RootDirectory.GetDirectories(UserDataExportedFolder + "*");
                    if (folderInfoList.Length > 0)
                    {
                        if (ShowMessage(TranslateHelper.Translate("OverrideOldExportDataWarning"), MessageBoxButtonEnum.OkCancel)
                            == MessageBoxResultExtend.Ok)
                            folderInfoList[0].Delete(true);
                        else return;
                    }
                    CopyDirectory(_userdefinedPath, Path.Combine(usbInfo.RootDirectory.Name, UserDataExportedFolder, "AlsarenUserDefined"));
                    ShowMessage(UserDataExpSuccess);
                }
                catch (Exception ex)
                {
                    ShowMessage(string.Format("{0} {1}", UserDataExpFailed, ex.Message));
                    Logger.WriteLineError("SystemSetting->PresetMode->Userdefine data export exception:{0}", ex);
                }
            }
            else
                ShowMessage(DriverNotReady);
        }

        /// <summary>
        /// Returns the first entry of UsbDrivers or null; each read of UsbDrivers is its own device
        /// query.
        /// </summary>
        private DriveInfo GetFirstUsbDriver()
        {
            if (UsbDrivers != null && UsbDrivers.Count > 0)
            {
                var usbInfo = UsbDrivers[0];
                return usbInfo;
            }
            return null;
        }

        /// <summary>
        /// Does nothing when no IRuntimePerformance service exists.
        /// </summary>
        private void DoPerformanceTest()
        {
            var performance = ServiceManager.Instance.GetService<IRuntimePerformance>();
            if (performance != null)
            {
                performance.RunAutoTest();
            }
        }
        /// <summary>
        /// Both test commands hand their action to IUiService.CancelAllWindow as a callback instead
        /// of running it directly.
        /// </summary>
        private void OnPerformanceTest(object arg)
        {
            var uiSrv = ServiceManager.Instance.GetService<IUiService>();
            uiSrv.CancelAllWindow(DoPerformanceTest);
        }

        private void OnAutoTest(object arg)
        {
            var uiSrv = ServiceManager.Instance.GetService<IUiService>();
            uiSrv.CancelAllWindow(ShowIntegrationTestUI);
        }

        /// <summary>
        /// Unfreezes the live image, then creates TestMainWindow from the
        /// Alsaren80.IntegrationTestPlatform assembly by name and calls Initialize(owner window)
        /// and ShowEx() through reflection. A missing assembly, type or method, where GetMethod
        /// returns null and the Invoke call then throws, ends in the catch, which logs the full
        /// exception and shows it in a plain WPF MessageBox rather than the message service.
        /// </summary>
        private void ShowIntegrationTestUI()
        {
            try
            {
                var probe = ServiceManager.Instance.GetService<IProbeManager>();
                var liveImage = probe.ScanImage.LiveVisual;
                if (liveImage != null)
                {
                    liveImage.Freezed = false;
                }

                var handle = Activator.CreateInstance("Alsaren80.IntegrationTestPlatform", "Alsaren80.IntegrationTestPlatform.TestMainWindow");
                var intance = handle.Unwrap();
                var mi = intance.GetType().GetMethod("Initialize");
                Window owner = ServiceManager.Instance.GetService<IUiService>().OwnerWindow;
                mi.Invoke(intance, new object[] { owner });
                var mi2 = intance.GetType().GetMethod("ShowEx");
                mi2.Invoke(intance, null);

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to start the IntegrationTestUI.\r\n{0}", ex);
                MessageBox.Show(string.Format("Failed to start the IntegrationTestUI.\r\n{0}", ex.Message));
            }
        }

        /// <summary>
        /// Asks the device manager for a single USB volume, null when that service is missing; only
        /// the factory preset export uses this, while the other exports use the UsbDrivers list.
        /// </summary>
        private DriveInfo RetrieveUSBStorage()
        {
            var deviceMgr = ServiceManager.Instance.GetService<IDeviceManager>();
            return deviceMgr == null ? null : deviceMgr.RetrieveStorageVolume(StorageVolumeType.USB);
        }
    }
}
