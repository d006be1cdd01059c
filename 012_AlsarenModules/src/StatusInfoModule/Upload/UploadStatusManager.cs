using System.Collections.Generic;

namespace Alsaren.Modules.StatusInfoModule.Upload
{
    /// <summary>
    /// The upload queues of the workstation (DICOM storage, FTP, vCloud), for the status bar.
    /// </summary>
    public class UploadStatusManager
    {
        private static readonly UploadStatusManager _instance = new UploadStatusManager();
        private readonly List<UploadInfoProvider> _providers = new List<UploadInfoProvider>();

        public static UploadStatusManager Instance
        {
            get { return _instance; }
        }

        public void RegisterUploadInfoProvider(UploadInfoProvider provider)
        {
            lock (_providers)
            {
                if (!_providers.Contains(provider))
                {
                    _providers.Add(provider);
                }
            }
        }
    }
}
