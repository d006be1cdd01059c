/*
 * Lists the videos of one consultation that the remote diagnosis manager returns, and tracks the
 * selected one so the view can play it from its .fvid path. The constructor fills the list once,
 * and choosing a video also refreshes Url.
 */
using System.Collections.ObjectModel;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Tab listing the videos of one consultation kept on this computer
    /// (AccountIdFolder\ConsultationRecords\{id}\Videos, as the remote diagnosis manager reads them).
    /// </summary>
    public class LocalDiagnosisVideosViewModel : TabItemViewModel
    {
        private readonly IPlatformManager _platformManager;
        private ConsultationRecordVideo _selectVideo;

        public ObservableCollection<ConsultationRecordVideo> Videos { get; }

        public ConsultationRecordVideo SelectVideo
        {
            get => _selectVideo;
            set
            {
                // The setter does not compare old and new values, so setting the same video again
                // still raises both notices.
                _selectVideo = value;
                OnPropertyChanged();
                // Url has no setter and is built from SelectVideo, so its change is announced
                // here; without this the view would keep playing the old path.
                OnPropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// The .fvid path of the selected video; null when nothing is selected.
        /// </summary>
        public string Url => SelectVideo == null ? null : Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecords", SelectVideo.ConsultationRecordId, "Videos", SelectVideo.Id + ".fvid");

        public LocalDiagnosisVideosViewModel(string consultationRecordId) : base("Local")
        {
            // Kept because Url reads AccountIdFolder on every get, while the remote diagnosis
            // manager is needed only for this first load.
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            Videos = new ObservableCollection<ConsultationRecordVideo>(remoteDiagnosisManager.GetSpecifiedVideoFile(consultationRecordId));
        }
    }
}
