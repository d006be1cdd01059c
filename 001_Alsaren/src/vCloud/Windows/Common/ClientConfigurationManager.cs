using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// Reads the installation the client runs in: a cart system sets the CartSystem environment
    /// variable (HasVBox when a VBox is fitted), an all-in-one install carries the local server
    /// beside the client.
    /// </summary>
    internal class ClientConfigurationManager : IClientConfigurationManager
    {
        internal const string LocalServerFolder = "PersonalFenritorDependencies";
        internal const string LocalServerName = "vCloud.Server.Core";

        private readonly string _baseDirectory;

        public ClientConfigurationManager() : this(AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        internal ClientConfigurationManager(string baseDirectory)
        {
            _baseDirectory = baseDirectory;
            IsCartSystemVersion = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CartSystem"));
            IsAllInOneVersion = File.Exists(Path.Combine(_baseDirectory, LocalServerFolder, LocalServerName + ".exe"));
        }

        public bool IsCartSystemVersion { get; }

        public bool IsAllInOneVersion { get; }

        public bool IsCloudVersion => !IsAllInOneVersion;

        public bool IsLocalServerStarted => IsAllInOneVersion && Process.GetProcessesByName(LocalServerName).Any();

        public string AccountName => AppManager.Instance.GetManager<ILocalDataManager>().ProfileOfLastLogin?.AccountName;

        public bool HasServerManagementPermission => AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail?.UserPermission == UserPermissions.High;

        public bool IsFirstLogin => AppManager.Instance.GetManager<ILoginManager>().IsFirstLogin;

        public bool IsSingleLogin { get; set; }

        public int SingleMode { get; set; }

        public event Action ServerStarted;

        public event EventHandler<string> ServerExpired;

        internal void RaiseServerStarted()
        {
            ServerStarted?.Invoke();
        }

        public void Dispose()
        {
            ServerStarted = null;
            ServerExpired = null;
        }
    }
}
