using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.RemoteDiagnosis;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The consultation picture's recording (CaptureControl over RemoteDiagnosisStoreManager).
    /// </summary>
    public class ConsultationCaptureTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "consult-" + Guid.NewGuid().ToString("N"));

        public ConsultationCaptureTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("AccountIdFolder", _folder).Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void ARecordingKeepsFramesOfItsSizeAndADroppedOneLeavesNoFile()
        {
            var store = RemoteDiagnosisStoreManager.Instance;
            var changes = new List<bool>();
            EventHandler<bool> onChanged = (s, recording) => changes.Add(recording);
            store.IsRecordingChanged += onChanged;
            try
            {
                store.StartRecord(2, 1);
                store.AddImage(1, 1, new byte[4]);
                store.AddImage(2, 1, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
                store.StopRecord(true);
                // Each recording is checked as it ends: files are named by the millisecond they start at, and the
                // test (unlike a user's clicks) may start the next one within the same millisecond.
                Assert.Equal(12 + 8, new FileInfo(Directory.GetFiles(Path.Combine(_folder, "RemoteDiagnosisRecords")).Single()).Length);
                store.StartRecord(2, 1);
                store.StopRecord(false);

                Assert.False(File.Exists(store.RecordFile));
                Assert.Equal(new[] { true, false, true, false }, changes);
            }
            finally
            {
                store.IsRecordingChanged -= onChanged;
            }
        }
    }
}
