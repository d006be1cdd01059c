namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The local server an all-in-one client carries: started with the client, its start told
    /// through the client configuration's ServerStarted.
    /// </summary>
    public interface ILocalServerManager : IClientManager
    {
        /// <summary>
        /// Logs the client on again to the (restarted) local server with the last log-on's account.
        /// </summary>
        void LoginManagement();
    }
}
