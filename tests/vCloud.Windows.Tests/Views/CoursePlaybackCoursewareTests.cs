using System.IO;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The course playback window (CoursePlaybackWindow) starts its standardized-training page with
    /// Init(FileToken) and shows the courseware PDF the page raises; a courseware the storage server
    /// can't give raises none and does not break the window.
    /// </summary>
    public class CoursePlaybackCoursewareTests
    {
        [Fact]
        public void TheCoursewareTheStorageServerHoldsIsRaisedAndAnotherIsNot()
        {
            using (var server = new CloudServerRun())
            {
                var token = StorageFileHelper.Upload(new byte[] { 37, 80, 68, 70 }, new TcpCreator("127.0.0.1", server.Server.Port));
                var page = new VideoPlayerPageGuiPeiViewModel { FileToken = token };
                var missing = new VideoPlayerPageGuiPeiViewModel { FileToken = $"127.0.0.1:{server.Server.Port}/courseware" };
                string pdf = null, none = null;
                page.OnPDFFileReady += path => pdf = path;
                missing.OnPDFFileReady += path => none = path;

                page.Init(page.FileToken).Wait();
                missing.Init(missing.FileToken).Wait();

                Assert.Equal(new byte[] { 37, 80, 68, 70 }, File.ReadAllBytes(pdf));
                Assert.Null(none);
                File.Delete(pdf);
            }
        }
    }
}
