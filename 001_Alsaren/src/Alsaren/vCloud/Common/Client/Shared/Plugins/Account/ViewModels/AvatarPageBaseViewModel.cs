/*
 * Abstract base for avatar pages. It resolves the account and UI managers once at construction and
 * exposes the Avatar bytes with change notification for subclasses to set.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    public abstract class AvatarPageBaseViewModel : BasePageViewModel
    {
        /// <summary>
        /// 账户管理
        /// </summary>
        protected readonly IAccountManager AccountManager;

        /// <summary>
        /// UI管理
        /// </summary>
        protected readonly IUIManager UiManager;

        protected AvatarPageBaseViewModel()
        {
            // Both managers are looked up from the AppManager singleton here, so they must already
            // be registered before any subclass is created.
            AccountManager = AppManager.Instance.GetManager<IAccountManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
        }


        #region Fields

        private byte[] _avatar;

        #endregion Fields

        #region Properties

        /// <summary>
        /// 用户头像
        /// </summary>
        public byte[] Avatar
        {
            get { return _avatar; }
            set
            {
                // Reference comparison: assigning the same array instance raises no notification.
                if (_avatar == value) return;
                _avatar = value; OnPropertyChanged("Avatar");
            }
        }

        #endregion Properties
    }
}
