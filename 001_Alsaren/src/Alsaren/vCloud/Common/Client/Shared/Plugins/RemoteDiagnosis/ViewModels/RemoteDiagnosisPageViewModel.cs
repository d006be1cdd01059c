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
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
        }

        /// <summary>
        /// Run when the page's list is scrolled to its end. No server message lists consultation
        /// records, so there is no next page to load.
        /// </summary>
        public ButtonCommand SearchMoreCommand { get; }

        private void OnExecuteSearchMore(object o)
        {
            Logger.WriteLineInfo("Search more consultation records: no server message lists them");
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
