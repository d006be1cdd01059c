/*
 * Keeps one shared registry of upload providers and folds their queues into a single Status and
 * UploadFileCount. Registering a provider adds it once, hooks both its uploading-file and
 * failed-file change events, raises ProvidersChanged, then recomputes. Every later change to
 * either list recomputes the same way. UpdateStatus works from a locked copy of the provider list
 * and raises StatusChanged only when the status or the count has moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.StatusInfoModule.Upload
{
    /// <summary>
    /// What the upload queues do as a whole: nothing, uploading files, or holding failed files.
    /// </summary>
    public enum UploadStatus
    {
        StandBy,
        UploadingFiles,
        UploadFailed,
    }

    /// <summary>
    /// The upload queues of the workstation (DICOM storage, FTP, vCloud), for the status bar: the
    /// queues, how many files they upload, and their status as a whole (uploading before failed).
    /// </summary>
    public class UploadStatusManager
    {
        private static readonly UploadStatusManager _instance = new UploadStatusManager();
        private readonly List<UploadInfoProvider> _providers = new List<UploadInfoProvider>();

        public static UploadStatusManager Instance
        {
            get { return _instance; }
        }

        public event EventHandler<CollectionChangedArgs<UploadInfoProvider>> ProvidersChanged;

        public event EventHandler StatusChanged;

        public IList<UploadInfoProvider> Providers
        {
            // Returns a copy taken under the lock, so callers and UpdateStatus can enumerate it
            // while another thread registers a provider.
            get { lock (_providers) return _providers.ToList(); }
        }

        public UploadStatus Status { get; private set; }

        public int UploadFileCount { get; private set; }

        public void RegisterUploadInfoProvider(UploadInfoProvider provider)
        {
            lock (_providers)
            {
                // A repeated registration returns here, before the handlers are attached, so one
                // provider cannot feed UpdateStatus twice for a single change.
                if (_providers.Contains(provider))
                {
                    return;
                }
                _providers.Add(provider);
            }
            provider.UploadingFilesChanged += OnFilesChanged;
            provider.FailedFilesChanged += OnFilesChanged;
            // The handler is copied to a local so that a listener detaching between the null check
            // and the call cannot cause a null invocation.
            var handler = ProvidersChanged;
            if (handler != null)
            {
                handler(this, new CollectionChangedArgs<UploadInfoProvider>(null, new List<UploadInfoProvider> { provider }));
            }
            UpdateStatus();
        }

        private void OnFilesChanged(object sender, CollectionChangedArgs<UploadFileInfo> e)
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            var providers = Providers;
            // Example: providers holding 3 and 0 uploading files, with one of them also holding a
            // failed file, give UploadingFiles and 3. Failed files decide the status only when
            // nothing is uploading, and no providers at all give StandBy and 0.
            var uploading = providers.Sum(x => x.UploadingFiles.Count);
            var status = uploading > 0 ? UploadStatus.UploadingFiles
                : providers.Any(x => x.FailedFiles.Count > 0) ? UploadStatus.UploadFailed : UploadStatus.StandBy;
            // Status starts as StandBy and the count as 0, so a recomputation that still finds
            // nothing raises no event.
            if (status == Status && uploading == UploadFileCount)
            {
                return;
            }
            Status = status;
            UploadFileCount = uploading;
            var handler = StatusChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
