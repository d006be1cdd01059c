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

        private EventHandler<string> _serverExpired;
        private string _expiredLicenseText;

        /// <summary>
        /// Raised when the local server reports its licence run out, with the server's text; a handler added after
        /// the report is told at once.
        /// </summary>
        public event EventHandler<string> ServerExpired
        {
            add
            {
                _serverExpired += value;
                if (_expiredLicenseText != null)
                {
                    value(this, _expiredLicenseText);
                }
            }
            remove { _serverExpired -= value; }
        }

        internal void RaiseServerStarted()
        {
            ServerStarted?.Invoke();
        }

        internal void RaiseServerExpired(string licenseText)
        {
            _expiredLicenseText = licenseText;
            _serverExpired?.Invoke(this, licenseText);
        }

        public void Dispose()
        {
            ServerStarted = null;
            _serverExpired = null;
        }
    }
}
