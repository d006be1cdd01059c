/*
 * Packs client logs and settings files into a timestamped zip in a chosen folder. CopyClientLogs
 * stores the day window, then copies filtered files from the vCloud data folder and the
 * executable's folder into one staging folder. It zips that folder to the output path and deletes
 * the staging copy. CopyDirectory recurses using IsValidDirectory and IsValidFiles as filters, and
 * IsValidClientLogFiles reads the stored window so that only recent log files are kept.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Upgrade;
using IOPath = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using DirectoryInfo = System.IO.DirectoryInfo;

namespace vCloud.Windows.Views
{
    public static class ClientLogExportHelper
    {
        /// <summary>
        /// Day window read by IsValidClientLogFiles during a copy. It is overwritten by each
        /// CopyClientLogs call.
        /// </summary>
        private static int _exportTimeSpan = 7;
        /// <summary>
        /// Returns true once the zip is written. Any exception in setup, copying or zipping is
        /// logged and gives false, including one thrown inside Task.Run and rethrown by the await.
        /// </summary>
        public static async Task<bool> CopyClientLogs(string outPutDir, int timeSpan)
        {
            try
            {
                _exportTimeSpan = timeSpan;
                var platform = AppManager.Instance.GetManager<IPlatformManager>();
                var vCloudFolder = new DirectoryInfo(platform.VCloudFolder);
                var executeFolder = AppDomain.CurrentDomain.BaseDirectory;
                Logger.WriteLineInfo("Begin copy logs");
                var packageName = "FlyinsonoLog_" + DateTime.Now.ToString("yyyy-MM-dd-HHmmss");
                var outputPath = IOPath.Combine(outPutDir, packageName);
                // The staging folder sits under the vCloud data folder and shares the package name
                // with the zip, which is written to outPutDir as that name plus ".zip".
                var tempPath = IOPath.Combine(vCloudFolder.FullName, packageName);
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ExportLogBegin");
                return await Task.Run(() =>
                {
                    CopyDirectory(vCloudFolder.FullName, tempPath);
                    // Both sources copy into the same staging folder; a file name present in
                    // both is overwritten by the later copy.
                    CopyDirectory(executeFolder, tempPath);
                    var zipFile = outputPath + ".zip";
                    ZipHelper.Zips(tempPath, zipFile);
                    // A failed cleanup is logged inside DeleteAllTempFiles but does not change the
                    // true result.
                    DeleteAllTempFiles(tempPath);
                    Logger.WriteLineInfo("Copy logs end");
                    return true;
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Exception happens while do copy log {ex}");
                return false;
            }
        }

        /// <summary>
        /// Deletes the files, then recurses into subfolders, then removes the folder, because a
        /// non-recursive Directory.Delete fails on a non-empty folder. Any exception is logged and
        /// gives false for that level.
        /// </summary>
        private static bool DeleteAllTempFiles(string path)
        {
            try
            {
                foreach (var file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }
                foreach (var dir in Directory.GetDirectories(path))
                {
                    DeleteAllTempFiles(dir);
                }
                Directory.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Exception happened while delte temp files{ex}");
                return false;
            }
        }

        private static void CopyDirectory(string srcPath, string desPath)
        {
            if (!Directory.Exists(desPath))
            {
                Directory.CreateDirectory(desPath);
            }

            // Existing target files are overwritten. The filter sees the full path, so any file
            // under a folder whose path contains "logs" is treated as a log file.
            foreach (var fileName in Directory.GetFiles(srcPath).Where(c => IsValidFiles(c)))
            {
                var path = IOPath.Combine(desPath, IOPath.GetFileName(fileName));
                File.Copy(fileName, path, true);
            }

            // The test is on the full lowercase path, so one matching ancestor folder admits every
            // subfolder beneath it.
            foreach (var dir in Directory.GetDirectories(srcPath).Where(c => IsValidDirectory(c)))
            {
                var newPath = IOPath.Combine(desPath, IOPath.GetFileNameWithoutExtension(dir));
                CopyDirectory(dir, newPath);
            }
        }

        /// <summary>
        /// A file is kept if it is a recent log file, or if its path contains one of the listed
        /// names. A log older than the window can still pass here, for example an old file whose
        /// path contains "trtc".
        /// </summary>
        private static bool IsValidFiles(string fileName)
        {
            if (!IsValidClientLogFiles(fileName))
            {
                if (fileName.ToLower().Contains("trtc") || (fileName.ToLower().Contains("loginprofile.prof") && fileName.ToLower().Contains("alsaren.vcloud")) || fileName.ToLower().Contains("privacysetting.prof")
                    || fileName.ToLower().Contains("setting.conf") || fileName.ToLower().Contains("usercommonsetting.conf"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        private static bool IsValidDirectory(string fileName)
        {
            return fileName.ToLower().Contains("logs") || fileName.ToLower().Contains("trtc") || fileName.ToLower().Contains("client") ||
                fileName.ToLower().Contains("settings") || fileName.ToLower().Contains("smartplayerlogs") || fileName.ToLower().Contains("smartlogs")
                || fileName.ToLower().Contains("trainingpushapplog");
        }

        private static bool IsValidClientLogFiles(string fileName)
        {
            if (fileName.ToLower().Contains("logs") || fileName.ToLower().Contains("trainingpushapplog"))
            {
                var fileInfo = new System.IO.FileInfo(fileName);
                // With a 7-day window, a file last written 6.5 days ago gives 6.5 and is kept,
                // while one written 8 days ago gives 8 and is dropped.
                if ((DateTime.Now - fileInfo.LastWriteTime).TotalDays <= _exportTimeSpan)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }

        }
    }
}
