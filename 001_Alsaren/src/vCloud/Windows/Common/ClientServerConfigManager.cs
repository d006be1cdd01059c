using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The servers the client knows, over the system setting's Host and Port it connects to.
    /// </summary>
    internal class ClientServerConfigManager : ClientManager, IClientServerConfigManager
    {
        private readonly ISystemManager _systemManager;

        public ClientServerConfigManager(ISystemManager systemManager)
        {
            _systemManager = systemManager;
            ServerConfig = new ServerConfig(systemManager);
        }

        public string ServerAddress => _systemManager.ServerAddress;

        public ServerConfig ServerConfig { get; }
    }
}
