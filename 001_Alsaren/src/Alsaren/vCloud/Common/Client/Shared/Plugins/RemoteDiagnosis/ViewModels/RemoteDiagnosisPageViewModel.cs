using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.RemoteDiagnosis.ViewModels
{
    /// <summary>
    /// Menu entry of the remote diagnosis plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class RemoteDiagnosisPageViewModel : MainMenuItemViewModel, IRemoteDiagnosisPageViewModel
    {
        private readonly IUIManager _uiManager;

        public RemoteDiagnosisPageViewModel()
        {
            PluginType = PluginType.RemoteDiagnosis;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IRemoteDiagnosisPageViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show remote diagnosis page ex :{ex}");
            }
        }
    }
}
