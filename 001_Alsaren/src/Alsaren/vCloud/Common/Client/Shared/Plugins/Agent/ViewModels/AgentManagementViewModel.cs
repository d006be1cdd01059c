using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Agent.ViewModels
{
    /// <summary>
    /// Menu entry of the agent management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class AgentManagementViewModel : MainMenuItemViewModel, IAgentManagementViewModel
    {
        private const int PageSize = 20;
        private readonly IUIManager _uiManager;
        private int _pageIndex;

        public ObservableCollection<AccountDetail> Agents { get; } = new ObservableCollection<AccountDetail>();

        public ButtonCommand ShowMoreCommand { get; }

        public AgentManagementViewModel()
        {
            PluginType = PluginType.AgentFunction;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            ShowMoreCommand = new ButtonCommand(OnExecuteSearchMore, "ShowMore");
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IAgentManagementViewModel>(this);
                await SearchAsync(true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show agent management page ex :{ex}");
            }
        }

        private async void OnExecuteSearchMore(object o)
        {
            try
            {
                await SearchAsync(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"AgentManagement search more ex :{ex}");
            }
        }

        /// <summary>
        /// The first search starts the list again from page one; a later one appends the next page.
        /// </summary>
        private async Task SearchAsync(bool first)
        {
            if (first)
            {
                _pageIndex = 0;
            }
            // The list's scroll asks again while a page is on its way: that page is not asked twice.
            else if (!ShowMoreCommand.IsVisible || IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var items = await AppManager.Instance.GetManager<IvCloudClientManager>().Account.FindAdminsAsync(_pageIndex + 1, PageSize, string.Empty);
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    if (first)
                    {
                        Agents.Clear();
                    }
                    foreach (var item in items)
                    {
                        Agents.Add(item);
                    }
                });
                _pageIndex++;
                // A short page was the last one.
                ShowMoreCommand.IsVisible = items.Count == PageSize;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
