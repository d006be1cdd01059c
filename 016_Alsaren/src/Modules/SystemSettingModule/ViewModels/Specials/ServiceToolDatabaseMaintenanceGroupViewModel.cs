/*
 * Backs up and restores the primary patient database through the archive service, keeping backups
 * as .bak files in a fixed folder on drive D. A backup first trims that folder, then writes a new
 * file named from the current short date if the target disk isn't full. A restore takes the most
 * recently written .bak file, provided the folder exists and the disk holding the live database
 * isn't full.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    /// <summary>
    /// A GroupViewModel for service tool database backup
    /// </summary>
    public class ServiceToolDatabaseMaintenanceGroupViewModel : GroupViewModel
    {
        #region Properties
        /// <summary>
        /// MaxBackupCount is 50 files and MaxBackupSize is 5 GiB; the int product 1024*1024*1024
        /// still fits in int, and the 5L turns the result into a long.
        /// </summary>
        private const int MaxBackupCount = 5 * 10;                       // Leave at most back up copies on Disk D as a FIFO
        private const long MaxBackupSize = 1024 * 1024 * 1024 * 5L;     // Leave at most back up copies on Disk D as a FIFO
        public const string BackupFolder = @"D:\PatientDatabaseBackup";

        /// <summary>
        /// Backup database to a designated folder in disk D. And the clean up all the outdated backup history
        /// </summary>
        public ButtonCommand BackupDatabase
        {
            get; private set;
        }

        /// <summary>
        /// Restore database from specified disk
        /// </summary>
        public ButtonCommand RestoreDatabase
        {
            get; private set;
        }

        #endregion

        public ServiceToolDatabaseMaintenanceGroupViewModel(string name)
            : base(name)
        {
            BackupDatabase = new ButtonCommand("BackupDb", OnBackupDatabaseCommandExecute) { Description = TranslateHelper.Translate("Backup") };
            RestoreDatabase = new ButtonCommand("RestoreDb", OnRestoreDatabaseCommandExecute) { Description = TranslateHelper.Translate("Restore") };
        }

        private void CleanupBackupFolder()
        {
            if (Directory.Exists(BackupFolder))
            {
                var backupFolder = new DirectoryInfo(BackupFolder);
                // Sorted newest first, so the last index is always the oldest file.
                var allFiles = backupFolder.GetFiles("*.bak").OrderByDescending(file => file.LastWriteTimeUtc).ToList();

                // At most one oldest file is removed per call, and only when at least 50 exist.
                // With 50 files, index 49 is above 48, so the oldest goes and 49 remain, and the
                // new backup brings the count back to 50. An empty folder gives -1 and deletes
                // nothing.
                var extraFileCount = allFiles.Count - 1;
                if (extraFileCount > MaxBackupCount - 2)
                {
                    var outdated = allFiles[extraFileCount];
                    File.Delete(outdated.FullName);
                    allFiles.RemoveAt(extraFileCount);
                }
                var totalSpace = allFiles.Aggregate(0L, (sum, next) => sum + next.Length);
                // Oldest files are then removed until the rest total at most 5 GiB; the loop only
                // runs while files remain, since an empty list sums to zero.
                while (totalSpace > MaxBackupSize)
                {
                    extraFileCount = allFiles.Count - 1;
                    var outdatedFile = allFiles[extraFileCount];
                    totalSpace -= outdatedFile.Length;
                    File.Delete(outdatedFile.FullName);
                    allFiles.RemoveAt(extraFileCount);
                }
            }
        }

        private void OnBackupDatabaseCommandExecute(object args)
        {
            // Cleanup runs before the disk check, so old backups are trimmed even when the new
            // backup is then skipped.
            CleanupBackupFolder();
            // The name comes from the current culture's short date, and GenerateUniqueFilePath
            // builds the final path in BackupFolder from it.
            var fileName = System.DateTime.Now.ToShortDateString() + ".bak";
            var filePath = Utility.GenerateUniqueFilePath(BackupFolder, fileName);
            var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            if (IsFileDiskAvailable(filePath))
            {
                archiveService.BackupPrimaryDatabase(filePath);
            }
        }

        private void OnRestoreDatabaseCommandExecute(object args)
        {
            if (Directory.Exists(BackupFolder) && IsFileDiskAvailable(Utility.GetPatientDbFilePath()))
            {
                var backupFolder = new DirectoryInfo(BackupFolder);
                // The choice is by last write time, not by the date in the file name; with no .bak
                // files nothing is restored.
                var newestFile = backupFolder.GetFiles("*.bak").OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault();
                if (newestFile != null)
                {
                    var archiveService = ServiceManager.Instance.GetService<IArchiveService>();
                    archiveService.RestorePrimaryDatabase(newestFile.FullName);
                }
            }
        }

        private bool IsFileDiskAvailable(string filePath)
        {
            // Returns false when the path is empty or there is no device manager; otherwise it
            // returns true unless IsDiskFull reports full for that path.
            bool hasAvailablePlace = false;
            IDeviceManager deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            if (!string.IsNullOrEmpty(filePath) && deviceManager != null)
            {
                hasAvailablePlace = !deviceManager.IsDiskFull(filePath, true);
            }
            return hasAvailablePlace;
        }
    }
}
