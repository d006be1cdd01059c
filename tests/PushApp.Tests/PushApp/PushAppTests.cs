using PushApp;
using Xunit;

namespace PushApp.Tests.PushApp
{
    public class PushAppTests
    {
        // "/p:vr=" carries the camera resolution as the host formats it: frame rate;height;width.
        [Fact]
        public void ResolutionArgumentGivesFrameRateHeightAndWidth()
        {
            var resolution = DeviceResolution.Parse("30;720;1280");

            Assert.Equal(30, resolution.AverageFrameRate);
            Assert.Equal(720, resolution.FrameHeight);
            Assert.Equal(1280, resolution.FrameWidth);
            Assert.Null(DeviceResolution.Parse("720;1280"));
        }
    }
}
