using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels
{
    /// <summary>
    /// Menu entry of the front page plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class FrontPageViewModel : MainMenuItemViewModel, IFrontPageViewModel
    {
        private readonly IUIManager _uiManager;

        public FrontPageViewModel()
        {
            PluginType = PluginType.FrontPage;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override void OnClickMenuItem(object o)
        {
            DoShow();
        }

        /// <summary>
        /// Shows the front page, with this entry as its view model.
        /// </summary>
        public async void DoShow()
        {
            try
            {
                await _uiManager.ShowPageAsync<IFrontPageViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show front page page ex :{ex}");
            }
        }
    }
}
