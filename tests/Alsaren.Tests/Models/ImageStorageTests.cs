using System;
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

        public void Dispose() => _settings.Dispose();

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
