using System.Net;
using System.Net.Sockets;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels;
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
        public void CoursewareFromAnUnreachableStorageServerRaisesNoPdf()
        {
            // A port just freed on this machine: nothing listens there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var page = new VideoPlayerPageGuiPeiViewModel { FileToken = $"127.0.0.1:{port}/courseware" };
            string pdf = null;
            page.OnPDFFileReady += path => pdf = path;

            page.Init(page.FileToken).Wait();

            Assert.Null(pdf);
        }
    }
}
