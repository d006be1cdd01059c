using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using DisplayPlugin.Common.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// The settings the client hands a display plugin: its language and log folder, over the
    /// client's system and account managers.
    /// </summary>
    public class ProxyDisplayPluginSetting : IDisplayPluginSetting
    {
        private readonly ISystemManager _systemManager;
        private readonly IAccountManager _accountManager;

        public ProxyDisplayPluginSetting(ISystemManager systemManager, IAccountManager accountManager)
        {
            _systemManager = systemManager;
            _accountManager = accountManager;
        }

        public string Language { get; set; }

        public string LoggerPath { get; set; }
    }
}
