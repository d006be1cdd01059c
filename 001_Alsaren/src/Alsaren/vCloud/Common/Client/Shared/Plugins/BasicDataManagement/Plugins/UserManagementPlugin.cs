using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Plugins
{
    /// <summary>
    /// Plugin of type UserManagement; its menu entry shows the user management page.
    /// </summary>
    internal class UserManagementPlugin : ClientPlugin
    {
        public UserManagementPlugin() : base(PluginType.UserManagement)
        {
            ViewModel = new UserManagementViewModel() { Description = Type.ToString() };
        }
    }
}
