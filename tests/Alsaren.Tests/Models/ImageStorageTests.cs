using System;
using Alsaren.Models.Base.ImageStorage;
using Xunit;

namespace Alsaren.Tests.Models
{
    [Collection("Foundation statics")]
    public class ImageStorageTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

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
    }
}
