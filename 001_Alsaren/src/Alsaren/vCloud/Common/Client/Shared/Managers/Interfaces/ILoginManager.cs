using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Logined stays false until the Login event has been raised.
    /// </summary>
    public interface ILoginManager : IClientManager
    {
        bool Logined { get; }

        /// <summary>
        /// Whether the last log-on was the account's first on this client: no profile of it was
        /// stored for this server before.
        /// </summary>
        bool IsFirstLogin { get; }

        event EventHandler<LoginArgs> Login;

        event EventHandler<LogOffArgs> Logoff;

        /// <summary>
        /// The defaults remember the password and log in automatically; isOffine allows an offline
        /// login.
        /// </summary>
        Task LoginAsync(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false);

        /// <summary>
        /// Pass true to also delete the stored profile, so the next start needs credentials.
        /// Answers the server's log-off status.
        /// </summary>
        Task<LogoffStatus> LogOffAsync(bool removeProfile = false);

        void RemoveAccountProfile(string accountId);

        /// <summary>
        /// Logs in without an account name or password.
        /// </summary>
        Task VisitorLoginAsync(LoginSource loginSource);
    }
}
