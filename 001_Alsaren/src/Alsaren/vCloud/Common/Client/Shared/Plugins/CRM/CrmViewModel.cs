using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.CRM
{
    /// <summary>
    /// Menu entry of the CRM (application feedback) plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class CrmViewModel : MainMenuItemViewModel, ICrmViewModel
    {
        private readonly IUIManager _uiManager;

        public CrmViewModel()
        {
            PluginType = PluginType.CRM;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<ICrmViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show CRM (application feedback) page ex :{ex}");
            }
        }
    }
}
