using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Menu entry of the after-sales terminals plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class AfterSalesPageViewModel : MainMenuItemViewModel, IAfterSalesPageViewModel
    {
        private const int PageSize = 20;
        private readonly IUIManager _uiManager;
        private int _pageIndex;
        private IList<TerminalInfo> _all = new List<TerminalInfo>();

        public ObservableCollection<TerminalInfo> Terminals { get; } = new ObservableCollection<TerminalInfo>();

        public ButtonCommand SearchMoreCommand { get; }

        /// <summary>
        /// Raised once the first page has replaced the list, so the list view goes back to its top.
        /// </summary>
        public event EventHandler TerminalRefresh;

        public AfterSalesPageViewModel()
        {
            PluginType = PluginType.AfterSales;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IAfterSalesPageViewModel>(this);
                await SearchAsync(true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show after-sales terminals page ex :{ex}");
            }
        }

        private async void OnExecuteSearchMore(object o)
        {
            try
            {
                await SearchAsync(false);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"AfterSales search more ex :{ex}");
            }
        }

        /// <summary>
        /// The first search starts the list again from page one; a later one appends the next page.
        /// </summary>
        private async Task SearchAsync(bool first)
        {
            if (first)
            {
                _pageIndex = 0;
            }
            // The list's scroll asks again while a page is on its way: that page is not asked twice.
            else if (!SearchMoreCommand.IsVisible || IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                var items = first ? (_all = await AppManager.Instance.GetManager<IvCloudClientManager>().Account.FindTerminalsBySalesUserAsync()) : _all;
                items = items.Skip(_pageIndex * PageSize).Take(PageSize).ToList();
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    if (first)
                    {
                        Terminals.Clear();
                    }
                    foreach (var item in items)
                    {
                        Terminals.Add(item);
                    }
                });
                _pageIndex++;
                SearchMoreCommand.IsVisible = _all.Count > _pageIndex * PageSize;
                if (first)
                {
                    TerminalRefresh?.Invoke(this, EventArgs.Empty);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
