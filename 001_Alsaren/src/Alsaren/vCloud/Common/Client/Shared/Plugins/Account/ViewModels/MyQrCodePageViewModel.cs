/*
 * Builds the account's QR image from the account manager's current details each time that manager
 * reports an update, and exposes it as a bindable byte array. The constructor subscribes to the
 * manager's event and RemoveRegisteredEvent removes that handler, so the two calls must be paired.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Mobile.ViewModel;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// The account's QR code (account id and name, as a friend scans it); made again when the
    /// account details change.
    /// </summary>
    public class MyQrCodePageViewModel : BasePageViewModel, IMyQrCodePageViewModel
    {
        private readonly IAccountManager _accountManager;
        /// <summary>
        /// Stays null until the first AccountDetailUpdated arrives after construction, because the
        /// constructor does not build an image itself.
        /// </summary>
        private byte[] _qrCodeImage;

        public byte[] QrCodeImage
        {
            get { return _qrCodeImage; }
            private set
            {
                _qrCodeImage = value;
                OnPropertyChanged(() => QrCodeImage);
            }
        }

        public MyQrCodePageViewModel()
        {
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _accountManager.AccountDetailUpdated += OnAccountDetailUpdated;
        }

        public void RemoveRegisteredEvent()
        {
            // Until this runs, the manager's event keeps a reference to this view model through
            // the handler.
            _accountManager.AccountDetailUpdated -= OnAccountDetailUpdated;
        }

        private void OnAccountDetailUpdated(object sender, AccountDetailUpdatedArgs e)
        {
            var accountDetail = _accountManager.CurrentAccountDetail;
            // With no current details, the earlier image (or null) is kept rather than cleared.
            if (accountDetail == null)
            {
                return;
            }

            var parameter = new QrCodeParameter();
            parameter.AddEncryptItem(QrCodeParameterConstant.AccountId, accountDetail.Id);
            parameter.AddItem(QrCodeParameterConstant.AccountName, accountDetail.Name);
            // The private setter raises the change notification, so a view bound to QrCodeImage
            // redraws with the new bytes.
            QrCodeImage = QrCodeGenerator.GenerateImage(parameter.SerializeToString());
        }
    }
}
