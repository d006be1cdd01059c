/*
 * Acts as the main-menu item for patch management: a click asks the UI manager to show the page
 * registered under IPatchManagementPageViewModel, passing this same object as that page's view
 * model.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Menu entry of the patch management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class PatchManagementPageViewModel : MainMenuItemViewModel, IPatchManagementPageViewModel
    {
        private readonly IUIManager _uiManager;

        public PatchManagementPageViewModel()
        {
            PluginType = PluginType.PatchManagement;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                // OnClickMenuItem is async void, so an exception here would not reach the caller;
                // it is caught and logged instead, and the click then shows nothing.
                await _uiManager.ShowPageAsync<IPatchManagementPageViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show patch management page ex :{ex}");
            }
        }
    }
}
