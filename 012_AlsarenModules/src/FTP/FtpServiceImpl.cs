/*
 * Moves captured image files bound for FTP through local working folders and uploads them on a
 * background thread. Incoming files are copied either into Temp, where they wait until the current
 * exam changes, or straight into Uploading. Both use per-day subfolders and a file name built from
 * the patient name and a GUID. The upload loop scans Uploading every second, uploads oldest files
 * first with retries, deletes sent files and reports each status to an UploadInfoProvider. Files
 * the provider adds to its failed list are moved into Failed and are moved back when retried.
 * Setting Enable to true subscribes to exam events and starts the thread; setting it to false
 * stops the thread and marks pending files Failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.DataManager.Threads;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.StatusInfoModule.Upload;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.FTP
{
    public class FtpServiceImpl : FtpServiceImplBase
    {
        /// <summary>
        /// Root of all working folders. It is read from the PathManager/UploadRepository resource,
        /// with a fallback default, plus an FtpUpload subfolder; Temp, Uploading and Failed all sit
        /// directly under it.
        /// </summary>
        private static readonly string UploadFolder = Path.Combine(ResourceManager.GetValue<string>("PathManager", "UploadRepository", @"d:\UploadRepository"), "FtpUpload");
        private static readonly string TempFolder = Path.Combine(UploadFolder, "Temp");
        private static readonly string UploadingFolder = Path.Combine(UploadFolder,"Uploading");
        private static readonly string FailedFolder = Path.Combine(UploadFolder, "Failed");
        private Thread _uploadThread;


        /// <summary>
        /// Set by Stop and polled by the upload loop at the start of each pass and before each
        /// folder.
        /// </summary>
        private bool _stop;

        private bool _enable;
        
        /// <summary>
        /// Holds one lock object per day-folder path, created on demand by GetFolderLocker. It
        /// serializes copying files into a folder against listing or moving that folder's files. An
        /// entry is removed when its past-day folder is deleted.
        /// </summary>
        private readonly Dictionary<string, object> _folderLockers = new Dictionary<string, object>();
        /// <summary>
        /// These two locks guard the creation of day folders in Temp and Uploading against their
        /// enumeration by OnCurrentExamChanged and by the upload loop.
        /// </summary>
        private readonly object _tempFolderLocker = new object();
        private readonly object _uploadingFolderLocker = new object();

        /// <summary>
        /// _waitEvent paces the loop through a one-second timeout and wakes it early on Stop;
        /// _stopEvent is set when the loop exits.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Number of upload attempts per file. The constructor overwrites this from the settings,
        /// default 3. If the setting does not parse, TryParse stores 0 and UploadFtpFile makes no
        /// attempt.
        /// </summary>
        private readonly int _maxUploadFailedCount = 1;

        private readonly UploadInfoProvider _uploadInfoProvider;

        public override bool Enable
        {
            get { return _enable; }
            // Only a real change does anything. Enabling subscribes and then calls both handlers
            // once by hand, so the patient name is current and leftover Temp files are moved to
            // Uploading before the thread starts. Disabling stops the thread first, so no upload
            // is running while pending files are marked Failed, and then unsubscribes.
            set
            {
                if (_enable == value) return;
                var examInfoService = ServiceManager.Instance.GetService<IRunningExam>();
                _enable = value;
                if (_enable)
                {
                    _uploadInfoProvider.UploadingFilesChanged += OnUploadingFilesChanged;
                    examInfoService.CurrentPatientChanged += OnCurrentPatientChanged;
                    OnCurrentPatientChanged(examInfoService, EventArgs.Empty);
                    examInfoService.CurrentExamChanged += OnCurrentExamChanged;
                    OnCurrentExamChanged(examInfoService, EventArgs.Empty);
                    Start();
                }
                else
                {
                    Stop();
                    FailAllUploadingFiles();
                    examInfoService.CurrentPatientChanged -= OnCurrentPatientChanged;
                    examInfoService.CurrentExamChanged -= OnCurrentExamChanged;
                    _uploadInfoProvider.UploadingFilesChanged -= OnUploadingFilesChanged;
                }
            }
        }

        public FtpServiceImpl()
        {
            int.TryParse(ServiceManager.AppSettings("MaxUploadFailedCount", "3"), out _maxUploadFailedCount);

            // CanRetry lets the provider allow retries only while the service is enabled. The
            // failed-list handler is attached here rather than in Enable, so failed-file moves
            // keep working while the service is disabled.
            _uploadInfoProvider = new UploadInfoProvider("FTP Storage", CanRetry);
            _uploadInfoProvider.FailedFilesChanged += OnFailedFilesChanged;
            UploadStatusManager.Instance.RegisterUploadInfoProvider(_uploadInfoProvider);
        }

        public override void PostInitialize()
        {
            // Loads files already in Failed into the provider, and only when that folder exists,
            // before subscribing to new clipboard images.
            LoadFailedFiles();
            var clipboardService = ServiceManager.Instance.GetService<IClipboardService>();
            clipboardService.ImageFilesCreated += OnImageFilesCreated;
            base.PostInitialize();
        }

        private void FailAllUploadingFiles()
        {
            // ToList takes a snapshot, so the loop does not enumerate the live collection while
            // statuses change. An error on one file is logged and the remaining files are still
            // processed.
            foreach (var fileInfo in _uploadInfoProvider.UploadingFiles.ToList())
            {
                try
                {
                    _uploadInfoProvider.UpdateFileInfo(fileInfo.FilePath, UploadFileStatus.Failed);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Fail uploading file error :{0}", e.Message);
                }
            }
        }

        private bool CanRetry()
        {
            return _enable;
        }

        private void LoadFailedFiles()
        {
            if(!Directory.Exists(FailedFolder)) return;
            _uploadInfoProvider.LoadFailedFiles(UploadingFolder,FailedFolder, "");
        }

        private void OnUploadingFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e)
        {
            // Only newly added entries flagged Retry are re-queued; other entries keep the status
            // they were added with.
            if(e.AddedItems==null) return;
            foreach (var fileInfo in e.AddedItems)
            {
                if(!fileInfo.Retry) continue;
                _uploadInfoProvider.UpdateFileInfo(fileInfo.FilePath, UploadFileStatus.Queued);
            }
        }

        private void OnFailedFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e)
        {
            // A file leaving the failed list is either retried or discarded. With Retry set, the
            // flag is cleared and the failed copy is moved back to its original path, recreating
            // that folder if needed. It gets a fresh creation time, so the loop's oldest-first
            // order puts it last. If the move fails, the file is reported Failed again. Without
            // Retry, the failed copy is deleted.
            if (e.RemovedItems != null)
            {
                foreach (var fileInfo in e.RemovedItems)
                {
                    // Entries whose failed copy no longer exists are skipped.
                    if(!File.Exists(fileInfo.FailedPath)) continue;
                    if(fileInfo.Retry)
                    {
                        fileInfo.Retry = false;
                        var folder = Path.GetDirectoryName(fileInfo.FilePath);
                        if(string.IsNullOrEmpty(folder)) continue;
                        if(!Directory.Exists(folder))
                        {
                            Directory.CreateDirectory(folder);
                        }
                        try
                        {
                            File.SetAttributes(fileInfo.FailedPath,FileAttributes.Normal);
                            File.Move(fileInfo.FailedPath, fileInfo.FilePath);
                            File.SetCreationTime(fileInfo.FilePath,DateTime.Now);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Move file {0} error: {1}", fileInfo.FilePath, ex.Message);
                            _uploadInfoProvider.UpdateFileInfo(fileInfo.FilePath, UploadFileStatus.Failed);
                        }
                    }
                    else
                    {
                        try
                        {
                            File.SetAttributes(fileInfo.FailedPath, FileAttributes.Normal);
                            File.Delete(fileInfo.FailedPath);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Delete file {0} error: {1}", fileInfo.FilePath, ex.Message);
                        }
                    }
                }
            }

            if (e.AddedItems != null)
            {
                foreach (var fileInfo in e.AddedItems)
                {
                    try
                    {
                        if (!Directory.Exists(FailedFolder))
                        {
                            Directory.CreateDirectory(FailedFolder);
                        }
                        var fileName = Path.GetFileName(fileInfo.FilePath);
                        if (string.IsNullOrEmpty(fileName)) continue;
                        var folderName = GetFolderName(fileInfo.FilePath);
                        var destFolder = Path.Combine(FailedFolder, folderName);
                        if(!Directory.Exists(destFolder))
                        {
                            Directory.CreateDirectory(destFolder);
                        }
                        fileInfo.FailedPath = Path.Combine(destFolder, fileName);
                        File.SetAttributes(fileInfo.FilePath, FileAttributes.Normal);
                        File.Move(fileInfo.FilePath, fileInfo.FailedPath);
                        File.SetCreationTime(fileInfo.FailedPath, DateTime.Now);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Move file {0} to failed folder error:{1}", fileInfo.FilePath, ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the name of the file's direct parent folder only, such as a day folder, or an
        /// empty string when the file has none.
        /// </summary>
        private string GetFolderName(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            if(fileInfo.Directory != null)
                return fileInfo.Directory.Name;
            return string.Empty;
        }

        /// <summary>
        /// Returns the same lock object for the same path on every call, creating it on first
        /// request under the dictionary's own lock.
        /// </summary>
        private object GetFolderLocker(string path)
        {
            lock (_folderLockers)
            {
                object locker;
                if (!_folderLockers.TryGetValue(path, out locker))
                    _folderLockers[path] = locker = new object();
                return locker;
            }
        }

        /// <summary>
        /// Builds a unique name in the target folder from the current patient name and an
        /// upper-case 32-digit GUID, keeping the source extension: a .jpg becomes
        /// [&lt;name&gt;]-&lt;32 hex digits&gt;.jpg. _patientName is whatever
        /// OnCurrentPatientChanged last stored.
        /// </summary>
        private string GetDestFilePath(DirectoryInfo folder, FileInfo file)
        {
            return Path.Combine(folder.FullName,
                string.Format("[{0}]-{1}", PatientUtilities.GetValidPatientName(_patientName), Guid.NewGuid().ToString("N").ToUpperInvariant() + file.Extension));
        }

        /// <summary>
        /// The day folder is created under the Uploading lock and the copy runs under the day
        /// folder's own lock. The upload loop lists a folder under that same lock, so its listing
        /// waits for a running copy.
        /// </summary>
        private void SaveToUploadingFolder(string filePath)
        {
            var datedFolder = new DirectoryInfo(Path.Combine(UploadingFolder,DateTime.Now.ToString("yyyyMMdd")));
            var fileInfo = new FileInfo(filePath);

            lock(_uploadingFolderLocker)
            {
                if(!datedFolder.Exists)
                {
                    datedFolder.Create();
                }

                lock (_folderLockers)
                if (!_folderLockers.ContainsKey(datedFolder.FullName))
                    _folderLockers.Add(datedFolder.FullName,new object());
            }

            lock(GetFolderLocker(datedFolder.FullName))
            {
                var destFile = GetDestFilePath(datedFolder, fileInfo);
                // The file is registered as Queued before the copy. The fresh creation time places
                // it after the files already waiting.
                _uploadInfoProvider.UpdateFileInfo(destFile, UploadFileStatus.Queued);
                fileInfo.CopyTo(destFile);
                File.SetCreationTime(destFile, DateTime.Now);
            }
        }

        /// <summary>
        /// Follows the same steps as SaveToUploadingFolder, but targets Temp and does not register
        /// the file with the provider; these files wait there for OnCurrentExamChanged.
        /// </summary>
        private void SaveToTempFolder(string filePath)
        {
            var datedFolder = new DirectoryInfo(Path.Combine(TempFolder, DateTime.Now.ToString("yyyyMMdd")));
            var fileInfo = new FileInfo(filePath);

            lock (_tempFolderLocker)
            {
                if (!datedFolder.Exists)
                {
                    datedFolder.Create();
                }

                lock (_folderLockers)
                if (!_folderLockers.ContainsKey(datedFolder.FullName))
                    _folderLockers.Add(datedFolder.FullName, new object());
            }

            lock (GetFolderLocker(datedFolder.FullName))
            {
                var destFile = GetDestFilePath(datedFolder, fileInfo);
                fileInfo.CopyTo(destFile);
                File.SetCreationTime(destFile, DateTime.Now);
            }
        }

        /// <summary>
        /// Only FTP-bound files are handled. The source is deleted afterwards unless it should stay
        /// locally, and only once the copy succeeded.
        /// </summary>
        private void OnImageFilesCreated(object sender, ImageFilesCreatedEventArgs e)
        {
            var isFtpDestination = e.StoreDestination == StoreDestinationEnum.Ftp;
            if (!isFtpDestination) return;
            
            // saved turns true only after the copy returns, so a failed copy leaves the source in
            // place; the copy's exception still propagates after the finally block.
            var saved = false;
            try
            {
                // Files marked for upload after the exam ends are held in Temp; all others go
                // straight to Uploading.
                if (e.UploadAfterEndExam)
                {
                    SaveToTempFolder(e.FilePath);
                }
                else
                {
                    SaveToUploadingFolder(e.FilePath);
                }
                saved = true;
            }
            finally
            {
                if (!e.KeepInLocalMachine && saved)
                {
                    try
                    {
                        File.SetAttributes(e.FilePath, FileAttributes.Normal);
                        File.Delete(e.FilePath);
                    }
                    catch (Exception exception)
                    {
                        Logger.WriteLineError("Delete file error :{0}",exception);
                    }
                }
            }
        }

        private string _patientName;

        /// <summary>
        /// Keeps the last known patient name. A null sender or a null patient leaves the previous
        /// name unchanged.
        /// </summary>
        private void OnCurrentPatientChanged(object sender, EventArgs eventArgs)
        {
            var examService = (IRunningExam)sender;
            if (examService != null && examService.CurrentPatient != null)
            {
                _patientName = examService.CurrentPatient.FullName;
            }
        }

        /// <summary>
        /// Moves every file from each Temp day folder into the Uploading day folder of the same
        /// name, creating it if needed, and gives each file a fresh creation time. Folder lists are
        /// taken under the Temp lock and file lists under the folder's lock, and each move holds
        /// the target folder's lock. A Temp day folder other than today's that ends up empty is
        /// deleted and its lock entry dropped.
        /// </summary>
        private void OnCurrentExamChanged(object sender, EventArgs e)
        {
            if (!Directory.Exists(TempFolder)) return;

            var tempDir = new DirectoryInfo(TempFolder);
            DirectoryInfo[] datedFolders;

            lock (_tempFolderLocker)
            {
                datedFolders = tempDir.GetDirectories();
            }
            foreach (var folder in datedFolders)
            {
                var datedFolder = new DirectoryInfo(Path.Combine(UploadingFolder, folder.Name));
                lock (_uploadingFolderLocker)
                {
                    if (!datedFolder.Exists)
                    {
                        datedFolder.Create();
                    }
                }
                // These two calls only make sure lock entries exist for both folders.
                GetFolderLocker(datedFolder.FullName);
                GetFolderLocker(folder.FullName);

                FileInfo[] files;
                lock (GetFolderLocker(folder.FullName))
                {
                    files = folder.GetFiles();
                }
                foreach (var fileInfo in files)
                {
                    var file = Path.Combine(datedFolder.FullName, fileInfo.Name);
                    lock (GetFolderLocker(datedFolder.FullName))
                    {
                        fileInfo.MoveTo(file);
                        File.SetCreationTime(file,DateTime.Now);
                    }
                }
                var today = DateTime.Now.ToString("yyyyMMdd");
                if (folder.Name != today && folder.GetFiles().Length == 0)
                {
                    folder.Delete();
                    lock (_folderLockers)
                    if(_folderLockers.ContainsKey(folder.FullName))
                        _folderLockers.Remove(folder.FullName);
                }
            }
        }

        /// <summary>
        /// Stop runs first, so a previous upload thread is ended before a new one is created. Both
        /// events are reset so the new loop waits on its timer and a later Stop waits for it again.
        /// </summary>
        private void Start()
        {
            Stop();

            SetConnection();
            _stop = false;

            _waitEvent.Reset();
            _stopEvent.Reset();

            _uploadThread = ThreadManager.Create("FTPUploadThread", FtpUpload, null, ThreadPriority.Lowest);
        }

        /// <summary>
        /// Calls the uploader up to _maxUploadFailedCount times and stops at the first success.
        /// With a count of 3, two failures followed by a success make three calls and return true.
        /// Returns false when there is no uploader.
        /// </summary>
        private bool UploadFtpFile(string folderName, string filePath)
        {
            var uploadSuccess = false;
            if (FtpUploader != null)
            {
                var failedCount = 0;
                while (failedCount < _maxUploadFailedCount)
                {
                    uploadSuccess = FtpUploader.Upload(folderName, filePath);
                    if (uploadSuccess) break;
                    failedCount++;
                }
            }
            return uploadSuccess;
        }

        /// <summary>
        /// Runs once a second until _waitEvent is set or _stop is seen. Each pass lists the
        /// Uploading day folders, marks all of a folder's files Queued, and then uploads them
        /// oldest first, one at a time under UploaderLocker. A sent file is deleted and then
        /// reported Finished; a failed file stays in place and is reported Failed. An exception
        /// ends only the current pass.
        /// </summary>
        private uint FtpUpload(object obj)
        {
            while (!_waitEvent.WaitOne(1000))
            {
                try
                {
                    if (_stop) break;
                    var uploadingFolder = new DirectoryInfo(UploadingFolder);

                    if (!uploadingFolder.Exists)
                    {
                        uploadingFolder.Create();
                    }
                    DirectoryInfo[] folders;
                    lock (_uploadingFolderLocker)
                    {
                       folders = uploadingFolder.GetDirectories();  
                    }
                    foreach (var folder in folders.Where(x=> x.FullName != TempFolder))
                    {
                        if (_stop) break;
                        GetFolderLocker(folder.FullName);
                        FileInfo[] files;
                        lock (GetFolderLocker(folder.FullName))
                        {
                            files = folder.GetFiles().OrderBy(x => x.CreationTime).ToArray();
                        }
                        foreach (var fileInfo in files)
                        {
                            _uploadInfoProvider.UpdateFileInfo(fileInfo.FullName, UploadFileStatus.Queued);
                        }
                        foreach (var fileInfo in files)
                        {
                            lock (UploaderLocker)
                            {
                                // Without an uploader the file is skipped and keeps its Queued
                                // status until a later pass.
                                if (FtpUploader != null)
                                {
                                    _uploadInfoProvider.UpdateFileInfo(fileInfo.FullName, UploadFileStatus.Uploading);
                                    if(UploadFtpFile(folder.Name, fileInfo.FullName))
                                    {
                                        try
                                        {
                                            File.SetAttributes(fileInfo.FullName, FileAttributes.Normal);
                                            File.Delete(fileInfo.FullName);
                                            _uploadInfoProvider.UpdateFileInfo(fileInfo.FullName, UploadFileStatus.Finished);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.WriteLineError("Delete file error {0}", ex);
                                        }
                                    }
                                    else
                                    {
                                        _uploadInfoProvider.UpdateFileInfo(fileInfo.FullName, UploadFileStatus.Failed);
                                    }
                                }
                            }
                        }
                        // A past-day folder is deleted once it is empty, along with its lock
                        // entry; today's folder is kept because new files still arrive there.
                        var today = DateTime.Now.ToString("yyyyMMdd");
                        if (folder.Name != today && folder.GetFiles().Length == 0)
                        {
                            folder.Delete();
                            lock (_folderLockers)
                            if(_folderLockers.ContainsKey(folder.FullName))
                                _folderLockers.Remove(folder.FullName);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Ftp Upload error: {0}", ex);
                }

            }
            _stopEvent.Set();
            return 0;
        }

        /// <summary>
        /// Signals the loop to exit and aborts any running upload. It then waits up to one second
        /// for the loop to set _stopEvent, aborting the thread if it does not. _stopEvent is left
        /// set.
        /// </summary>
        private void Stop()
        {
            _stop = true;
            _waitEvent.Set();
            FtpUploader.Abort();

            if (_uploadThread != null)
            {
                if (!_stopEvent.WaitOne(1000))
                {
                    try
                    {
                        _uploadThread.Abort();
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError("Error when stop upload thread: {0}", e.Message);
                    }
                }
            }
            _stopEvent.Set();
        }
    }
}
