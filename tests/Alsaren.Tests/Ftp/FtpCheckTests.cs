using System.Reflection;
using Alsaren.Models.IO.Utilities;
using Alsaren.Modules.FTP;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.Ftp
{
    /// <summary>
    /// The FTP check the settings page runs and the archive asks before each save to FTP: a "Test"
    /// folder made and removed in the configured folder, against an FTP server on 127.0.0.1.
    /// (The upload queue itself, FtpServiceImpl, starts from the clipboard service, whose interface
    /// carries WPF types that do not load under Mono.)
    /// </summary>
    [Collection("Foundation statics")]
    public class FtpCheckTests
    {
        [Fact]
        public void TheCheckMakesAndRemovesATestFolderInTheConfiguredFolder()
        {
            using (new ModelSettings())
            using (var server = new LoopbackFtpServer("scanner", "secret"))
            {
                server.Folders.Add("/exports");

                Assert.True(new FtpServiceImplBase().Test("127.0.0.1", server.Port, "exports", "scanner", "secret"));

                Assert.Contains(server.Commands, x => x.StartsWith("MKD") && x.EndsWith("/exports/Test"));
                Assert.Contains(server.Commands, x => x.StartsWith("RMD") && x.EndsWith("/exports/Test"));
                Assert.DoesNotContain("/exports/Test", server.Folders);
            }
        }

        [Fact]
        public void CheckingAnotherDestinationLeavesTheUploaderOfTheSavedOneInPlace()
        {
            using (new ModelSettings())
            using (var saved = new LoopbackFtpServer("scanner", "secret"))
            using (var other = new LoopbackFtpServer("scanner", "secret"))
            {
                saved.Folders.Add("/exports");
                other.Folders.Add("/checks");
                var service = new FtpServiceImplBase();
                service.SetConnection("127.0.0.1", saved.Port, "exports", "scanner", "secret");

                Assert.True(service.Test("127.0.0.1", other.Port, "checks", "scanner", "secret"));

                var uploader = (FtpUploader)typeof(FtpServiceImplBase).GetField("FtpUploader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
                Assert.Equal(saved.Port, uploader.Port);
                Assert.Equal("exports", uploader.Folder);
                string currentFolder = null, serverVariableFolder = null;
                Assert.False(uploader.FolderExists("Test", ref currentFolder, ref serverVariableFolder));
                Assert.Contains(saved.Commands, x => x.StartsWith("CWD") || x.StartsWith("LIST"));
            }
        }
    }
}
