using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Utilities;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Clipboard
{
    /// <summary>
    /// The clipboard's store path as far as it runs without WPF: the clip image the service
    /// creates (DefaultClipImage) stores its primary data through the visuals and the models'
    /// image storage, and the clip's data file paths find the files again.
    /// </summary>
    [Collection("Foundation statics")]
    public class ClipboardStoreTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private readonly SnapshotImageStorage _storage = new SnapshotImageStorage();
        private readonly List<StoredEventArgs> _stored = new List<StoredEventArgs>();
        private readonly NotificationDictionary<ReferenceAreaEnum, IVisual> _visuals = new NotificationDictionary<ReferenceAreaEnum, IVisual>(null);
        private readonly IScanImage _scanImage;

        public ClipboardStoreTests()
        {
            _settings.Set("PathManager", "ImageRepository", Path.Combine(_settings.Root, "images"));
            var snapshot = new InterfaceDouble<IBitmapSource>()
                .Answer("SaveBitmapToFile", args => { File.WriteAllText((string)args[0], "pixels"); return null; });
            _storage.CaptureSource = new InterfaceDouble<ISnapshotSource>()
                .Answer("TakeSnapshot", snapshot.Object)
                .Answer("StartCaptureSession", new Session()).Object;
            _storage.Stored += (sender, e) => _stored.Add(e);
            ImageStorageFactory.RegisterImageStorage(VrdImageType.Instance, _storage);
            _scanImage = new InterfaceDouble<IScanImage>().Answer("CurrentVisuals", _visuals).Object;
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void ACineInADualLayoutIsStoredAsOneFilePerArea()
        {
            AddVisual(ReferenceAreaEnum.A);
            AddVisual(ReferenceAreaEnum.B);
            var clip = new DefaultClipImage
            {
                ImageType = VrdImageType.Instance.Id,
                IsCine = true,
                MultiDisplayFormat = (int)MultiDisplayFormatEnum.Dual
            };
            Directory.CreateDirectory(Path.GetDirectoryName(clip.GetImageFilePathPattern()));

            clip.StorePrimaryImageData(_scanImage, States(VisualStates.FreezedCine, ReferenceAreaEnum.A, ReferenceAreaEnum.B), new ExtraCommand());

            var paths = clip.GetAllVisualDataFilePaths(VrdImageType.Instance.FileExtension);
            Assert.Equal(2, paths.Count);
            Assert.Equal(paths.Select(p => p.Value).OrderBy(p => p), _stored.Select(e => e.FilePath).OrderBy(p => p));
            Assert.All(paths, p => Assert.True(File.Exists(p.Value)));
            Assert.Throws<ArgumentException>(() => clip.GetVisualDataFilePath(ReferenceAreaEnum.C, string.Empty));
        }

        private static Dictionary<ReferenceAreaEnum, BaseState> States(BaseState state, params ReferenceAreaEnum[] areas)
        {
            return areas.ToDictionary(a => a, a => state);
        }

        private void AddVisual(ReferenceAreaEnum area)
        {
            _visuals[area] = new TestVisual { AreaIndicator = area };
        }

        private class Session : IDisposable
        {
            public void Dispose()
            {
            }
        }

        private class TestVisual : VisualBase
        {
            public TestVisual() : base(new InterfaceDouble<IProbeManager>()
                .Answer("ScanImage", new InterfaceDouble<IScanImage>().Object).Object)
            {
            }

            protected override void ForceChangeState(BaseState newState, bool flushMemory = true)
            {
            }
        }
    }
}
