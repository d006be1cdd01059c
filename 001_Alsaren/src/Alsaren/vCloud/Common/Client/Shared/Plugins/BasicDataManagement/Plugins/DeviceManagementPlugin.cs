using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Plugins
{
    /// <summary>
    /// Plugin of type DeviceManagement; its menu entry shows the device management page.
    /// </summary>
    internal class DeviceManagementPlugin : ClientPlugin
    {
        public DeviceManagementPlugin() : base(PluginType.DeviceManagement)
        {
            ViewModel = new DeviceManagementViewModel() { Description = Type.ToString() };
        }
    }
}
