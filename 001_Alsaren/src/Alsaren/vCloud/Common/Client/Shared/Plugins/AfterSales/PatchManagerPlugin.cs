using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales
{
    /// <summary>
    /// Plugin of type PatchManagement; its menu entry shows the patch management page.
    /// </summary>
    internal class PatchManagerPlugin : ClientPlugin
    {
        public PatchManagerPlugin() : base(PluginType.PatchManagement)
        {
            ViewModel = new PatchManagementPageViewModel() { Description = Type.ToString() };
        }
    }
}
