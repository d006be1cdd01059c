/*
 * Represents one row on the system settings page, identified by a key. The key is translated for
 * display and also chooses what happens on navigate. "AlterPassword" opens the password page but
 * shows a hint for visitors. "ClearCache" and "Quit" each ask for Yes/No confirmation before
 * clearing the cache or logging off, and they log and hint on failure. The three flags and texts
 * passed to the constructor only drive what the row displays.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    public class SystemSettingItemDetailViewModel : ItemDetailBaseViewModel
    {
        private readonly IUIManager _uiManager;

        public SystemSettingItemDetailViewModel(string key, bool showIcon, bool showUpdateInfo, string updateInfo) : base(key)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            IsShowIcon = showIcon;
            IsShowUpdateInfo = showUpdateInfo;
            UpdateInfo = updateInfo;
        }

        private bool _isShowIcon;

        /// <summary>
        /// Unlike IsLoading on the page view models, these setters raise PropertyChanged even when
        /// the value is unchanged.
        /// </summary>
        public bool IsShowIcon
        {
            get { return _isShowIcon; }
            set
            {
                _isShowIcon = value;
                OnPropertyChanged(() => IsShowIcon);
            }
        }

        private bool _isShowUpdateInfo;

        public bool IsShowUpdateInfo
        {
            get { return _isShowUpdateInfo; }
            set
            {
                _isShowUpdateInfo = value;
                OnPropertyChanged(() => IsShowUpdateInfo);
            }
        }

        private string _updateInfo;

        public string UpdateInfo
        {
            get { return _updateInfo; }
            set
            {
                _updateInfo = value;
                OnPropertyChanged(() => UpdateInfo);
            }
        }

        /// <summary>
        /// Translated again on every read, so it follows whatever TranslateHelper returns at that
        /// moment.
        /// </summary>
        public string DisplayContent => TranslateHelper.Translate(Key);

        /// <summary>
        /// Keys other than the three listed do nothing.
        /// </summary>
        protected override async void OnNavigateCommandExecute(object sender)
        {
            switch (Key)
            {
                case "AlterPassword":
                {
                    // The visitor check runs at click time, so it reflects the account state at
                    // that moment and not at construction.
                    if (AppManager.Instance.GetManager<IAccountManager>().IsVisitor)
                    {
                        _uiManager.ShowHintMessage("NoAuthority");
                        return;
                    }
                    await _uiManager.ShowPageAsync<IAlterPasswordPageViewModel>();
                    break;
                }
                case "ClearCache":
                    ClearCache();
                    break;
                case "Quit":
                    Logoff();
                    break;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it, which is why all errors are caught
        /// inside. Only a Yes answer triggers the log-off.
        /// </summary>
        private async void Logoff()
        {
            try
            {
                if (await _uiManager.ShowMessageBoxAsync("Prompt", "ConfirmQuit",
                        MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
                {
                    await AppManager.Instance.GetManager<ILoginManager>().LogOffAsync();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Log off failed:{e}");
                _uiManager.ShowHintMessage("login off fail");
            }
        }

        private async void ClearCache()
        {
            try
            {
                if (await _uiManager.ShowMessageBoxAsync("Prompt", "ConfirmToClearCache",
                        MessageBoxButtonEnum.YesNo) == MessageBoxResult.Yes)
                {
                    // The success hint is shown only if ClearCache returns without throwing.
                    // Otherwise the catch block shows the failure hint.
                    ClearCacheHelper.ClearCache();
                    _uiManager.ShowHintMessage("ClearCacheSuccess");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Clear cache fail:{e}");
                _uiManager.ShowHintMessage("ClearCacheFail");
            }
        }
    }
}
