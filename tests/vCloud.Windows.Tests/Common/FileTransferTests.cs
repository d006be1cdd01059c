using System;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Protocol.Initializers;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// Chat files, course videos and report PDFs go to and come from the storage server through StorageFileHelper:
    /// an upload in 4 MiB parts that the server answers with the file's token (its address and the file's id), a
    /// download as a sequence of parts.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun();
        private readonly TcpCreator _storage;

        public FileTransferTests()
        {
            CommonInitializer.Initialize(Path.Combine(Path.GetTempPath(), "vCloud.Windows.Tests"));
            ClientTagsInitializer.Initialize();
            _storage = new TcpCreator("127.0.0.1", _server.Server.Port);
        }

        /// <summary>
        /// Each call's client leaf closes when the call ends; the server stops.
        /// </summary>
        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void AFileGoesUpInPartsAndComesBackWholeFromTheAddressItsTokenNames()
        {
            var file = Enumerable.Range(0, 4 * 1024 * 1024 + 5).Select(i => (byte)(i * 7)).ToArray();

            var token = StorageFileHelper.Upload(file, _storage);
            var back = StorageFileHelper.DownloadFile(MessageBaseParameter.GetTokenIdFromToken(token),
                new TcpCreator(MessageBaseParameter.GetStorageServerPathFromToken(token)));

            Assert.StartsWith($"127.0.0.1:{_server.Server.Port}/", token);
            Assert.Equal(file, back);
        }

        [Fact]
        public void AnUnknownTokenThrowsAndNoTokenGivesNoFile()
        {
            Assert.Throws<InvalidOperationException>(() => StorageFileHelper.DownloadFile("f9", _storage));
            Assert.Empty(StorageFileHelper.DownloadFile("", _storage));
        }
    }
}
