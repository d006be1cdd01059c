using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// Menu entry of the user management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class UserManagementViewModel : MainMenuItemViewModel, IUserManagementViewModel
    {
        private readonly IUIManager _uiManager;

        public UserManagementViewModel()
        {
            PluginType = PluginType.UserManagement;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IUserManagementViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show user management page ex :{ex}");
            }
        }
    }
}
