using System;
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

        public void EndRecordingAtTheEndOfConsultation(string recordFolderCachePath, string patientName, string startRecordTime)
        {
            IsRecording?.Invoke(false);
            EndRecordingAtTheEndOfConsultationEventHandler?.Invoke(recordFolderCachePath, patientName, startRecordTime);
        }

        public void SetCheckScreenNumberFunction(Func<int> checkScreenNumber)
        {
            _checkScreenNumber = checkScreenNumber;
        }

        protected override void OnDisposeManagedResource()
        {
            TerminalLiveScreenStateChanged = null;
            IsRecording = null;
            IsPauseRecord = null;
            EndRecordingAtTheEndOfConsultationEventHandler = null;
        }
    }
}
