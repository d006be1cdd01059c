using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BastCase
{
    /// <summary>
    /// Menu entry of the best cases plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class OverseasWonderfulCaseListViewModel : MainMenuItemViewModel, IWonderfulCaseListViewModel
    {
        private readonly IUIManager _uiManager;

        public OverseasWonderfulCaseListViewModel()
        {
            PluginType = PluginType.CasePlugin;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        /// <summary>
        /// The case sharing site the page shows.
        /// </summary>
        public WonderfulCaseListViewModel WonderfulCaseListViewModel { get; } = new WonderfulCaseListViewModel();

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IWonderfulCaseListViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show best cases page ex :{ex}");
            }
        }
    }
}
