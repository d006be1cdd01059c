using System;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// What kind of installation the client runs in (cart system, all-in-one with a local server,
    /// cloud) and how it was started. The start reads it before any window opens.
    /// </summary>
    public interface IClientConfigurationManager : IClientManager
    {
        bool IsCartSystemVersion { get; }

        bool IsAllInOneVersion { get; }

        bool IsCloudVersion { get; }

        bool IsLocalServerStarted { get; }

        /// <summary>
        /// The account the client logged on with last.
        /// </summary>
        string AccountName { get; }

        /// <summary>
        /// Whether the logged-on account may manage the server (its permission is High): an
        /// all-in-one then offers backing up and restoring the local server's data.
        /// </summary>
        bool HasServerManagementPermission { get; }

        /// <summary>
        /// Whether the account just logged on had never logged on to this client before (a
        /// carotid system or all-in-one then asks it to change its password first).
        /// </summary>
        bool IsFirstLogin { get; }

        /// <summary>
        /// Set when the client was started with a login link.
        /// </summary>
        bool IsSingleLogin { get; set; }

        /// <summary>
        /// 1 when the login link names its own server.
        /// </summary>
        int SingleMode { get; set; }

        event Action ServerStarted;

        event EventHandler<string> ServerExpired;
    }
}
