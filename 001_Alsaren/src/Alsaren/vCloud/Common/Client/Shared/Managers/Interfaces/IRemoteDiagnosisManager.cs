using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// A remote consultation's local side: its recording (pause, end, where it is exported to),
    /// the conference window and the terminal's screen layout.
    /// </summary>
    public interface IRemoteDiagnosisManager : IClientManager
    {
        string ExportFilePath { get; set; }

        IntPtr CurrentConferenceWindowHandle { get; set; }

        TerminalScreenState TerminalScreenState { get; }

        event EventHandler<TerminalScreenState> TerminalLiveScreenStateChanged;

        event Action<bool> IsRecording;

        event Action<bool> IsPauseRecord;

        /// <summary>
        /// Raised with the recording's cache folder, the patient's name and the start time when a
        /// consultation ends while it was recorded, so the user can save the recording.
        /// </summary>
        event Action<string, string, string> EndRecordingAtTheEndOfConsultationEventHandler;

        void SetIsPause(bool isPause);

        void EndRecordingAtTheEndOfConsultation(string recordFolderCachePath, string patientName, string startRecordTime);

        /// <summary>
        /// Gives the manager the way to count the screens attached to this computer.
        /// </summary>
        void SetCheckScreenNumberFunction(Func<int> checkScreenNumber);

        /// <summary>
        /// The images of the consultation kept on this computer (ConsultationRecords\{id}\Images).
        /// </summary>
        List<ConsultationRecordImage> GetSpecifiedImageFile(string consultationRecordId);

        /// <summary>
        /// The videos of the consultation kept on this computer (ConsultationRecords\{id}\Videos).
        /// </summary>
        List<ConsultationRecordVideo> GetSpecifiedVideoFile(string consultationRecordId);

        /// <summary>
        /// The id of the consultation held in the chat room, or null when none is kept on this computer.
        /// </summary>
        Task<string> GetConsulationInfoByRoomIdRequest(string roomId);

        /// <summary>
        /// The consultation record kept on this computer under the id, or null.
        /// </summary>
        ConsultationRecord GetConsultationRecord(string consultationRecordId);
    }
}
