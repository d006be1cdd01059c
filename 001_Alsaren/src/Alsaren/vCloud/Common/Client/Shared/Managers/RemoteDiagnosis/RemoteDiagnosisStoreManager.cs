using System;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis
{
    /// <summary>
    /// Keeps the pictures and recordings taken from a consultation's terminal picture (the capture
    /// control) under the account folder's RemoteDiagnosisRecords, stored as the local mode
    /// recordings are. A recording keeps the size it was started with: frames of another size are
    /// not written. No protocol message uploads them; they stay on this machine.
    /// </summary>
    public class RemoteDiagnosisStoreManager : LocalModeRecordingManager
    {
        private static readonly Lazy<RemoteDiagnosisStoreManager> _store = new Lazy<RemoteDiagnosisStoreManager>(() => new RemoteDiagnosisStoreManager());
        private int _recordWidth;
        private int _recordHeight;

        public static new RemoteDiagnosisStoreManager Instance => _store.Value;

        /// <summary>
        /// Raised when a recording starts (true) or ends (false).
        /// </summary>
        public event EventHandler<bool> IsRecordingChanged;

        public override string RecordFolder => Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder, "RemoteDiagnosisRecords");

        public void StartRecord(int width, int height)
        {
            if (IsRecording)
            {
                return;
            }
            _recordWidth = width;
            _recordHeight = height;
            StartRecord();
            IsRecordingChanged?.Invoke(this, true);
        }

        public new void AddImage(int width, int height, byte[] data)
        {
            if (width == _recordWidth && height == _recordHeight)
            {
                base.AddImage(width, height, data);
            }
        }

        /// <summary>
        /// Ends the recording; its file is kept when <paramref name="saveRecord"/> is true, else deleted.
        /// </summary>
        public void StopRecord(bool saveRecord)
        {
            if (!IsRecording)
            {
                return;
            }
            StopRecord();
            if (!saveRecord)
            {
                File.Delete(RecordFile);
            }
            IsRecordingChanged?.Invoke(this, false);
        }
    }
}
