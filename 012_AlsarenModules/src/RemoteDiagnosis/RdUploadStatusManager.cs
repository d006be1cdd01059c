/*
 * Tracks remote-diagnosis upload files through an UploadInfoProvider registered with the shared
 * UploadStatusManager, and keeps the files on disk in step with their status. The constructor
 * removes empty subfolders under Uploading and reloads "*.rd" files from Failed. Callers report
 * progress through Waiting, Uploading, Done and Fail, all under one lock that the uploading-list
 * handler also takes. When the provider adds failed files, they move under Failed; when it removes
 * them, they move back for a retry or are deleted. Each move or delete also acts on the matching
 * ".png" and ".xml" companion files.
 */
using System;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.StatusInfoModule.Upload;

namespace Alsaren.Modules.RemoteDiagnosis
{
    internal class RdUploadStatusManager
    {
        /// <summary>
        /// Root folder: the PathManager "UploadRepository" setting, or the fallback given in the
        /// call, with "RemoteDiagnosis" appended.
        /// </summary>
        private static readonly string UploadFolder =
            Path.Combine(ResourceManager.GetValue<string>("PathManager", "UploadRepository", @"d:\UploadRepository"),
                         "RemoteDiagnosis");

        private static readonly string UploadingFolder = Path.Combine(UploadFolder, "Uploading");

        private static readonly string FailedFolder = Path.Combine(UploadFolder, "Failed");
        /// <summary>
        /// Created and registered once in the constructor; every status change and file event in
        /// this class goes through it.
        /// </summary>
        private readonly UploadInfoProvider _uploadInfoProvider;

        /// <summary>
        /// Serialises the status updates from the public methods with those made in
        /// OnUploadingFilesChanged.
        /// </summary>
        private readonly object _updateLocker = new object();
        private bool _enable;

