using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// One image or video of a consultation kept on this computer, as listed by LocalDiagnosisImagesViewModel.
    /// For a video, ImageBytes holds the .fvid file and RecordImage names it.
    /// </summary>
    public class ConsultationRecordImageViewModel
    {
        public ConsultationRecordImageViewModel(ConsultationRecordImage recordImage, bool isVideo)
        {
            RecordImage = recordImage;
            IsVideo = isVideo;
        }

        public ConsultationRecordImage RecordImage { get; }

        public bool IsVideo { get; }

        public string Id => RecordImage.Id;

        public byte[] ImageBytes => RecordImage.ImageBytes;
    }
}
