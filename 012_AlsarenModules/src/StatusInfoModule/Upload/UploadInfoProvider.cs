using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.StatusInfoModule.Upload
{
    /// <summary>
    /// The state of a file in an upload queue. The uploaders of different versions name the same
    /// states differently; those names share one value.
    /// </summary>
    public enum UploadFileStatus
    {
        Queued,
        Idle = Queued,
        Waiting = Queued,
        Uploading,
        Finished,
        Completed = Finished,
        Done = Finished,
        Failed,
        UploadFailed = Failed,
    }

    /// <summary>
    /// A file of an upload queue: where it waits (FilePath) and, once failed, where it was moved
    /// (FailedPath). Retry marks a failed file that goes back to the queue.
    /// </summary>
    public class UploadFileInfo
    {
        public UploadFileInfo(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        public string FailedPath { get; set; }

        public bool Retry { get; set; }

        private UploadFileStatus _status;

        /// <summary>The state the provider last set for the file; StatusChanged tells a change.</summary>
        public UploadFileStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                var handler = StatusChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler StatusChanged;
    }

    /// <summary>
    /// The files one uploader (DICOM storage, FTP, vCloud) has in its queue and those that failed.
    /// A file set Queued or Uploading joins the uploading list; Finished leaves it; Failed moves it
    /// to the failed list. The changed events let the uploader move the files on disk.
    /// </summary>
    public class UploadInfoProvider
    {
        private readonly object _locker = new object();
        private readonly List<UploadFileInfo> _uploadingFiles = new List<UploadFileInfo>();
        private readonly List<UploadFileInfo> _failedFiles = new List<UploadFileInfo>();
        private readonly Func<bool> _canRetry;

        public UploadInfoProvider(string name, Func<bool> canRetry)
        {
            _canRetry = canRetry;
            Title = name;
        }

        /// <summary>The uploader's name the status window shows.</summary>
        public string Title { get; private set; }

        public IList<UploadFileInfo> FailedFiles
        {
            get { lock (_locker) return _failedFiles.ToList(); }
        }

        /// <summary>Whether the uploader takes failed files back now.</summary>
        public bool CanRetry()
        {
            return _canRetry == null || _canRetry();
        }

        /// <summary>
        /// A failed file goes back to the queue: it leaves the failed list marked Retry (the
        /// uploader moves it back to its folder) and joins the uploading list.
        /// </summary>
        public void RetryFailedFile(UploadFileInfo fileInfo)
        {
            lock (_locker)
            {
                if (!_failedFiles.Remove(fileInfo)) return;
                fileInfo.Retry = true;
                fileInfo.Status = UploadFileStatus.Queued;
                _uploadingFiles.Add(fileInfo);
            }
            Raise(FailedFilesChanged, fileInfo, null);
            Raise(UploadingFilesChanged, null, fileInfo);
        }

        /// <summary>
        /// A failed file is given up: it leaves the failed list (the uploader deletes it).
        /// </summary>
        public void RemoveFailedFile(UploadFileInfo fileInfo)
        {
            lock (_locker)
            {
                if (!_failedFiles.Remove(fileInfo)) return;
                fileInfo.Retry = false;
            }
            Raise(FailedFilesChanged, fileInfo, null);
        }

        public event EventHandler<CollectionChangedArgs<UploadFileInfo>> UploadingFilesChanged;

        public event EventHandler<CollectionChangedArgs<UploadFileInfo>> FailedFilesChanged;

        public IList<UploadFileInfo> UploadingFiles
        {
            get { lock (_locker) return _uploadingFiles.ToList(); }
        }

        public void UpdateFileInfo(string filePath, UploadFileStatus status)
        {
            UploadFileInfo added = null, removed = null, failed = null;
            lock (_locker)
            {
                var fileInfo = _uploadingFiles.FirstOrDefault(x => x.FilePath == filePath);
                if (fileInfo != null) fileInfo.Status = status;
                switch (status)
                {
                    case UploadFileStatus.Queued:
                    case UploadFileStatus.Uploading:
                        if (fileInfo == null)
                        {
                            added = new UploadFileInfo(filePath) { Status = status };
                            _uploadingFiles.Add(added);
                        }
                        break;
                    case UploadFileStatus.Finished:
                    case UploadFileStatus.Failed:
                        if (fileInfo != null)
                        {
                            _uploadingFiles.Remove(fileInfo);
                            removed = fileInfo;
                        }
                        else
                        {
                            fileInfo = new UploadFileInfo(filePath) { Status = status };
                        }
                        if (status == UploadFileStatus.Failed)
                        {
                            failed = fileInfo;
                            _failedFiles.Add(fileInfo);
                        }
                        break;
                }
            }
            if (added != null || removed != null)
            {
                Raise(UploadingFilesChanged, removed, added);
            }
            if (failed != null)
            {
                Raise(FailedFilesChanged, null, failed);
            }
        }

        /// <summary>
        /// Lists the files of an earlier run that wait in the dated folders of the failed folder
        /// (the search pattern picks them; empty takes every file), each under the path it had in
        /// the uploading folder.
        /// </summary>
        public void LoadFailedFiles(string uploadingFolder, string failedFolder, string searchPattern)
        {
            if (!Directory.Exists(failedFolder)) return;
            var pattern = string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern;
            lock (_locker)
            {
                foreach (var datedFolder in new DirectoryInfo(failedFolder).GetDirectories())
                {
                    foreach (var file in datedFolder.GetFiles(pattern))
                    {
                        if (_failedFiles.Any(x => x.FailedPath == file.FullName)) continue;
                        _failedFiles.Add(new UploadFileInfo(Path.Combine(uploadingFolder, datedFolder.Name, file.Name))
                        {
                            FailedPath = file.FullName,
                            Status = UploadFileStatus.Failed
                        });
                    }
                }
            }
        }

        private void Raise(EventHandler<CollectionChangedArgs<UploadFileInfo>> handler, UploadFileInfo removed, UploadFileInfo added)
        {
            if (handler != null)
            {
                handler(this, new CollectionChangedArgs<UploadFileInfo>(
                    removed == null ? null : new List<UploadFileInfo> { removed },
                    added == null ? null : new List<UploadFileInfo> { added }));
            }
        }
    }
}
