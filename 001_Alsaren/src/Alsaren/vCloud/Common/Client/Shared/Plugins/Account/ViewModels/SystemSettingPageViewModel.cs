/*
 * Holds the fixed list of settings rows: change password, clear cache and quit. The page closes
 * itself when the login manager raises its log-off event. Only the password row shows an icon, and
 * no row shows update info.
 */
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    public class SystemSettingPageViewModel:BasePageViewModel, ISystemSettingPageViewModel
    {
        private readonly ILoginManager _loginManager;

        public SystemSettingPageViewModel()
        {
            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            // Because of this handler, a confirmed "Quit" row action leads to this page requesting
            // its own close once log-off is raised.
            _loginManager.Logoff += OnLogoff;
            SettingPageItems = new ObservableCollection<ItemDetailBaseViewModel>()
            {
                new SystemSettingItemDetailViewModel("AlterPassword", true, false, string.Empty),
                new SystemSettingItemDetailViewModel("ClearCache", false, false, string.Empty),
                new SystemSettingItemDetailViewModel("Quit", false, false, string.Empty)
            };
        }

        private void OnLogoff(object sender, LogOffArgs e)
        {
            OnClosedRequest();
        }

        public ObservableCollection<ItemDetailBaseViewModel> SettingPageItems { get; }
    }
}
