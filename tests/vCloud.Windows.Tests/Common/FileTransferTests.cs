using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Protocol.Initializers;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Xunit;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// Chat files, course videos and report PDFs go to and come from the storage server through StorageFileHelper:
    /// an upload in 4 MiB parts that the server answers with the file's token, a download as a sequence of parts.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<string> _asked = new ConcurrentQueue<string>();
        private readonly ConcurrentDictionary<string, ServerLeaf> _leaves = new ConcurrentDictionary<string, ServerLeaf>();
        private readonly TcpCreator _storage;
        private readonly Thread _acceptor;

        public FileTransferTests()
        {
            CommonInitializer.Initialize(Path.Combine(Path.GetTempPath(), "vCloud.Windows.Tests"));
            ClientTagsInitializer.Initialize();
            _listener.Start();
            _acceptor = new Thread(Accept) { IsBackground = true };
            _acceptor.Start();
            _storage = new TcpCreator("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
        }

        /// <summary>
        /// Each call's client leaf closes when the call ends; the server stops listening and closes its leaves.
        /// </summary>
        public void Dispose()
        {
            _listener.Stop();
            _acceptor.Join();
            foreach (var leaf in _leaves.Values) leaf.Close();
        }

        [Fact]
        public void AFileGoesUpInPartsAndComesBackWhole()
        {
            var file = Enumerable.Range(0, 4 * 1024 * 1024 + 5).Select(i => (byte)(i * 7)).ToArray();

            var token = StorageFileHelper.Upload(file, _storage);
            var back = StorageFileHelper.DownloadFile(token, _storage);

            Assert.Equal("f1", token);
            Assert.Equal(new[] { "part 0/2 4194304", "part 1/2 5", "get f1" }, _asked);
            Assert.Equal(file, back);
        }

        [Fact]
        public void ARefusedUploadOrUnknownTokenThrowsAndNoTokenAsksNothing()
        {
            Assert.Throws<InvalidOperationException>(() => StorageFileHelper.Upload(new byte[] { 0xFF }, _storage));
            Assert.Throws<InvalidOperationException>(() => StorageFileHelper.DownloadFile("f9", _storage));
            Assert.Empty(StorageFileHelper.DownloadFile("", _storage));
            Assert.Equal(new[] { "part 0/1 1", "get f9" }, _asked);
        }

        private void Accept()
        {
            var files = new ConcurrentDictionary<string, byte[]>();
            try
            {
                while (true)
                {
                    var context = ChannelContext.Accept(new TcpConnection(_listener.AcceptTcpClient()));
                    if (_leaves.TryGetValue(context.LeafId, out var leaf))
                    {
                        if (context is InputChannelContext input) leaf.AddInputChannel(input);
                        else leaf.UpdateOutputChannel((OutputChannelContext)context);
                        continue;
                    }
                    _leaves[context.LeafId] = new StorageServerLeaf(context, _asked, files);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The storage server: keeps the parts of one upload and hands out tokens f1, f2…; refuses a file starting
        /// with 0xFF; sends a file back in two parts.
        /// </summary>
        private class StorageServerLeaf : ServerLeaf
        {
            private readonly ConcurrentQueue<string> _asked;
            private readonly ConcurrentDictionary<string, byte[]> _files;
            private readonly MemoryStream _upload = new MemoryStream();

            public StorageServerLeaf(ChannelContext context, ConcurrentQueue<string> asked, ConcurrentDictionary<string, byte[]> files)
                : base(context.LeafId, context.Mode, context)
            {
                _asked = asked;
                _files = files;
            }

            protected override void OnMessageArrived(MessageArrivedEventArgs e)
            {
                var store = StoreFileRequest.Convert(e.Message);
                var get = GetFileRequest.Convert(e.Message);
                if (store != null)
                {
                    var part = store.FileData.GetBytes();
                    _asked.Enqueue($"part {store.Index}/{store.Count} {part.Length}");
                    _upload.Write(part, 0, part.Length);
                    if (part.Length > 0 && part[0] == 0xFF)
                    {
                        e.Reply(new ResultMessage(1));
                    }
                    else if (store.Index < store.Count - 1)
                    {
                        e.Reply(new StoreFileSuccess(string.Empty));
                    }
                    else
                    {
                        var token = "f" + (_files.Count + 1);
                        _files[token] = _upload.ToArray();
                        e.Reply(new StoreFileSuccess(token));
                    }
                }
                else if (get != null)
                {
                    _asked.Enqueue($"get {get.FileToken}");
                    if (_files.TryGetValue(get.FileToken, out var file))
                    {
                        var half = file.Length / 2;
                        e.Reply(new SequenceMessage(0, 2, new GetFileSuccess(new ByteBuffer(file.Take(half).ToArray()))));
                        e.Reply(new SequenceMessage(1, 2, new GetFileSuccess(new ByteBuffer(file.Skip(half).ToArray()))));
                    }
                    else e.Reply(new ResultMessage(1));
                }
                else base.OnMessageArrived(e);
            }
        }
    }
}
