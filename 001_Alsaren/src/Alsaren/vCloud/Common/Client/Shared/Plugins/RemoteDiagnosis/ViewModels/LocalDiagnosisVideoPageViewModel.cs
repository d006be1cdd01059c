using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Page playing a consultation's local recordings (LocalDiagnosisVideoWindow): a picture taken
    /// from the playing video is kept with the consultation's images
    /// (AccountIdFolder\ConsultationRecords\{id}\Images, where the local images tab lists them).
    /// </summary>
    public class LocalDiagnosisVideoPageViewModel : BasePageViewModel, ILocalDiagnosisVideoPageViewModel
    {
        private readonly string _consultationRecordId;

        public LocalDiagnosisVideoPageViewModel(string consultationRecordId)
        {
            _consultationRecordId = consultationRecordId;
        }

        public void AddCaptureImage(byte[] data)
        {
            var folder = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "ConsultationRecords", _consultationRecordId, "Images");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, $"{DateTime.Now:yyyyMMddHHmmssfff}.jpg"), data);
        }
    }
}
