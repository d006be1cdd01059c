using System;
using System.Collections.Generic;
using System.IO;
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
    /// chosen images are written as "Id.jpeg" into the export folder.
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
        public void ExportAsksForAnImageThenWritesTheChosenOnesByTheirIds()
        {
            var hints = new List<string>();
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Object);
            AppManager.Instance.RegisterManager<ILocalExamImageManager>(new InterfaceDouble<ILocalExamImageManager>().Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Answer("ShowHintMessage", args => { hints.Add((string)args[0]); return null; }).Object);
            var viewModel = new LocalExamImagesViewModel();
            var chosen = new LocalExamImage("b", new byte[] { 2, 3 }, "r");
            viewModel.Images.Add(new LocalExamImage("a", new byte[] { 1 }, "r"));
            viewModel.Images.Add(chosen);

            Assert.False(viewModel.ValidateData());
            Assert.Equal(new[] { "SelectOneExamData" }, hints);

            chosen.IsSelected = true;
            Assert.True(viewModel.ValidateData());
            Directory.CreateDirectory(_folder);
            // As the view's export writes them.
            DatToMpeg4Converter.WriteByteToJpeg(viewModel.SelectedImages, _folder);

            Assert.Equal(new[] { Path.Combine(_folder, "b.jpeg") }, Directory.GetFiles(_folder));
            Assert.Equal(new byte[] { 2, 3 }, File.ReadAllBytes(Path.Combine(_folder, "b.jpeg")));
        }
    }
}
