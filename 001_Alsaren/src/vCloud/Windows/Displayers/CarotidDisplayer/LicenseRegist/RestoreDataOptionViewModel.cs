/*
 * Restores data from a .bak archive made by the backup option. It extracts the archive beside
 * itself and replaces the local database folder, the storage folder from the server settings and
 * the Secret folder with the extracted copies. It then deletes the extraction and asks the user to
 * restart the application. This runs on a worker thread after the base class has stopped the
 * server and database processes. Failure paths restart the server and show an error, while success
 * leaves it stopped until the restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using vCloud.Windows.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
    public class RestoreDataOptionViewModel : ControlOptionViewModel
    {
        public RestoreDataOptionViewModel()
        {
            Description = "RecoverData";
            OperateCommand.Description = "Recover";
            SuccessHint = "DataRestoreSuccess";
        }

        /// <summary>
        /// The filter shows only .bak files; a cancelled dialog returns null, which the base treats
        /// as no operation.
        /// </summary>
        protected override string ChoosePath()
        {
            var dialog = new OpenFileDialog
            {
                Filter = "|*.bak"
            };
            return dialog.ShowDialog() == DialogResult.OK ? Path.GetFullPath(dialog.FileName) : null;
        }

        protected override void OperateExecute(string sourceFilePath)
        {
            try
            {
                var sourceFolder = Path.GetDirectoryName(sourceFilePath);
                CompressHelper.DeCompressAll(sourceFilePath, sourceFolder);
                // Expects the archive to extract to a folder named after the file minus its
                // four-character ".bak" extension, e.g. C:\b\A.bak gives C:\b\A.
                var decompressionFolderPath = sourceFilePath.Substring(0, sourceFilePath.Length - 4);
                var newMongoDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFenritorDependencies\\Database");
                Directory.CreateDirectory(newMongoDataPath);
                var tempMongoDataPath = Path.Combine(decompressionFolderPath, "Database");
                var tempStoragePath = Path.Combine(decompressionFolderPath, "vCloudStorage");
                var tempSecretPath = Path.Combine(decompressionFolderPath, "Secret");
                // All three extracted folders are required; if any is missing, nothing is
                // replaced, the server is restarted and the failure is shown.
                if (!Directory.Exists(tempMongoDataPath) || !Directory.Exists(tempSecretPath) || !Directory.Exists(tempStoragePath))
                {
                    StartServerProcess();
                    PlatformManager.MainDispatcher.Invoke(() =>
                    {
                        UIManager.ShowMessageBox("RecoverData", "DataRestoreFailed");
                    });
                    return;
                }
                // Each target is deleted before copying because DirectoryCopy does not overwrite
                // existing files.
                if (Directory.Exists(newMongoDataPath))
                {
                    Directory.Delete(newMongoDataPath, true);
                }
                DirectoryCopy(tempMongoDataPath, newMongoDataPath);
                // A null storage path from the settings makes Directory.CreateDirectory throw,
                // which lands in the catch and restarts the server.
                var storagePath = GetStorageServerPath();
                if (Directory.Exists(storagePath))
                {
                    Directory.Delete(storagePath, true);
                }
                Directory.CreateDirectory(storagePath);
                DirectoryCopy(tempStoragePath, storagePath);
                var secretPath = Path.Combine(PlatformManager.VCloudFolder, "Secret");
                if (Directory.Exists(secretPath))
                {
                    Directory.Delete(secretPath, true);
                }
                Directory.CreateDirectory(secretPath);
                DirectoryCopy(tempSecretPath, secretPath);
                if (Directory.Exists(decompressionFolderPath))
                {
                    Directory.Delete(decompressionFolderPath, true);
                }
                // Ok, or a dialog closed with None, restarts the application and then kills the
                // client, server and database processes.
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    var messageResult = AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("Warning", "DataRestoreFinish2",
                        MessageBoxButtonEnum.Ok);
                    if (messageResult == MessageBoxResult.Ok || messageResult == MessageBoxResult.None)
                    {
                        PlatformManager.ApplicationRestart();
                        KillRelevantProcess();
                    }
                });
            }
            catch (Exception)
            {
                StartServerProcess();
                PlatformManager.MainDispatcher.Invoke(() =>
                {
                    UIManager.ShowMessageBox("RecoverData", "DataRestoreFailed");
                });
            }
        }

        /// <summary>
        /// Follows the same order as the base class's private kill routine, which this class cannot
        /// call: client processes first, then server and mongod with a one-second pause after each
        /// kill.
        /// </summary>
        private void KillRelevantProcess()
        {
            foreach (var process in Process.GetProcessesByName("vCloud.Windows"))
            {
                process.Kill();
            }
            foreach (var process in Process.GetProcessesByName("vCloud.Server.Core"))
            {
                process.Kill();
                Thread.Sleep(1000);
            }
            foreach (var process in Process.GetProcessesByName("mongod"))
            {
                process.Kill();
                Thread.Sleep(1000);
            }
        }
    }
}
