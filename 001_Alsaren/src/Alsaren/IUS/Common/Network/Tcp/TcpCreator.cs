using System;
using System.Net.Sockets;

namespace Alsaren.IUS.Common.Network.Tcp
{
    /// <summary>
    /// Opens TCP connections to one server, given as address and port or as "host:port".
    /// </summary>
    public class TcpCreator : ITcpCreator
    {
        private readonly string _address;
        private readonly int _port;

        public TcpCreator(string address, int port)
        {
            _address = address;
            _port = port;
        }

        public TcpCreator(string url)
            : this(url.Split(':')[0], Convert.ToInt32(url.Split(':')[1]))
        {
        }

        public ITcp CreateTcp()
        {
            var client = new TcpClient();
            try
            {
                client.Connect(_address, _port);
            }
            catch
            {
                client.Close();
                throw;
            }
            return new TcpConnection(client);
        }

        public override string ToString()
        {
            return $"{_address}:{_port}";
        }
    }
}
