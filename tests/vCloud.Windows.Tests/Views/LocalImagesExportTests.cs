using System;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Utilities;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The local images tab's export (LocalExamImagesView) on the records page of the running client
    /// (Common/CloudClientRun, on the cloud server stand-in): the images the display saves (through the local exam image
    /// manager; the display's snapshot needs WPF) while the record is selected are listed in its tab; with none chosen
    /// the export asks for one, otherwise the chosen ones are written as "Id.jpeg" into the export folder.
    /// </summary>
    public class LocalImagesExportTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a" } } },
            new[] { new Terminal { Id = "t-a", Name = "A", OrganizationId = "o-a", OrganizationDescription = "org-a" } },
            new[] { new Record { Id = "r1", CreateTime = DateTime.UtcNow.AddHours(-1), TerminalId = "t-a" } });
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "localexport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ExportAsksForAnImageThenWritesTheChosenOnesByTheirIds()
        {
            Directory.CreateDirectory(_folder);
            var chosen = new LocalExamImage(new byte[] { 2, 3 }, "r1", "d2", string.Empty);
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));
                doctor.Ui(() => records.SelectedExamRecord = row);
                var tab = records.ExamRecordDetail.TabItems.OfType<LocalExamImagesViewModel>().Single();
                var images = AppManager.Instance.GetManager<ILocalExamImageManager>();
                images.Store(new LocalExamImage(new byte[] { 1 }, "r1", "d1", string.Empty));
                images.Store(chosen);
                Assert.True(doctor.Until(() => tab.Images.Count == 2));

                doctor.Ui(() => Assert.False(tab.ValidateData()));
                Assert.Equal(new[] { "SelectOneExamData" }, doctor.Hints);

                doctor.Ui(() =>
                {
                    tab.Images.Single(i => i.Id == chosen.Id).IsSelected = true;
                    Assert.True(tab.ValidateData());
                    // As the view's export writes them.
                    DatToMpeg4Converter.WriteByteToJpeg(tab.SelectedImages, _folder);
                });
            }

            Assert.Equal(new[] { Path.Combine(_folder, chosen.Id + ".jpeg") }, Directory.GetFiles(_folder));
            Assert.Equal(new byte[] { 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, chosen.Id + ".jpeg")));
        }
    }
}
