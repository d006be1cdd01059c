/*
 * Base page view model for terminal image pages. It fetches the UI and account managers when
 * constructed and exposes ImageData with change notification.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels.AssignTerminal
{
    public class TerminalImageBaseViewModel : BasePageViewModel
    {
        #region Fields
        /// <summary>
        /// Protected and not readonly, so derived classes can use or replace either manager.
        /// </summary>
        protected IUIManager UiManager;
        protected IAccountManager AccountManager;
        private byte[] _imageData;
        #endregion

        #region Properties

        public byte[] ImageData
        {
            get { return _imageData; }
            set
            {
                if (_imageData != value)
                {
                    _imageData = value;
                    OnPropertyChanged("ImageData");
                }
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Protected, so only derived pages construct it. AppManager must be able to supply both
        /// managers at that time.
        /// </summary>
        protected TerminalImageBaseViewModel()
        {
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            AccountManager = AppManager.Instance.GetManager<IAccountManager>();
        }
        #endregion

    }
}
