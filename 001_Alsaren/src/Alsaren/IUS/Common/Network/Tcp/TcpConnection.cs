/*
 * Wraps an already connected TcpClient as an ITcp: reads go straight to the client's network
 * stream, while writes pass through a BufferedStream over that same stream and reach the socket
 * only on flush or when the buffer fills. Remote and Local are captured once at construction, and
 * the two timeouts pass through to the client.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Alsaren.IUS.Common.Network.Channels;

namespace Alsaren.IUS.Common.Network.Tcp
{
    /// <summary>
    /// A connected TCP socket. Writes are buffered until the write stream is flushed, so a whole
    /// exchange leaves in one go. A timeout of 0 waits without limit.
    /// </summary>
    public class TcpConnection : ITcp
    {
        private readonly TcpClient _client;

        public TcpConnection(TcpClient client)
        {
            _client = client;
            // Nagle's algorithm is off, so a flushed exchange leaves at once instead of waiting to
            // be merged with later writes.
            _client.NoDelay = true;
            Remote = ToHostInfo(client.Client.RemoteEndPoint);
            Local = ToHostInfo(client.Client.LocalEndPoint);
            ReadStream = client.GetStream();
            WriteStream = new BufferedStream(ReadStream);
        }

        public int SendTimeout
        {
            get => _client.SendTimeout;
            set => _client.SendTimeout = value;
        }

        public int ReadTimeout
        {
            get => _client.ReceiveTimeout;
            set => _client.ReceiveTimeout = value;
        }

        public HostInfo Remote { get; }

        public HostInfo Local { get; }

        public Stream ReadStream { get; }

        public Stream WriteStream { get; }

        public bool Connected => _client.Connected;

        public void Disconnect()
        {
            _client.Close();
        }

        private static HostInfo ToHostInfo(EndPoint endPoint)
        {
            // The endpoint is cast to IPEndPoint and kept as its address text plus port number.
            var ipEndPoint = (IPEndPoint)endPoint;
            return new HostInfo(ipEndPoint.Address.ToString(), ipEndPoint.Port);
        }
    }
}
