/*
 * Builds the item list of the local tab for one consultation. The constructor asks the remote
 * diagnosis manager for the consultation's stored images and then its videos. Each item is wrapped
 * in a ConsultationRecordImageViewModel, with the video flag false for images and true for videos.
 * Choosing an item raises change notices for SelectImage and Url. Url then turns the chosen
 * video's record into a file path under the account folder through GetVideoPath.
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
    /// Tab listing the images and videos of one consultation kept on this computer
    /// (AccountIdFolder\ConsultationRecords\{id}\Images and Videos, as the remote diagnosis manager reads them).
    /// </summary>
    public class LocalDiagnosisImagesViewModel : TabItemViewModel
    {
        /// <summary>
        /// Read once in the constructor; GetVideoPath uses its AccountIdFolder each time a path is
        /// built.
        /// </summary>
        private readonly IPlatformManager _platformManager;
        private ConsultationRecordImageViewModel _selectImage;

        public ObservableCollection<ConsultationRecordImageViewModel> Images { get; }

        public ConsultationRecordImageViewModel SelectImage
        {
            get => _selectImage;
            set
            {
                _selectImage = value;
                OnPropertyChanged();
                // Url is computed from SelectImage and has no setter of its own, so without this
                // notice a bound player would keep showing the previous item's path.
                OnPropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// The .fvid path of the selected video; null when a still or nothing is selected.
        /// </summary>
        public string Url => SelectImage != null && SelectImage.IsVideo ? GetVideoPath(SelectImage.RecordImage) : null;

        public LocalDiagnosisImagesViewModel(string consultationRecordId) : base("Local")
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            Images = new ObservableCollection<ConsultationRecordImageViewModel>();
            // All images are added before any video, so stills come first in the list; within each
            // group the order is as the manager returns them.
            foreach (var image in remoteDiagnosisManager.GetSpecifiedImageFile(consultationRecordId))
            {
                Images.Add(new ConsultationRecordImageViewModel(image, false));
            }
            foreach (var video in remoteDiagnosisManager.GetSpecifiedVideoFile(consultationRecordId))
            {
                // Only Id, ConsultationRecordId and ImageBytes carry over, which is what the
                // wrapper and GetVideoPath read.
                var recordImage = new ConsultationRecordImage { Id = video.Id, ConsultationRecordId = video.ConsultationRecordId, ImageBytes = video.ImageBytes };
                Images.Add(new ConsultationRecordImageViewModel(recordImage, true));
            }
        }

        public string GetVideoPath(ConsultationRecordImage recordImage)
        {
            // Example: consultation "c1" and video "v9" give
            // AccountIdFolder\ConsultationRecords\c1\Videos\v9.fvid.
            return Path.Combine(_platformManager.AccountIdFolder, "ConsultationRecords", recordImage.ConsultationRecordId, "Videos", recordImage.Id + ".fvid");
        }
    }
}
