using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.BasicDataManagement.ViewModels
{
    /// <summary>
    /// Menu entry of the user management plugin: a click shows its page, with this view model as the page's.
    /// </summary>
    internal class UserManagementViewModel : MainMenuItemViewModel, IUserManagementViewModel
    {
        private const int PageSize = 20;
        private readonly IUIManager _uiManager;
        private int _pageIndex;

        public ObservableCollection<AccountDetail> Users { get; } = new ObservableCollection<AccountDetail>();

        public ButtonCommand SearchMoreCommand { get; }

        /// <summary>
        /// Raised once the first page has replaced the list, so the list view goes back to its top.
        /// </summary>
        public event EventHandler DataGridRefreshed;

        public UserManagementViewModel()
        {
            PluginType = PluginType.UserManagement;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            SearchMoreCommand = new ButtonCommand(OnExecuteSearchMore, "SearchMore");
        }

        protected override async void OnClickMenuItem(object o)
        {
            try
            {
                await _uiManager.ShowPageAsync<IUserManagementViewModel>(this);
                await SearchAsync(true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Show user management page ex :{ex}");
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
                Logger.WriteLineError($"UserManagement search more ex :{ex}");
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
                var items = await AppManager.Instance.GetManager<IvCloudClientManager>().Account.FindUsersAsync(_pageIndex + 1, PageSize, string.Empty);
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    if (first)
                    {
                        Users.Clear();
                    }
                    foreach (var item in items)
                    {
                        Users.Add(item);
                    }
                });
                _pageIndex++;
                // A short page was the last one.
                SearchMoreCommand.IsVisible = items.Count == PageSize;
                if (first)
                {
                    DataGridRefreshed?.Invoke(this, EventArgs.Empty);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
