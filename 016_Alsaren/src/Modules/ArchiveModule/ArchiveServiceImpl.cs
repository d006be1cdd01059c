/*
 * Runs the archive's jobs against the SQL Server patient database and the image files beside it.
 * Plain saves go to a per-medium exporter on a pool thread. Patient exports and snapshot saves are
 * wrapped in ExportStatus jobs on AsyncUsbExportQueue: each job checks the medium's registered
 * readiness checker, gathers the image files for the chosen formats, and then sends them to the
 * DICOM server event, to the clipboard's upload queues, or copies them into a folder on a drive or
 * share. PostInitialize must run first: it probes the database and records the database file's
 * write time, which CheckPrimaryDatabaseChange and RestorePrimaryDatabase then update. Import
 * reads patients or exams from the export database and stores them, with their files, in the
 * primary one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Modules.ArchiveModule.CustomEventArgs;
using Alsaren.Modules.ArchiveModule.Exporters;
using Alsaren.Modules.ArchiveModule.Exporters.V2;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.StorageVolumeService.Enums;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: the archive service. It opens the archive windows, saves images
    /// and exports patients to the media (USB drive, disc, file server, DICOM server, mail,
    /// Bluetooth), and backs up and restores the archive database. The archive's jobs need the
    /// database server: IsSqlServerReady tells whether the database answered at start.
    /// </summary>
    public class ArchiveServiceImpl : IArchiveService, IPostInitialize
    {
        /// <summary>The file a data export writes the archive database to, beside the images.</summary>
        public const string ExportDatabaseFileName = "PatientDbExport.bak";

        /// <summary>
        /// Registering a checker again for the same medium replaces the earlier one.
        /// </summary>
        private readonly Dictionary<ExportMedia, Func<bool>> _canSaveImageAndVideoCheckers = new Dictionary<ExportMedia, Func<bool>>();
        /// <summary>
        /// Export consults this dictionary first; the save checker is used only when a medium has
        /// no checker here.
        /// </summary>
        private readonly Dictionary<ExportMedia, Func<bool>> _canExportAndConvertCheckers = new Dictionary<ExportMedia, Func<bool>>();
        /// <summary>
        /// Built once in the constructor. The folder exporters resolve their roots through lambdas
        /// at each export, so a drive inserted after start is still found.
        /// </summary>
        private readonly Dictionary<StorageMedia, ExporterBase> _exporters;
        /// <summary>
        /// Compared with the file's current write time by CheckPrimaryDatabaseChange; set to
        /// MinValue after a restore so that the next check reports a change whenever the database
        /// file exists.
        /// </summary>
        private DateTime _primaryDatabaseWriteTime;
        private bool _suppressWarningMsgOnChangePatient;

        public ArchiveServiceImpl()
        {
            // Created before any export can be enqueued; the queue runs the ExportStatus jobs one
            // after another.
            AsyncUsbExportQueue = new AsyncExportQueue();
            // A medium with no entry here has no exporter: GetExporter returns null and Save
            // throws.
            _exporters = new Dictionary<StorageMedia, ExporterBase>
            {
                { StorageMedia.USB, new FolderExporter(() => VolumeRoot(StorageVolumeType.USB)) },
                { StorageMedia.DVD, new FolderExporter(() => VolumeRoot(StorageVolumeType.CDRom)) },
                { StorageMedia.Server, new FolderExporter(() => ServiceManager.Instance.GetService<IDeviceManager>().ServerPath) },
                { StorageMedia.Email, new EmailExporter(ReadEmailSettings) },
                { StorageMedia.BlueTooth, new BluetoothExporter() },
            };
        }

        /// <summary>
        /// True only when the archive database answered when the service started.
        /// </summary>
        public static bool IsSqlServerReady { get; private set; }

        /// <summary>
        /// Raised once for each .dcm file during a DICOM server export; a handler reports success
        /// through the args' Result, and a false Result stops the export.
        /// </summary>
        public event EventHandler<StoreFilesToDicomServerEventArgs> StoreFilesToDicomServer;

        /// <summary>
        /// Raised from the import's worker task, not from the UI thread.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ImportProgressChanged;

        public AsyncExportQueue AsyncUsbExportQueue { get; private set; }

        public void PostInitialize()
        {
            try
            {
                using (var db = new PatientDbContext(false))
                {
                    // Initialize(false) runs the database initializer only if it has not run yet;
                    // opening the connection then proves that the server answers.
                    db.Database.Initialize(false);
                    db.Database.Connection.Open();
                }
                IsSqlServerReady = true;
                // Recorded only when the database answered, so a failed start leaves the write
                // time at MinValue.
                _primaryDatabaseWriteTime = PrimaryDatabaseWriteTime();
            }
            catch (Exception ex)
            {
                // The failure is only logged; the service stays usable for jobs that need no
                // database.
                IsSqlServerReady = false;
                Logger.WriteLineError("Archive: SQL server not ready: {0}", ex.Message);
            }
        }

        public void RegisterCanSaveImageAndVideoChecker(ExportMedia media, Func<bool> checker)
        {
            _canSaveImageAndVideoCheckers[media] = checker;
        }

        public void RegisterCanExportAndConvertChecker(ExportMedia media, Func<bool> checker)
        {
            _canExportAndConvertCheckers[media] = checker;
        }

        public void ShowView(string key, object context)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            // The key selects which archive window the UI service builds, and the context is
            // handed to that window.
            var window = uiService.CreateWindow(key, context);
            uiService.ShowUi(window);
        }

        public ExporterBase GetExporter(StorageMedia media)
        {
            ExporterBase exporter;
            // TryGetValue leaves exporter null for a medium without an entry.
            _exporters.TryGetValue(media, out exporter);
            return exporter;
        }

        public void Save(SaveItemGroup group, StorageMedia media)
        {
            // The lookup happens on the caller's thread, so an unsupported medium throws there,
            // before any task starts.
            var exporter = GetExporter(media);
            if (exporter == null)
            {
                throw new NotSupportedException("No exporter for " + media);
            }
            // The export runs on the thread pool; its errors are only logged, and the caller gets
            // no result.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    exporter.Export(group);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Archive: save to {0} failed: {1}", media, ex);
                }
            });
        }

        public void ExportPatientsData(SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats, bool autoShutdown, object mediaMetadata)
        {
            // A patient export also writes the database backup, and may shut the application down
            // once the job completes.
            Enqueue("ExportPatientsData", group, media, formats, mediaMetadata, true, autoShutdown);
        }

        public void SaveSnapshots(SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats, object mediaMetadata = null)
        {
            // Snapshots are copied without the database and never trigger a shutdown.
            Enqueue("SaveSnapshots", group, media, formats, mediaMetadata, false, false);
        }

        /// <summary>
        /// The files of the group's images in the chosen formats (VRD, DICOM, images or AVI), each
        /// with its image. A VRD image to be converted to DICOM or AVI gives the files of that form,
        /// which the acquisition engine writes beside it (its .dcm; its .avi, else its snapshot
        /// image); an image without that form is left out.
        /// </summary>
        public static IEnumerable<KeyValuePair<ClipImage, string>> FilesOfFormats(SaveItemGroup group, IEnumerable<ExportImageFormat> formats)
        {
            // Files come out in the order of the formats, then of the images. FormatOf gives each
            // image one format, so an image is matched only by the formats of its own type.
            foreach (var format in formats)
            {
                foreach (var image in group.Images.Where(x => FormatOf(x) == format.Format))
                {
                    // Every file in the image's folder that shares the pattern's name, with any
                    // extension.
                    var files = ImageFilesOf(image).ToList();
                    if (format.Format == ExportImageFormatEnum.VRD && (format.ConvertVrdToDicom || format.ConvertVrdToAvi))
                    {
                        var snapshot = Path.GetFileName(image.GetSnapshotFilePath());
                        var avi = files.Where(x => HasExtension(x, ".avi")).ToList();
                        // For example, VRD files [a.vrd, a.dcm, a.jpg] whose snapshot is a.jpg,
                        // with both conversions asked for and no .avi, give a.dcm then a.jpg; the
                        // .vrd itself is dropped. If there is no .avi and no snapshot file, the
                        // AVI part adds nothing.
                        files = files.Where(x => format.ConvertVrdToDicom && HasExtension(x, ".dcm"))
                            .Concat(!format.ConvertVrdToAvi ? new List<string>() : avi.Count > 0 ? avi : files.Where(x => Path.GetFileName(x) == snapshot).ToList())
                            .ToList();
                        // An image with no converted file is only logged and yields nothing.
                        if (files.Count == 0)
                        {
                            Logger.WriteLineInfo("Archive: image {0} has no converted form to export.", image.ImageId);
                        }
                    }
                    foreach (var file in files)
                    {
                        yield return new KeyValuePair<ClipImage, string>(image, file);
                    }
                }
            }
        }

        private static bool HasExtension(string file, string extension)
        {
            return string.Equals(Path.GetExtension(file), extension, StringComparison.OrdinalIgnoreCase);
        }

        private static ExportImageFormatEnum FormatOf(ClipImage image)
        {
            // The DICOM test is a case-sensitive substring match; VRD needs an exact match, and
            // every other type counts as an image.
            if (image.ImageType.Contains("DICOM")) return ExportImageFormatEnum.DICOM;
            if (image.ImageType == "VRD") return ExportImageFormatEnum.VRD;
            return ExportImageFormatEnum.IMAGE;
        }

        private void Enqueue(string title, SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats,
                             object mediaMetadata, bool withDatabase, bool autoShutdown)
        {
            // The job captures all the arguments; it runs when the queue reaches it, not now.
            var status = new ExportStatus(title, x => Export(x, group, media, formats, mediaMetadata, withDatabase));
            if (autoShutdown)
            {
                // Shutdown happens only when the job reaches Completed, and only if a host manager
                // is registered; failed or cancelled jobs leave the application running.
                status.StateChanged += (sender, e) =>
                {
                    var hostManager = ServiceManager.Instance.GetService<UtilityService.IHostManager>();
                    if (status.State == ExportStatus.TransferState.Completed && hostManager != null)
                    {
                        hostManager.ShutdownApp();
                    }
                };
            }
            AsyncUsbExportQueue.Enqueue(status);
        }

        private void Export(ExportStatus status, SaveItemGroup group, ExportMedia media, IReadableList<ExportImageFormat> formats,
                            object mediaMetadata, bool withDatabase)
        {
            Func<bool> checker;
            // The || short-circuits, so the export-and-convert checker wins when both are
            // registered. A medium with neither checker passes without a check.
            if ((_canExportAndConvertCheckers.TryGetValue(media, out checker) || _canSaveImageAndVideoCheckers.TryGetValue(media, out checker))
                && !checker())
            {
                throw new IOException("ExportMediaNotReady");
            }
            // Materialized once so that the count used for progress stays fixed.
            var files = FilesOfFormats(group, formats).ToList();
            // The network media return here: they need no root folder and do not write the
            // database backup.
            switch (media)
            {
                case ExportMedia.DcmServer:
                    ExportToDicomServer(status, files.Select(x => x.Value).Where(x => HasExtension(x, ".dcm")).ToList());
                    return;
                case ExportMedia.FtpServer:
                    ExportToUploadQueue(status, files, StoreDestinationEnum.Ftp);
                    return;
                case ExportMedia.vCloud:
                    // The remote diagnosis queue takes DICOM files, as the DICOM server does.
                    ExportToUploadQueue(status, files.Where(x => HasExtension(x.Value, ".dcm")).ToList(), StoreDestinationEnum.RemoteDiagnosis);
                    return;
            }
            // A DriveInfo passed as metadata overrides the medium's usual root. Media with no
            // root, and drives that are not ready, end in the IOException below.
            var root = ExportRoot(media, mediaMetadata);
            if (string.IsNullOrEmpty(root))
            {
                throw new IOException("ExportMediaNotReady");
            }
            var target = Path.Combine(root, FolderExporter.ExportFolderName);
            // All files go flat into this one folder, named by their file name only.
            Directory.CreateDirectory(target);
            var done = 0;
            foreach (var file in files)
            {
                // Cancellation is checked before each file, so the files copied so far stay on the
                // medium.
                status.ThrowIfCancelled();
                File.Copy(file.Value, Path.Combine(target, Path.GetFileName(file.Value)), true);
                // The denominator keeps one step back for the database: 3 files report 25, 50 and
                // 75, then 100 at the end, whether or not a backup is written.
                status.ReportProgress(100.0 * ++done / (files.Count + 1));
            }
            if (withDatabase)
            {
                BackupPrimaryDatabase(Path.Combine(target, ExportDatabaseFileName));
            }
            // The final 100 is reported after the database backup, or straight after the files
            // when there is none.
            status.ReportProgress(100);
        }

        private void ExportToDicomServer(ExportStatus status, IList<string> files)
        {
            // The handler is read once, so a subscriber added during the export is not called.
            var handler = StoreFilesToDicomServer;
            var done = 0;
            foreach (var file in files)
            {
                status.ThrowIfCancelled();
                var args = new StoreFilesToDicomServerEventArgs(file);
                if (handler != null) handler(this, args);
                // The export stops at the first refused file; the files before it have already
                // been sent.
                if (!args.Result)
                {
                    throw new IOException("StoreToDicomServerFailed");
                }
                // For example, 4 files report 25, 50, 75 and 100. An empty list reports no
                // progress at all.
                status.ReportProgress(100.0 * ++done / files.Count);
            }
        }

        /// <summary>
        /// The FTP and remote diagnosis upload queues take the files as the clipboard hands them a
        /// stored image (IClipboardService.TransferVisualDataFile); the archive keeps its own files.
        /// </summary>
        private static void ExportToUploadQueue(ExportStatus status, IList<KeyValuePair<ClipImage, string>> files, StoreDestinationEnum destination)
        {
            // Each file is passed with its image and the image's type, tagged with the destination
            // queue.
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            var done = 0;
            foreach (var file in files)
            {
                status.ThrowIfCancelled();
                clipboardService.TransferVisualDataFile(new ImageFilesCreatedEventArgs(destination, true, false, file.Value, file.Key, file.Key.ImageType));
                status.ReportProgress(100.0 * ++done / files.Count);
            }
        }

        private static IEnumerable<string> ImageFilesOf(ClipImage image)
        {
            // The pattern's directory holds the image's files; the pattern's last part is the name
            // they share.
            var pattern = image.GetImageFilePathPattern();
            var folder = Path.GetDirectoryName(pattern);
            // A missing folder gives no files instead of an exception.
            return folder != null && Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(pattern) + ".*")
                : new string[0];
        }

        private static string ExportRoot(ExportMedia media, object mediaMetadata)
        {
            // A drive chosen by the caller wins over the medium's usual root.
            var drive = mediaMetadata as DriveInfo;
            if (drive != null)
            {
                return drive.RootDirectory.FullName;
            }
            switch (media)
            {
                case ExportMedia.Usb:
                    return VolumeRoot(StorageVolumeType.USB);
                case ExportMedia.Dvd:
                    return VolumeRoot(StorageVolumeType.CDRom);
                case ExportMedia.SharedFileServer:
                    return ServiceManager.Instance.GetService<IDeviceManager>().ServerPath;
                default:
                    // Other media have no folder root; the caller then throws ExportMediaNotReady.
                    return null;
            }
        }

        private static string VolumeRoot(StorageVolumeType type)
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            var drive = deviceManager != null ? deviceManager.RetrieveStorageVolume(type) : null;
            // A volume that is missing or not ready gives null, which the callers treat as not
            // ready.
            return drive != null && drive.IsReady ? drive.RootDirectory.FullName : null;
        }

        private static EmailSettings ReadEmailSettings()
        {
            var settings = ServiceManager.Instance.GetService<ISystemSettingValues>();
            int port;
            // A port that is missing or not a number leaves port at 0.
            int.TryParse(settings.GetParameterValue(EmailHelper.ParameterKeySMTPServerPort), out port);
            EmailSecureModeEnum mode;
            // A mode that cannot be parsed leaves mode at its zero value.
            Enum.TryParse(settings.GetParameterValue(EmailHelper.ParameterKeySecureTransportMode), true, out mode);
            return new EmailSettings(settings.GetParameterValue(EmailHelper.ParameterKeySMTPServer),
                                     settings.GetParameterValue(EmailHelper.ParameterKeyEmailAccount),
                                     settings.GetParameterValue(EmailHelper.ParameterKeyEmailAccountPassword), mode, port);
        }

        public bool CheckPrimaryDatabaseChange()
        {
            var writeTime = PrimaryDatabaseWriteTime();
            // Each call both compares and records, so a second call with no write in between
            // returns false.
            var changed = writeTime != _primaryDatabaseWriteTime;
            _primaryDatabaseWriteTime = writeTime;
            return changed;
        }

        private static DateTime PrimaryDatabaseWriteTime()
        {
            var path = Alsaren.Infrastructure.Utilities.Utility.GetPatientDbFilePath();
            // MinValue stands for no file: an empty path and a missing file compare equal to each
            // other.
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
        }

        /// <summary>
        /// The archive windows call this before they change the running patient; the built code
        /// shows no change-patient warning, so the flag is only kept.
        /// </summary>
        public void SuppressWarningMsgOnChangePatient()
        {
            _suppressWarningMsgOnChangePatient = true;
        }

        public void BackupPrimaryDatabase(string filePath)
        {
            using (var db = new PatientDbContext(false))
            {
                var database = new SqlConnectionStringBuilder(db.Database.Connection.ConnectionString);
                // BACKUP cannot run inside a transaction, hence DoNotEnsureTransaction. The name
                // goes through QUOTENAME in dynamic SQL, and the path stays a parameter; WITH INIT
                // overwrites the backup sets already in the file.
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction,
                    "DECLARE @sql nvarchar(max) = N'BACKUP DATABASE ' + QUOTENAME(@name) + N' TO DISK = @path WITH INIT'; " +
                    "EXEC sp_executesql @sql, N'@path nvarchar(4000)', @path",
                    new SqlParameter("@name", DatabaseName(db, database)), new SqlParameter("@path", filePath));
            }
        }

        public void RestorePrimaryDatabase(string filePath)
        {
            using (var db = new PatientDbContext(false))
            {
                var database = new SqlConnectionStringBuilder(db.Database.Connection.ConnectionString);
                var name = DatabaseName(db, database);
                // Switches to master, puts the database in single-user mode with ROLLBACK
                // IMMEDIATE to drop other connections, restores over it, and returns it to
                // multi-user mode.
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction,
                    "DECLARE @sql nvarchar(max) = N'USE [master]; ALTER DATABASE ' + QUOTENAME(@name) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                    "RESTORE DATABASE ' + QUOTENAME(@name) + N' FROM DISK = @path WITH REPLACE; ALTER DATABASE ' + QUOTENAME(@name) + N' SET MULTI_USER'; " +
                    "EXEC sp_executesql @sql, N'@path nvarchar(4000)', @path",
                    new SqlParameter("@name", name), new SqlParameter("@path", filePath));
            }
            // Forces the next CheckPrimaryDatabaseChange to report a change.
            _primaryDatabaseWriteTime = DateTime.MinValue;
        }

        public bool RecoverExportDatabase(string backupFilePath, bool verifyOnly)
        {
            try
            {
                // Connects to master on the export database's server, since the export database
                // itself is replaced.
                var builder = new SqlConnectionStringBuilder(PatientDbContext.ExportConnectionString) { InitialCatalog = "master" };
                using (var connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    if (verifyOnly)
                    {
                        // Only checks that the backup can be read; nothing is restored.
                        Run(connection, "RESTORE VERIFYONLY FROM DISK = @path", new SqlParameter("@path", backupFilePath));
                        return true;
                    }
                    // The backup's files are moved beside the archive's database file, named after the export database.
                    var folder = Path.GetDirectoryName(Alsaren.Infrastructure.Utilities.Utility.GetPatientDbFilePath()) ?? Path.GetTempPath();
                    var parameters = new List<SqlParameter> { new SqlParameter("@path", backupFilePath) };
                    var moves = new List<string>();
                    using (var command = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @path", connection))
                    {
                        command.Parameters.AddWithValue("@path", backupFilePath);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var i = moves.Count;
                                // i counts every file row, including the log. Rows data, log, data
                                // give .mdf, _log.ldf and _2.ndf; only the first row, when it is
                                // data, gets .mdf.
                                var extension = (string)reader["Type"] == "L" ? "_log.ldf" : (i == 0 ? ".mdf" : "_" + i + ".ndf");
                                parameters.Add(new SqlParameter("@l" + i, (string)reader["LogicalName"]));
                                parameters.Add(new SqlParameter("@f" + i, Path.Combine(folder, PatientDbContext.ExportDatabaseName + extension)));
                                // Each MOVE refers to its own @l and @f parameters, so the names
                                // and paths are never written into the SQL text.
                                moves.Add("MOVE @l" + i + " TO @f" + i);
                            }
                        }
                    }
                    // The existing export database is dropped before the restore creates it anew
                    // from the backup.
                    DbVersionHelper.DropDatabase(PatientDbContext.ExportConnectionString);
                    Run(connection, "RESTORE DATABASE [" + PatientDbContext.ExportDatabaseName + "] FROM DISK = @path WITH REPLACE, " +
                        string.Join(", ", moves), parameters.ToArray());
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Archive: recover export database {0} failed: {1}", backupFilePath, ex.Message);
                // Any failure, verify or restore, is logged and reported as false.
                return false;
            }
        }

        private static void Run(SqlConnection connection, string sql, params SqlParameter[] parameters)
        {
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }

        public void Import(SaveItemGroup group, string sourceFolder)
        {
            // The whole import runs on a pool thread; the caller learns its progress only through
            // ImportProgressChanged.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var patients = group as PatientItemGroup;
                    if (patients != null)
                    {
                        foreach (var proxy in patients.Patients)
                        {
                            PatientInfo patient;
                            using (var export = PatientDbContext.ForExportDatabase(true))
                            {
                                // Loads the patient with all exams, scans and images from the
                                // export database, so they are in memory after the context is
                                // disposed.
                                patient = export.Patients.Include(x => x.ExamEntities.Select(e => e.ScanEntities.Select(s => s.ImageEntities)))
                                    .FirstOrDefault(x => x.Pkey == proxy.PatientPrimaryKey);
                            }
                            if (patient != null)
                            {
                                ImportPatient(patient, patient.ExamInfos.ToList(), sourceFolder);
                            }
                            // Progress 0 is raised for each item, including one not found in the
                            // export database.
                            RaiseImportProgress(0, new[] { proxy });
                        }
                    }
                    var exams = group as ExamItemGroup;
                    if (exams != null)
                    {
                        foreach (var examInfo in exams.Exams)
                        {
                            ExamInfo exam;
                            var examId = examInfo.ExamId;
                            using (var export = PatientDbContext.ForExportDatabase(true))
                            {
                                // Loads the exam with its patient, scans and images, so
                                // ImportPatient gets the exam's patient as well.
                                exam = export.Exams.Include(x => x.Patient).Include(x => x.ScanEntities.Select(s => s.ImageEntities))
                                    .FirstOrDefault(x => x.ExamId == examId);
                            }
                            if (exam != null)
                            {
                                ImportPatient(exam.Patient, new[] { exam }, sourceFolder);
                            }
                            RaiseImportProgress(0, new[] { examInfo });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining items; the final event below is still
                    // raised.
                    Logger.WriteLineError("Archive: import from {0} failed: {1}", sourceFolder, ex);
                }
                // The final 100 carries an empty array typed to the group's kind; a group of
                // neither kind counts as patients.
                RaiseImportProgress(100, group is ExamItemGroup ? (object)new ExamInfo[0] : new PatientInfoProxy[0]);
            });
        }

        /// <summary>
        /// Stores the patient (added, or updated when the archive has it) with the exams given, and
        /// copies their image files from the source folder to the archive's repository.
        /// </summary>
        private static void ImportPatient(PatientInfo patient, IList<ExamInfo> exams, string sourceFolder)
        {
            using (var db = new PatientDbContext(false))
            {
                // Attached as Modified when the primary database already has this key, otherwise
                // as Added.
                db.Entry(patient).State = db.Patients.Any(x => x.Pkey == patient.Pkey) ? EntityState.Modified : EntityState.Added;
                foreach (var exam in exams)
                {
                    PatientManagerImpl.Store(db, exam);
                }
                // One SaveChanges stores the patient and all the given exams together.
                db.SaveChanges();
            }
            // Files are copied only after the save succeeds; an image without files in the source
            // folder copies nothing, and existing files are overwritten.
            foreach (var image in exams.SelectMany(x => x.ScanInfos).SelectMany(x => x.ClipboardImages))
            {
                var pattern = image.GetImageFilePathPattern();
                Directory.CreateDirectory(Path.GetDirectoryName(pattern));
                // Only the top level of the source folder is searched, for files sharing the
                // image's pattern name.
                foreach (var file in Directory.GetFiles(sourceFolder, Path.GetFileName(pattern) + ".*"))
                {
                    File.Copy(file, Path.Combine(Path.GetDirectoryName(pattern), Path.GetFileName(file)), true);
                }
            }
        }

        private void RaiseImportProgress(int percentage, object items)
        {
            var handler = ImportProgressChanged;
            if (handler != null) handler(this, new ProgressChangedEventArgs(percentage, items));
        }

        /// <summary>
        /// The database's name: the catalog of the connection, or the attached file's path.
        /// </summary>
        private static string DatabaseName(PatientDbContext db, SqlConnectionStringBuilder connection)
        {
            // A connection with no catalog, such as one attaching a database file, falls back to
            // the name the server reports for the connected database.
            return !string.IsNullOrEmpty(connection.InitialCatalog) ? connection.InitialCatalog : db.Database.SqlQuery<string>("SELECT DB_NAME()").First();
        }
    }
}
