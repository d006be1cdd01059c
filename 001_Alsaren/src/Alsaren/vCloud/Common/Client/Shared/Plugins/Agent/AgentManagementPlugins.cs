using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Agent
{
    /// <summary>
    /// Plugin of type AgentFunction; its menu entry shows the agent management page.
    /// </summary>
    internal class AgentManagementPlugins : ClientPlugin
    {
        public AgentManagementPlugins() : base(PluginType.AgentFunction)
        {
            ViewModel = new AgentManagementViewModel() { Description = Type.ToString() };
        }
    }
}
