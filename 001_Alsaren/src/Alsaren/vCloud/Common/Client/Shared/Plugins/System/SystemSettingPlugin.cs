/*
 * Defines the system-settings plugin: it is registered with PluginType.System, marked Reserved,
 * and given a new SystemSettingViewModel when it is constructed.
 */
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System
{
    internal class SystemSettingPlugin : ClientPlugin
    {
        public SystemSettingPlugin()
            : base(PluginType.System)
        {
            Reserved = true;
            ViewModel = new SystemSettingViewModel();
        }
    }
}
