/*
 * Queues DICOM images from the clipboard service for upload to a storage SCP and moves them
 * through a folder tree on disk. New images are copied into a day folder under Uploading, or under
 * Temp when they should wait for the exam to end; an exam change moves Temp files into Uploading.
 * While enabled, a low-priority background thread checks the Uploading day folders about once a
 * second and sends files oldest first. A sent file is deleted, and its status is reported through
 * an UploadInfoProvider. Files in the provider's failed list are moved into Failed, and are moved
 * back or deleted when they leave that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using Alsaren.DataManager.Threads;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ClipboardModule.CustomEventArgs;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.StatusInfoModule.Upload;
using Alsaren.Models.Dicom.Storage;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Modules.Dicom
{
    internal class DicomUploader
    {
        /// <summary>
        /// Root of the tree, taken from the "PathManager"/"UploadRepository" resource with a
        /// fallback drive path. Temp, Uploading and Failed below it each hold subfolders named by
        /// day in yyyyMMdd form.
        /// </summary>
        private static readonly string UploadFolder = Path.Combine(ResourceManager.GetValue<string>("PathManager", "UploadRepository", @"d:\UploadRepository"), @"DicomUpload");
        private static readonly string TempFolder = Path.Combine(UploadFolder, "Temp");
        private static readonly string UploadingFolder = Path.Combine(UploadFolder, "Uploading");
        private static readonly string FailedFolder = Path.Combine(UploadFolder, "Failed");
        /// <summary>
        /// Static, so it is shared by every instance; GetDestFilePath puts it into each queued file
        /// name.
        /// </summary>
        private static string _patientName = string.Empty;
        /// <summary>
        /// One lock object per day folder, keyed by full path. It is filled lazily by
        /// GetFolderLocker, and an entry is dropped when its folder is deleted.
        /// </summary>
        private readonly Dictionary<string, object> _folderLockers = new Dictionary<string, object>();
        private readonly object _tempFolderLocker = new object();
        private readonly object _uploadingFolderLocker = new object();
        private Thread _uploadThread;
        private readonly IDicomService _dicomService;
        private bool _enable;
        /// <summary>
        /// Serves both as the stop signal and as the poll timer: the upload loop waits on it for
        /// one second per pass and exits once it is set.
        /// </summary>
        private readonly ManualResetEvent _waitEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set by the upload thread as its loop ends, so Stop can tell whether the thread finished
        /// within its timeout.
        /// </summary>
        private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// Number of StoreToScp attempts per file in one pass. The constructor overwrites it from
        /// the "MaxUploadFailedCount" setting, whose default is "3".
        /// </summary>
        private readonly int _maxUploadFailedCount = 1;
        private readonly UploadInfoProvider _uploadInfoProvider;
        private bool _stop;
        /// <summary>
        /// Held for the whole status-update and send of each file, so no other holder of this lock
        /// runs during an upload.
        /// </summary>
        protected object UploaderLocker = new object();
        internal bool Enable
        {
            get
            {
                return _enable;
            }
            // Enabling subscribes first and then calls both handlers once by hand, so files left
            // in Temp are moved and the patient name is current before the thread starts.
            // Disabling stops the thread before marking the remaining files failed, so the thread
            // cannot mark them again.
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    var currentExam = ServiceManager.Instance.GetService<IRunningExam>();
                    if (_enable)
                    {
                        _uploadInfoProvider.UploadingFilesChanged += OnUploadingFilesChanged;
                        currentExam.CurrentExamChanged += OnCurrentExamChanged;
                        OnCurrentExamChanged(currentExam, EventArgs.Empty);
                        currentExam.CurrentPatientChanged += OnCurrentPatientChanged;
                        OnCurrentPatientChanged(currentExam, EventArgs.Empty);
                        Start();
                    }
                    else
                    {
                        Stop();
                        FailAllUploadingFiles();
                        currentExam.CurrentExamChanged -= OnCurrentExamChanged;
                        currentExam.CurrentPatientChanged -= OnCurrentPatientChanged;
                        _uploadInfoProvider.UploadingFilesChanged -= OnUploadingFilesChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Failed files are loaded and the failed-list handler is attached before the clipboard
        /// subscription, so earlier failures are known before any new image arrives.
        /// </summary>
        internal DicomUploader(IDicomService dicomService)
        {
            _uploadInfoProvider = new UploadInfoProvider("DICOM Storage", CanRetry);
            _uploadInfoProvider.FailedFilesChanged += OnFailedFilesChanged;
            int.TryParse(ServiceManager.AppSettings("MaxUploadFailedCount", "3"), out _maxUploadFailedCount);
            UploadStatusManager.Instance.RegisterUploadInfoProvider(_uploadInfoProvider);
            LoadFailedFiles();
            _dicomService = dicomService;
            var clipboardService = ServiceManager.Instance.GetService<ClipboardModule.IClipboardService>();
            clipboardService.ImageFilesCreated += OnImageFilesCreated;
        }

        /// <summary>
        /// Iterates a snapshot list; a file whose update throws is logged and the loop goes on with
        /// the rest.
        /// </summary>
        private void FailAllUploadingFiles()
        {
            foreach (var file in _uploadInfoProvider.UploadingFiles.ToList())
            {
                try
                {
                    _uploadInfoProvider.UpdateFileInfo(file.FilePath, UploadFileStatus.UploadFailed);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Fail uploading file error :{0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Both events are reset because a previous Stop leaves them set; without this, the new
        /// thread's first wait would return at once and the thread would exit.
        /// </summary>
        private void Start()
        {
            _stop = false;
            _waitEvent.Reset();
            _stopEvent.Reset();
            _uploadThread = ThreadManager.Create("DicomUploadThread", DicomUpload, null, ThreadPriority.Lowest);
        }

        /// <summary>
        /// Tries up to _maxUploadFailedCount times and stops at the first success. With a count of
        /// 3, three failures make three calls and return false; success on the second try makes two
        /// calls and returns true.
        /// </summary>
        private bool UploadDicomFile(string filePath)
        {
            var result = false;
            var count = 0;
            while (count < _maxUploadFailedCount)
            {
                result = _dicomService.StoreToScp(filePath);
                if (result)
                {
                    break;
                }
                count++;
            }
            return result;
        }

        /// <summary>
        /// Each pass lists the day folders, then sends each folder's files in creation-time order.
        /// Every listed file is first marked Idle, then Uploading, then Completed after deletion or
        /// UploadFailed. Exceptions are logged so that one bad pass doesn't end the thread.
        /// </summary>
        private uint DicomUpload(object obj)
        {
            while (!_waitEvent.WaitOne(1000))
            {
                try
                {
                    if (_stop)
                    {
                        break;
                    }
                    var di = new DirectoryInfo(UploadingFolder);
                    if (!di.Exists)
                    {
                        di.Create();
                    }
                    DirectoryInfo[] daysFolders;
                    // Lists the folders under the same lock SaveToUploadingFolder and
                    // OnCurrentExamChanged hold while creating day folders.
                    lock (_uploadingFolderLocker)
                    {
                        daysFolders = di.GetDirectories();
                    }
                    foreach (var day in daysFolders.Where(x => x.FullName != TempFolder))
                    {
                        if (_stop)
                        {
                            break;
                        }
                        FileInfo[] files;
                        // Listing under the folder's lock means a file still being copied in by
                        // SaveToUploadingFolder is never picked up half written.
                        lock (GetFolderLocker(day.FullName))
                        {
                            files = day.GetFiles().OrderBy(x => x.CreationTime).ToArray();
                        }
                        foreach (var file in files)
                        {
                            _uploadInfoProvider.UpdateFileInfo(file.FullName, UploadFileStatus.Idle);
                        }
                        foreach (var file in files)
                        {
                            lock (UploaderLocker)
                            {
                                _uploadInfoProvider.UpdateFileInfo(file.FullName, UploadFileStatus.Uploading);
                                if (UploadDicomFile(file.FullName))
                                {
                                    
                                    try
                                    {
                                        // The attribute is cleared first because a read-only file
                                        // can't be deleted.
                                        File.SetAttributes(file.FullName, FileAttributes.Normal);
                                        File.Delete(file.FullName);
                                        _uploadInfoProvider.UpdateFileInfo(file.FullName, UploadFileStatus.Completed);
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLineError("Delete file error {0}", ex);
                                    }
                                }
                                else
                                {
                                    _uploadInfoProvider.UpdateFileInfo(file.FullName, UploadFileStatus.UploadFailed);
                                }
                            }
                        }
                        // Only a past day's folder is removed once it is empty; today's folder is
                        // kept because new files may still arrive in it. Its locker entry goes
                        // too, so the dictionary doesn't grow by one per day.
                        var now = DateTime.Now.ToString("yyyyMMdd");
                        if (now != day.Name && day.GetFiles().Length == 0)
                        {
                            day.Delete();
                            lock (_folderLockers)
                            {
                                _folderLockers.Remove(day.FullName);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("DICOM Upload error: {0}", ex);
                }
            }
            _stopEvent.Set();
            return 0;
        }

        /// <summary>
        /// Asks the loop to end and wakes it from its wait. If the thread hasn't signalled
        /// _stopEvent within one second, it is aborted. _stopEvent is then set in every case.
        /// </summary>
        private void Stop()
        {
            _stop = true;
            _waitEvent.Set();
            if (_uploadThread != null)
            {
                if (!_stopEvent.WaitOne(1000))
                {
                    try
                    {
                        _uploadThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Error when stop upload thread: {0}", ex.Message);
                    }
                }
            }
            _stopEvent.Set();
        }

        /// <summary>
        /// Creates the lock object on the first request for a path; later calls with the same full
        /// path get that same object.
        /// </summary>
        private object GetFolderLocker(string folderPath)
        {
            lock (_folderLockers)
            {
                object locker;
                if (!_folderLockers.TryGetValue(folderPath, out locker))
                {
                    locker = new object();
                    _folderLockers.Add(folderPath, locker);
                }
                return locker;
            }
        }

        /// <summary>
        /// Returns the name of the file's parent folder, which for queued files is the yyyyMMdd day
        /// folder; returns empty when there is no parent.
        /// </summary>
        private string GetFolderName(string filePath)
        {
            var file = new FileInfo(filePath);
            return file.Directory != null ? file.Directory.Name : string.Empty;
        }

        /// <summary>
        /// Gives a fresh unique name in the target folder. A source "a.dcm" becomes "[&lt;valid
        /// patient name&gt;]-&lt;32 upper-case hex digits&gt;.dcm", so two copies of one file never
        /// collide.
        /// </summary>
        private string GetDestFilePath(DirectoryInfo folder, FileInfo file)
        {
            return Path.Combine(folder.FullName, string.Format("[{0}]-{1}",
                                                               PatientUtilities.GetValidPatientName(_patientName),
                                                               Guid.NewGuid().ToString("N").ToUpperInvariant() +
                                                               file.Extension));
        }

        /// <summary>
        /// Passed to the provider as its retry check; it follows whether storage is enabled on the
        /// DICOM service.
        /// </summary>
        private bool CanRetry()
        {
            return _dicomService.StorageEnable;
        }

        /// <summary>
        /// Restores the failed list from the Failed folder, with Uploading given as the place files
        /// return to, using the DICOM upload schema.
        /// </summary>
        private void LoadFailedFiles()
        {
            if (Directory.Exists(FailedFolder))
            {
                _uploadInfoProvider.LoadFailedFiles(UploadingFolder, FailedFolder, DicomConstants.UploadFileSchema);
            }
        }

        /// <summary>
        /// A file added back with its Retry flag set is reset to Idle, so it shows as waiting for
        /// the next pass.
        /// </summary>
        private void OnUploadingFilesChanged(object sender, Infrastructure.Collections.CollectionChangedArgs<UploadFileInfo> e)
        {
            if (e.AddedItems != null)
            {
                foreach (var uploadFileInfo in e.AddedItems)
                {
                    if (uploadFileInfo.Retry)
                    {
                        _uploadInfoProvider.UpdateFileInfo(uploadFileInfo.FilePath, UploadFileStatus.Idle);
                    }
                }
            }
        }

        /// <summary>
        /// Removed items undo the move into Failed: a retried file goes back to its original path,
        /// and any other file's failed copy is deleted. Added items are moved from their Uploading
        /// path into Failed under the same day-folder name, and FailedPath records where they went.
        /// </summary>
        private void OnFailedFilesChanged(object sender, Infrastructure.Collections.CollectionChangedArgs<UploadFileInfo> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var uploadFileInfo in e.RemovedItems)
                {
                    if (File.Exists(uploadFileInfo.FailedPath))
                    {
                        if (uploadFileInfo.Retry)
                        {
                            // The flag is cleared before the move, so the file is treated as a
                            // retry only once.
                            uploadFileInfo.Retry = false;
                            var dirPath = Path.GetDirectoryName(uploadFileInfo.FilePath);
                            if (!String.IsNullOrEmpty(dirPath))
                            {
                                if (!Directory.Exists(dirPath))
                                {
                                    Directory.CreateDirectory(dirPath);
                                }
                                try
                                {
                                    File.SetAttributes(uploadFileInfo.FailedPath, FileAttributes.Normal);
                                    File.Move(uploadFileInfo.FailedPath, uploadFileInfo.FilePath);
                                    // Stamped with the current time, so the creation-time sort
                                    // puts the retried file after the files already waiting in its
                                    // folder.
                                    File.SetCreationTime(uploadFileInfo.FilePath, DateTime.Now);
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLineError("Move file {0} error: {1}", uploadFileInfo.FilePath, ex.Message);
                                    // When the move back fails the file is marked failed again
                                    // instead of being left in an unknown state.
                                    _uploadInfoProvider.UpdateFileInfo(uploadFileInfo.FilePath,UploadFileStatus.UploadFailed);
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                File.SetAttributes(uploadFileInfo.FailedPath, FileAttributes.Normal);
                                File.Delete(uploadFileInfo.FailedPath);
                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLineError("Delete file {0} error: {1}", uploadFileInfo.FilePath, ex.Message);
                            }
                        }
                    }
                }
            }
            if (e.AddedItems != null)
            {
                foreach (var uploadFileInfo in e.AddedItems)
                {
                    try
                    {
                        if (!Directory.Exists(FailedFolder))
                        {
                            Directory.CreateDirectory(FailedFolder);
                        }
                        var fileName = Path.GetFileName(uploadFileInfo.FilePath);
                        if (!String.IsNullOrEmpty(fileName))
                        {
                            var folderName = GetFolderName(uploadFileInfo.FilePath);
                            var dirPath = Path.Combine(FailedFolder, folderName);
                            if (!Directory.Exists(dirPath))
                            {
                                Directory.CreateDirectory(dirPath);
                            }
                            uploadFileInfo.FailedPath = Path.Combine(dirPath, fileName);
                            File.SetAttributes(uploadFileInfo.FilePath, FileAttributes.Normal);
                            File.Move(uploadFileInfo.FilePath, uploadFileInfo.FailedPath);
                            File.SetCreationTime(uploadFileInfo.FailedPath, DateTime.Now);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Move file {0} to failed folder error:{1}", uploadFileInfo.FilePath, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Creates today's folder under the shared uploading lock, then copies under that folder's
        /// own lock. The file is registered as Idle before the copy, and stamped with the current
        /// time so upload order follows queue order.
        /// </summary>
        private void SaveToUploadingFolder(string filePath)
        {
            var todayFolder = new DirectoryInfo(Path.Combine(UploadingFolder, DateTime.Now.ToString("yyyyMMdd")));
            var file = new FileInfo(filePath);
            lock (_uploadingFolderLocker)
            {
                if (!todayFolder.Exists)
                {
                    todayFolder.Create();
                }
            }
            lock (GetFolderLocker(todayFolder.FullName))
            {
                var destFilePath = GetDestFilePath(todayFolder, file);
                _uploadInfoProvider.UpdateFileInfo(destFilePath, UploadFileStatus.Idle);
                file.CopyTo(destFilePath);
                File.SetCreationTime(destFilePath, DateTime.Now);
            }
        }

        /// <summary>
        /// Same as SaveToUploadingFolder but into Temp, with no status registration. These files
        /// stay there until OnCurrentExamChanged moves them to Uploading.
        /// </summary>
        private void SaveToTempFolder(string filePath)
        {
            var todayFolder = new DirectoryInfo(Path.Combine(TempFolder, DateTime.Now.ToString("yyyyMMdd")));
            var file = new FileInfo(filePath);
            lock (_tempFolderLocker)
            {
                if (!todayFolder.Exists)
                {
                    todayFolder.Create();
                }
            }
            lock (GetFolderLocker(todayFolder.FullName))
            {
                var destFilePath = GetDestFilePath(todayFolder, file);
                file.CopyTo(destFilePath);
                File.SetCreationTime(destFilePath, DateTime.Now);
            }
        }

        /// <summary>
        /// Acts only on DICOM images bound for server storage; any other image is ignored. If
        /// saving throws, the exception leaves this handler after the finally block and the source
        /// file is kept.
        /// </summary>
        private void OnImageFilesCreated(object sender, ImageFilesCreatedEventArgs e)
        {
            var iType = ImageTypes.GetType(e.ImageType);
            if (iType == DicomImageType.Instance && e.StoreDestination == StoreDestinationEnum.ServerStorage)
            {
                var saved = false;
                try
                {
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
                    // The source file is deleted only once it has been queued, unless it is to
                    // be kept on this machine.
                    if (saved && !e.KeepInLocalMachine)
                    {
                        try
                        {
                            File.SetAttributes(e.FilePath, FileAttributes.Normal);
                            File.Delete(e.FilePath);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Delete file error :{0}", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every file from each Temp day folder into the Uploading folder of the same day
        /// name. Names are kept, and each file is stamped with the current time. Files are listed
        /// under the Temp folder's lock and moved under the Uploading folder's lock, so neither
        /// saver nor the upload thread sees a half-moved folder. A past day's Temp folder left
        /// empty is then deleted.
        /// </summary>
        private void OnCurrentExamChanged(object sender, EventArgs args)
        {
            if (Directory.Exists(TempFolder))
            {
                var tempDi = new DirectoryInfo(TempFolder);
                DirectoryInfo[] tempFoldersDirectoryInfo;
                lock (_tempFolderLocker)
                {
                    tempFoldersDirectoryInfo = tempDi.GetDirectories();
                }
                foreach (var day in tempFoldersDirectoryInfo)
                {
                    var uploadingSubFolder = new DirectoryInfo(Path.Combine(UploadingFolder, day.Name));
                    lock (_uploadingFolderLocker)
                    {
                        if (!uploadingSubFolder.Exists)
                        {
                            uploadingSubFolder.Create();
                        }
                    }
                    var uploadingLocker = GetFolderLocker(uploadingSubFolder.FullName);
                    FileInfo[] files;
                    lock (GetFolderLocker(day.FullName))
                    {
                        files = day.GetFiles().OrderBy(x => x.CreationTime).ToArray();
                    }
                    foreach (var file in files)
                    {
                        var destFilePath = Path.Combine(uploadingSubFolder.FullName, file.Name);
                        lock (uploadingLocker)
                        {
                            file.MoveTo(destFilePath);
                            File.SetCreationTime(destFilePath, DateTime.Now);
                        }
                    }
                    var now = DateTime.Now.ToString("yyyyMMdd");
                    if (day.Name != now && day.GetFiles().Length == 0)
                    {
                        day.Delete();
                        lock (_folderLockers)
                        {
                            _folderLockers.Remove(day.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the last known patient name; when the service or current patient is null, the
        /// previous name stays in use for new file names.
        /// </summary>
        private void OnCurrentPatientChanged(object sender, EventArgs args)
        {
            var currentExam = ServiceManager.Instance.GetService<IRunningExam>();
            if (currentExam != null)
            {
                if (currentExam.CurrentPatient != null)
                {
                    _patientName = currentExam.CurrentPatient.FullName;
                }
            }
        }


    }
}
