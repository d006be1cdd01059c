using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase
{
    /// <summary>
    /// Plugin of type CasePlugin; its menu entry shows the best cases page.
    /// </summary>
    internal class BastCasePlugin : ClientPlugin
    {
        public BastCasePlugin() : base(PluginType.CasePlugin)
        {
            ViewModel = new OverseasWonderfulCaseListViewModel() { Description = Type.ToString() };
        }
    }
}
