using System;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels;
using vCloud.Windows.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The consultation's local videos tab (LocalVideosView over LocalDiagnosisVideosViewModel).
    /// </summary>
    public class LocalDiagnosisVideosTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "localvideos-" + Guid.NewGuid().ToString("N"));

        public LocalDiagnosisVideosTests()
        {
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("AccountIdFolder", _folder).Object);
            AppManager.Instance.RegisterManager<IRemoteDiagnosisManager>(new RemoteDiagnosisManager());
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
        public void TheTabListsTheConsultationsRecordingsAndTheSelectedOneGivesItsFile()
        {
            var videos = Path.Combine(_folder, "ConsultationRecords", "c1", "Videos");
            Directory.CreateDirectory(videos);
            File.WriteAllBytes(Path.Combine(videos, "v1.fvid"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(videos, "note.txt"), new byte[] { 2 });
            Directory.CreateDirectory(Path.Combine(_folder, "ConsultationRecords", "c2", "Videos"));
            File.WriteAllBytes(Path.Combine(_folder, "ConsultationRecords", "c2", "Videos", "v2.fvid"), new byte[] { 3 });

            var tab = new LocalDiagnosisVideosViewModel("c1");

            Assert.Equal(new[] { "v1" }, tab.Videos.Select(v => v.Id));
            Assert.Null(tab.Url);
            tab.SelectVideo = tab.Videos[0];
            Assert.Equal(Path.Combine(videos, "v1.fvid"), tab.Url);
            Assert.Empty(new LocalDiagnosisVideosViewModel("c3").Videos);
        }
    }
}
