using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using vCloud.Windows.Tests.Displayers;
using vCloud.Windows.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The local images tab's export (LocalExamImagesView): with no image chosen it asks for one; otherwise the
    /// chosen images, and only those, are written as "Id.jpeg" into the export folder.
    /// </summary>
    public class LocalImagesExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "localexport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ExportAsksForAnImageThenWritesOnlyTheChosenOnes()
        {
            var hints = new List<string>();
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Object);
            AppManager.Instance.RegisterManager<ILocalExamImageManager>(new InterfaceDouble<ILocalExamImageManager>().Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Answer("ShowHintMessage", args => { hints.Add((string)args[0]); return null; }).Object);
            var viewModel = new LocalExamImagesViewModel();
            var kept = new LocalExamImage("a", new byte[] { 1 }, "r");
            var chosen = new LocalExamImage("b", new byte[] { 2, 3 }, "r");
            viewModel.Images.Add(kept);
            viewModel.Images.Add(chosen);

            Assert.False(viewModel.ValidateData());
            Assert.Equal(new[] { "SelectOneExamData" }, hints);

            chosen.IsSelected = true;
            Assert.True(viewModel.ValidateData());
            Directory.CreateDirectory(_folder);
            DatToMpeg4Converter.WriteByteToJpeg(viewModel.Images.Where(c => c.IsSelected).ToList(), _folder);

            Assert.Equal(new[] { "b.jpeg" }, Directory.GetFiles(_folder).Select(Path.GetFileName));
            Assert.Equal(new byte[] { 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, "b.jpeg")));
        }
    }
}
