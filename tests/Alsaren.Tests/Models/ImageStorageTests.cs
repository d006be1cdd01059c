using System;
using System.IO;
using Alsaren.Models.Base;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;
using Xunit;

namespace Alsaren.Tests.Models
{
    [Collection("Foundation statics")]
    public class ImageStorageTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();
        private readonly SnapshotImageStorage _storage = new SnapshotImageStorage();
        private readonly InterfaceDouble<IBitmapSource> _snapshot = new InterfaceDouble<IBitmapSource>();
        private StoredEventArgs _stored;

        public ImageStorageTests()
        {
            _snapshot.Answer("SaveBitmapToFile", args => { File.WriteAllText((string)args[0], "image"); return null; });
            _storage.CaptureSource = new InterfaceDouble<ISnapshotSource>()
                .Answer("TakeSnapshot", args => _snapshot.Object)
                .Answer("StartCaptureSession", new Session()).Object;
            _storage.Stored += (sender, e) => _stored = e;
            ImageStorageFactory.RegisterImageStorage(VrdImageType.Instance, _storage);
        }

        public void Dispose() => _settings.Dispose();

        [Fact]
        public void AVisualStoresItsImageThroughTheStorageOfTheCurrentImageType()
        {
            var visual = new TestVisual();
            var path = Path.Combine(_settings.Root, "exam", "image1");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var configuration = new InterfaceDouble<IStoreConfiguration>().Answer("TimeSpan", 3.0).Object;

            visual.StoreImage(path, new BaseState("Freeze", 2), configuration, null);

            Assert.Equal("image", File.ReadAllText(path));
            Assert.Equal(path, _stored.FilePath);
            Assert.Equal("VRD", _stored.ImageTypeId);
            Assert.Null(_stored.Exception);
            Assert.Equal(3.0, _storage.StoreTimeLine);
            Assert.False(_storage.IsCreatingFile);
        }

        [Fact]
        public void AFailedStoreIsReportedWithItsException()
        {
            _snapshot.Answer("SaveBitmapToFile", args => throw new IOException("disk full"));

            _storage.StoreImage(new TestVisual(), "x", new BaseState("Freeze", 2), null, null);

            Assert.IsType<IOException>(_stored.Exception);
            Assert.False(_storage.IsCreatingFile);
        }

        [Fact]
        public void TheResetBreakerOutlivesNestedStoresAndASecondDisposeDoesNothing()
        {
            var visual = new TestVisual();
            var outer = visual.Breaker();
            var inner = visual.Breaker();
            Assert.Same(outer, inner);

            inner.Dispose();
            Assert.NotNull(visual.CurrentBreaker);
            outer.Dispose();
            Assert.Null(visual.CurrentBreaker);
            outer.Dispose();
            Assert.NotSame(outer, visual.Breaker());
        }

        [Fact]
        public void ANestedImageTypeSetterLeavesTheOuterTypeInForce()
        {
            using (ImageTypes.CreateCurrentImageTypeSetter("Clip", "a.clip"))
            {
                using (ImageTypes.CreateCurrentImageTypeSetter("Other", "b.clip"))
                {
                }
                Assert.Equal("UnknownImageType", ImageTypes.CurrentType.Id);
                Assert.Equal("a.clip", ImageTypes.CurrentType.ReplayFile);
            }
            Assert.Equal("VRD", ImageTypes.CurrentType.Id);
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

            public IDisposable Breaker() => CreateResetParameterBreaker();

            public IDisposable CurrentBreaker => StateChangeResetParameterBreaker;

            protected override void ForceChangeState(BaseState newState, bool flushMemory = true)
            {
            }
        }
    }
}