        /// <summary>
        /// Switching this on subscribes to UploadingFilesChanged and switching it off unsubscribes.
        /// The inequality check stops a repeated true from adding the handler twice. The value is
        /// also what CanRetry returns to the provider.
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    if (_enable)
                    {
                        _uploadInfoProvider.UploadingFilesChanged += OnUploadingFilesChanged;
                    }
                    else
                    {
                        _uploadInfoProvider.UploadingFilesChanged -= OnUploadingFilesChanged;
                    }
                }
            }
        }

        public RdUploadStatusManager()
        {
            // CanRetry is passed as a delegate, so the provider reads the current Enable value
            // each time it asks.
            _uploadInfoProvider = new UploadInfoProvider("vCloud", CanRetry);
            _uploadInfoProvider.FailedFilesChanged += OnFailedFilesChanged;
            UploadStatusManager.Instance.RegisterUploadInfoProvider(_uploadInfoProvider);
            // Only direct subfolders of Uploading that contain no files are removed; folders that
            // still hold files stay.
            if (Directory.Exists(UploadingFolder))
            {
                var folders = Directory.GetDirectories(UploadingFolder);
                foreach (var folder in folders)
                {
                    var directoryInfo = new DirectoryInfo(folder);
                    if (directoryInfo.GetFiles().Length == 0)
                    {
                        directoryInfo.Delete();
                    }
                }
            }
            // Failed files are loaded only when the Failed folder exists, using the Uploading and
            // Failed roots and the "*.rd" pattern.
            if (Directory.Exists(FailedFolder))
            {
                _uploadInfoProvider.LoadFailedFiles(UploadingFolder, FailedFolder, "*.rd");
            }
        }

        /// <summary>
        /// Returns the name of the file's immediate parent folder, or an empty string when there is
        /// none; Path.Combine then leaves FailedFolder unchanged.
        /// </summary>
        private string GetFolderName(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            if (fileInfo.Directory != null)
            {
                return fileInfo.Directory.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Deletes the main file and its ".png" and ".xml" companions; each failure is only logged,
        /// so a missing companion does not stop the rest.
        /// </summary>
        private void DeleteFiles(string file)
        {
            DeleteFile(file);
            var pngFile = file + ".png";
            DeleteFile(pngFile);
            var xmlFile = file + ".xml";
            DeleteFile(xmlFile);
        }

        private void DeleteFile(string file)
        {
            try
            {
                Logger.ForceWriteLine("Delete file {0}", file);
                // Resets the attributes to Normal first, so a read-only file can still be deleted.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Delete file {0} error: {1}", file, e);
            }
        }

        /// <summary>
        /// Moves the ".png" and ".xml" companions first and the main file last, each with its own
        /// logged error handling.
        /// </summary>
        private void MoveFiles(string source, string dest)
        {
            var pngFile = source + ".png";
            var pngDest = dest + ".png";
            MoveFile(pngFile, pngDest);
            var xmlFile = source + ".xml";
            var xmlDest = dest + ".xml";
            MoveFile(xmlFile, xmlDest);
            MoveFile(source, dest);
        }

        /// <summary>
        /// After a move the destination's creation time is set to now; any failure, such as an
        /// existing destination, is logged and not thrown.
        /// </summary>
        private void MoveFile(string source, string dest)
        {
            try
            {
                Logger.ForceWriteLine("Move file {0} to {1}", source, dest);
                File.SetAttributes(source, FileAttributes.Normal);
                File.Move(source, dest);
                File.SetCreationTime(dest, DateTime.Now);
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Move file {0} error:{1}", source, e);
            }
        }

        /// <summary>
        /// Runs only while Enable is true. Added entries flagged Retry are set back to Waiting
        /// under the update lock.
        /// </summary>
        private void OnUploadingFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e)
        {
            if (e.AddedItems != null)
            {
                lock (_updateLocker)
                {
                    foreach (var fileInfo in e.AddedItems)
                    {
                        if (fileInfo.Retry)
                        {
                            _uploadInfoProvider.UpdateFileInfo(fileInfo.FilePath, UploadFileStatus.Waiting);
                        }
                    }
                }
            }
        }

        private void OnFailedFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var fileInfo in e.RemovedItems)
                {
                    // A removed entry whose failed copy is still on disk is either moved back to
                    // its original path, if it is flagged Retry, or deleted with its companions.
                    // The flag is cleared before the move.
                    if (File.Exists(fileInfo.FailedPath))
                    {
                        if (fileInfo.Retry)
                        {
                            fileInfo.Retry = false;
                            var destFolder = Path.GetDirectoryName(fileInfo.FilePath);
                            if (!string.IsNullOrEmpty(destFolder))
                            {
                                if (!Directory.Exists(destFolder))
                                {
                                    Directory.CreateDirectory(destFolder);
                                }
                                MoveFiles(fileInfo.FailedPath, fileInfo.FilePath);
                            }
                        }
                        else
                        {
                            DeleteFiles(fileInfo.FailedPath);
                        }
                    }
                }
            }
            // Each added entry is moved into Failed under a folder named after its parent, and
            // that target is kept in FailedPath. Example: "Uploading\abc\img.rd" becomes
            // "Failed\abc\img.rd", and "img.rd.png" and "img.rd.xml" move beside it.
            if (e.AddedItems != null)
            {
                foreach (var fileInfo in e.AddedItems)
                {
                    if (!Directory.Exists(FailedFolder))
                    {
                        Directory.CreateDirectory(FailedFolder);
                    }
                    var fileName = Path.GetFileName(fileInfo.FilePath);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        var folderName = GetFolderName(fileInfo.FilePath);
                        var folderPath = Path.Combine(FailedFolder, folderName);
                        if (!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }
                        fileInfo.FailedPath = Path.Combine(folderPath, fileName);
                        MoveFiles(fileInfo.FilePath, fileInfo.FailedPath);
                    }
                }
            }
        }

        public void Waiting(string filePath)
        {
            lock (_updateLocker)
            {
                _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Waiting);
            }
        }

        public void Uploading(string filePath)
        {
            lock (_updateLocker)
            {
                _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Uploading);
            }
        }

        /// <summary>
        /// The status becomes Done only for a path that is still tracked, but the file and its
        /// companions are deleted in every case.
        /// </summary>
        public void Done(string filePath)
        {
            lock (_updateLocker)
            {
                if (_uploadInfoProvider.UploadingFiles.Any(x => x.FilePath == filePath))
                {
                    _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Done);
                }
                DeleteFiles(filePath);
            }
        }

        public void DoneAll()
        {
            lock (_updateLocker)
            {
                // Loops over a snapshot array, not over the live UploadingFiles collection; each
                // tracked path is marked Done and its files deleted.
                var filePaths = _uploadInfoProvider.UploadingFiles.Select(x => x.FilePath).ToArray();
                foreach (string filePath in filePaths)
                {
                    _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Done);
                    DeleteFiles(filePath);
                }
            }
        }

        /// <summary>
        /// Only tracked paths are marked Failed. No file moves here; the move happens in
        /// OnFailedFilesChanged when the provider lists the entry as added.
        /// </summary>
        public void Fail(string filePath)
        {
            lock (_updateLocker)
            {
                if (_uploadInfoProvider.UploadingFiles.Any(x => x.FilePath == filePath))
                {
                    _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Failed);
                }
            }
        }

        public void FailAll()
        {
            lock (_updateLocker)
            {
                var filePaths = _uploadInfoProvider.UploadingFiles.Select(x => x.FilePath).ToArray();
                foreach (string filePath in filePaths)
                {
                    _uploadInfoProvider.UpdateFileInfo(filePath, UploadFileStatus.Failed);
                }
            }
        }

        /// <summary>
        /// Retrying is allowed only while this manager is enabled.
        /// </summary>
        private bool CanRetry()
        {
            return Enable;
        }
    }
}
