using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Menu entry of the after-sales terminals plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class AfterSalesPageViewModel : MainMenuItemViewModel, IAfterSalesPageViewModel
    {
        private readonly IUIManager _uiManager;

        public AfterSalesPageViewModel()
        {
            PluginType = PluginType.AfterSales;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IAfterSalesPageViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show after-sales terminals page ex :{ex}");
            }
        }
    }
}
