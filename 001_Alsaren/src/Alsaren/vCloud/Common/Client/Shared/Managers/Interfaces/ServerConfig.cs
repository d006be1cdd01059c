using System.Collections.Generic;
using System.Linq;
using System.Net;
using Alsaren.IUS.Common.ConfigModel.Parameters;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public enum AddServerResult
    {
        Success,
        AlreadyExist,
        InvalidAddress
    }

    /// <summary>
    /// One server as "host:port".
    /// </summary>
    public class ServerUrl
    {
        public ServerUrl(string serverAddress)
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; }
    }

    /// <summary>
    /// The servers known to the client; the default one is the system setting's Host and Port,
    /// which the client connects to.
    /// </summary>
    public class ServerConfig
    {
        private readonly ISystemManager _systemManager;
        private readonly List<ServerUrl> _serverUrls = new List<ServerUrl>();

        public ServerConfig(ISystemManager systemManager)
        {
            _systemManager = systemManager;
            _serverUrls.Add(new ServerUrl(systemManager.ServerAddress + ":" + systemManager.Port));
        }

        public IReadOnlyList<ServerUrl> ServerUrls => _serverUrls;

        public ServerUrl DedaultServerUrl
        {
            get
            {
                var address = _systemManager.ServerAddress + ":" + _systemManager.Port;
                return _serverUrls.FirstOrDefault(x => x.ServerAddress == address) ?? new ServerUrl(address);
            }
            set
            {
                if (value == null || !TrySplit(value.ServerAddress, out var host, out var port))
                {
                    return;
                }
                _systemManager.GetParameter<StringParameter>("Host").Value = host;
                _systemManager.GetParameter<IntParameter>("Port").Value = port;
            }
        }

        public AddServerResult AddServerAddress(string serverAddress)
        {
            if (!TrySplit(serverAddress, out _, out _))
            {
                return AddServerResult.InvalidAddress;
            }
            if (_serverUrls.Any(x => x.ServerAddress == serverAddress))
            {
                return AddServerResult.AlreadyExist;
            }
            _serverUrls.Add(new ServerUrl(serverAddress));
            return AddServerResult.Success;
        }

        private static bool TrySplit(string serverAddress, out string host, out int port)
        {
            host = null;
            port = 0;
            var parts = serverAddress?.Split(':');
            if (parts == null || parts.Length != 2 || string.IsNullOrWhiteSpace(parts[0]))
            {
                return false;
            }
            host = parts[0].Trim();
            return int.TryParse(parts[1], out port) && port > 0 && port <= IPEndPoint.MaxPort;
        }
    }
}
