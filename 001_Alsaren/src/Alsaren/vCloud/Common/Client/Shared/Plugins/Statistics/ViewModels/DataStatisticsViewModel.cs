/*
 * Menu entry for the data statistics plugin: a click asks the UI manager to show the page
 * registered under IDataStatisticsViewModel, with this object as that page's view model.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Statistics.ViewModels
{
    /// <summary>
    /// Menu entry of the data statistics plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class DataStatisticsViewModel : MainMenuItemViewModel, IDataStatisticsViewModel
    {
        private readonly IUIManager _uiManager;

        public DataStatisticsViewModel()
        {
            PluginType = PluginType.DataStatistics;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
        }

        protected override async void OnClickMenuItem(object o)
        {
            // OnClickMenuItem is async void, so no caller can await it or catch its exception; a
            // failure to show the page is logged here instead.
            try
            {
                await _uiManager.ShowPageAsync<IDataStatisticsViewModel>(this);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show data statistics page ex :{ex}");
            }
        }
    }
}
