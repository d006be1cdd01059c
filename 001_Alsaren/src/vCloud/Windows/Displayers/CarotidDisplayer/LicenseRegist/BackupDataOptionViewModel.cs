/*
 * Backs up the local database folder, the storage folder named in the server settings and an
 * optional Secret folder into a timestamped staging folder under the chosen destination. It then
 * compresses that folder to a .bak archive and deletes the uncompressed copy. The base class runs
 * OperateExecute on a worker thread after stopping the server and database processes, so every
 * exit path here calls StartServerProcess to bring them back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    public class BackupDataOptionViewModel : ControlOptionViewModel
    {
        public BackupDataOptionViewModel()
        {
            Description = "BackupData";
            OperateCommand.Description = "Backup";
            SuccessHint = "DataBackupSuccess";
        }
        /// <summary>
        /// The folder picker runs on the calling thread from the base command handler; a cancelled
        /// dialog returns null, and the base then skips the operation.
        /// </summary>
        protected override string ChoosePath()
        {
            var dialog = new FolderBrowserDialog();
            return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath.Trim() : null;
        }

        protected override void OperateExecute(string destinationPath)
        {
            try
            {
                // The second-resolution timestamp names both the staging folder and the archive,
                // so the .bak file ends up beside the folder it was made from.
                var folderName = DateTime.Now.ToString("yyyyMMddHHmmss");
                var databasePath = Path.Combine(destinationPath, folderName + "\\Database");
                if (!Directory.Exists(databasePath))
                {
                    Directory.CreateDirectory(databasePath);
                }
                // If the database or storage source is missing, the server is restarted and the
                // method returns without an archive or a message.
                var mongoDatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFenritorDependencies\\Database");
                if (!Directory.Exists(mongoDatabasePath))
                {
                    StartServerProcess();
                    return;
                }
                DirectoryCopy(mongoDatabasePath, databasePath);
                var storageFolderPath = GetStorageServerPath();
                var storagePath = Path.Combine(destinationPath, folderName + "\\vCloudStorage");
                if (!Directory.Exists(storagePath))
                {
                    Directory.CreateDirectory(storagePath);
                }
                if (!Directory.Exists(storageFolderPath))
                {
                    StartServerProcess();
                    return;
                }
                DirectoryCopy(storageFolderPath, storagePath);
                var secretPath = Path.Combine(PlatformManager.VCloudFolder, "Secret");
                var tempSecretPath = Path.Combine(destinationPath, folderName + "\\Secret");
                if (Directory.Exists(secretPath))
                {
                    DirectoryCopy(secretPath, tempSecretPath);
                }
                var compressFolder = Path.Combine(destinationPath, folderName);
                // The whole staging folder is compressed, so the archive holds the Database,
                // vCloudStorage and Secret subfolders that the restore option looks for.
                CompressHelper.CompressFolder(compressFolder, Path.Combine(destinationPath, folderName + ".bak"), SevenZipNET.CompressionLevel.Ultra);
                if (Directory.Exists(compressFolder))
                {
                    Directory.Delete(Path.Combine(destinationPath, folderName),true);
                }
                StartServerProcess();
                UIManager.ShowHintMessage(SuccessHint);
            }
            catch (Exception)
            {
                // A failure during copying or compression still restarts the server before the
                // error is shown through the UI dispatcher.
                StartServerProcess();
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    UIManager.ShowMessageBox("BackupData", "DataRestoreFailed");
                });
            }
        }
    }
}
