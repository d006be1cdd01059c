using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales
{
    /// <summary>
    /// Plugin of type AfterSales; its menu entry shows the after-sales terminals page.
    /// </summary>
    internal class AfterSalesPlugin : ClientPlugin
    {
        public AfterSalesPlugin() : base(PluginType.AfterSales)
        {
            ViewModel = new AfterSalesPageViewModel() { Description = Type.ToString() };
        }
    }
}
