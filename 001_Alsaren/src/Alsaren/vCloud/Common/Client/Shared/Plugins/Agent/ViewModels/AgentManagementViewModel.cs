using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels
{
    /// <summary>
    /// Menu entry of the agent management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class AgentManagementViewModel : MainMenuItemViewModel, IAgentManagementViewModel
    {
        private readonly IUIManager _uiManager;

        public AgentManagementViewModel()
        {
            PluginType = PluginType.AgentFunction;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IAgentManagementViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show agent management page ex :{ex}");
            }
        }
    }
}
