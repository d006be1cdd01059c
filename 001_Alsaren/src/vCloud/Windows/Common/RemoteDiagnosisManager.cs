/*
 * Passes recording state from the views to listeners through events, and serves a consultation's
 * record, images and videos from this computer. The record comes from the local data manager by
 * id, and the files come from a ConsultationRecords folder under the account's folder. Disposing
 * drops the handlers of all four events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The local side of a remote consultation: the views start, pause and end its recording
    /// through it, and the main window offers to save a recording when the consultation ends.
    /// </summary>
    internal class RemoteDiagnosisManager : ClientManager, IRemoteDiagnosisManager
    {
        private Func<int> _checkScreenNumber;

        public string ExportFilePath { get; set; }

        public IntPtr CurrentConferenceWindowHandle { get; set; }

        public TerminalScreenState TerminalScreenState { get; private set; } = TerminalScreenState.None;

        public event EventHandler<TerminalScreenState> TerminalLiveScreenStateChanged;

        public event Action<bool> IsRecording;

        public event Action<bool> IsPauseRecord;

        public event Action<string, string, string> EndRecordingAtTheEndOfConsultationEventHandler;

        public void SetIsPause(bool isPause)
        {
            IsPauseRecord?.Invoke(isPause);
        }

        /// <summary>
        /// IsRecording(false) goes out before the save handler gets the cache folder, patient name
        /// and start time, so listeners leave recording state before the offer to save.
        /// </summary>
        public void EndRecordingAtTheEndOfConsultation(string recordFolderCachePath, string patientName, string startRecordTime)
        {
            IsRecording?.Invoke(false);
            EndRecordingAtTheEndOfConsultationEventHandler?.Invoke(recordFolderCachePath, patientName, startRecordTime);
        }

        public void SetCheckScreenNumberFunction(Func<int> checkScreenNumber)
        {
            _checkScreenNumber = checkScreenNumber;
        }

        // No message gives a consultation's files in this version: they are read from where the
        // consultation stored them on this computer.
        public List<ConsultationRecordImage> GetSpecifiedImageFile(string consultationRecordId)
        {
            // Each .jpg in the record's Images folder becomes one image whose Id is its file name
            // without extension and whose bytes are the whole file: Images/a1.jpg gives Id a1. A
            // missing folder gives an empty list.
            return GetConsultationFiles(consultationRecordId, "Images", "*.jpg")
                .Select(f => new ConsultationRecordImage { Id = Path.GetFileNameWithoutExtension(f), ConsultationRecordId = consultationRecordId, ImageBytes = File.ReadAllBytes(f) })
                .ToList();
        }

        public List<ConsultationRecordVideo> GetSpecifiedVideoFile(string consultationRecordId)
        {
            // Works like the images but reads *.fvid files from Videos; the file bytes still go
            // into ImageBytes.
            return GetConsultationFiles(consultationRecordId, "Videos", "*.fvid")
                .Select(f => new ConsultationRecordVideo { Id = Path.GetFileNameWithoutExtension(f), ConsultationRecordId = consultationRecordId, ImageBytes = File.ReadAllBytes(f) })
                .ToList();
        }

        /// <summary>
        /// The task is already complete. If the lookup gives null, the result is a null id.
        /// </summary>
        public Task<string> GetConsulationInfoByRoomIdRequest(string roomId)
        {
            // No message asks the server; the room's consultation is the local record kept under the room's id.
            return Task.FromResult(GetConsultationRecord(roomId)?.Id);
        }

        /// <summary>
        /// Also serves room ids, since a room's record is kept under the room's id.
        /// </summary>
        public ConsultationRecord GetConsultationRecord(string consultationRecordId)
        {
            return AppManager.Instance.GetManager<ILocalDataManager>().Get<ConsultationRecord>(consultationRecordId);
        }

        private static string[] GetConsultationFiles(string consultationRecordId, string folder, string pattern)
        {
            var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var path = Path.Combine(platformManager.AccountIdFolder, "ConsultationRecords", consultationRecordId, folder);
            // Checked first because Directory.GetFiles throws on a missing folder; only the
            // folder's own files are listed, not subfolders.
            return Directory.Exists(path) ? Directory.GetFiles(path, pattern) : new string[0];
        }

        protected override void OnDisposeManagedResource()
        {
            // With the handlers gone, the subscribed views are no longer reachable through this
            // manager and later raises do nothing.
            TerminalLiveScreenStateChanged = null;
            IsRecording = null;
            IsPauseRecord = null;
            EndRecordingAtTheEndOfConsultationEventHandler = null;
        }
    }
}
