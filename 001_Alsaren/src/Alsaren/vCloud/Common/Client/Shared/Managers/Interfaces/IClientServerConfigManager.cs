namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The servers this client knows and the one it connects to.
    /// </summary>
    public interface IClientServerConfigManager : IClientManager
    {
        /// <summary>
        /// The host of the server the client connects to.
        /// </summary>
        string ServerAddress { get; }

        ServerConfig ServerConfig { get; }
    }
}
