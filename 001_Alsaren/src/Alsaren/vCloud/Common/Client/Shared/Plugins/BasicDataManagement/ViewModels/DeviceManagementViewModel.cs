using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// Menu entry of the device management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class DeviceManagementViewModel : MainMenuItemViewModel, IDeviceManagementViewModel
    {
        private readonly IUIManager _uiManager;

        public DeviceManagementViewModel()
        {
            PluginType = PluginType.DeviceManagement;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IDeviceManagementViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show device management page ex :{ex}");
            }
        }
    }
}
