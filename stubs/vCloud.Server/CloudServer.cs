// Stand-in for the cloud server the cloud client (projects/vCloud.Windows) logs on to, with its storage and upgrade
// servers (the server is another program, not in the sources): it takes each connection with the client library's
// own ChannelContext/ServerLeaf and answers the requests the client's jobs send from a data folder (CloudData).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Protocol.Initializers;

namespace vCloud.Server
{
    /// <summary>
    /// Listens on one address and port; a connection whose leaf id is known joins that leaf (a client's second
    /// channel), any other starts a leaf. Dispose stops listening and closes the leaves.
    /// </summary>
    public class CloudServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Thread _acceptor;
        private readonly ConcurrentDictionary<string, CloudServerLeaf> _leaves = new ConcurrentDictionary<string, CloudServerLeaf>();

        public CloudData Data { get; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public CloudServer(string dataFolder, string host, int port)
        {
            ServerTagsInitializer.Initialize();
            Data = new CloudData(dataFolder);
            _listener = new TcpListener(Dns.GetHostAddresses(host).First(), port);
            _acceptor = new Thread(Accept) { IsBackground = true, Name = "vCloud.Server" };
        }

        public void Start()
        {
            _listener.Start();
            _acceptor.Start();
        }

        /// <summary>
        /// The leaves an account is logged on with, but the one given.
        /// </summary>
        internal IEnumerable<CloudServerLeaf> LeavesOf(string accountId, CloudServerLeaf except)
        {
            return _leaves.Values.Where(leaf => leaf != except && leaf.AccountId == accountId).ToList();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    var context = ChannelContext.Accept(new TcpConnection(client));
                    if (_leaves.TryGetValue(context.LeafId, out var leaf))
                    {
                        if (context is InputChannelContext input) leaf.AddInputChannel(input);
                        else leaf.UpdateOutputChannel((OutputChannelContext)context);
                        continue;
                    }
                    leaf = new CloudServerLeaf(context, this);
                    _leaves[context.LeafId] = leaf;
                    leaf.Closed += (s, e) => _leaves.TryRemove(leaf.Id, out _);
                }
                catch (Exception)
                {
                    client.Close();
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            if (_acceptor.IsAlive) _acceptor.Join();
            foreach (var leaf in _leaves.Values) leaf.Close();
        }
    }
}
