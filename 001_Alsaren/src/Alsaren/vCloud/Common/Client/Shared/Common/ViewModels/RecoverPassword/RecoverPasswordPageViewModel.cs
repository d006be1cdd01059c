/*
 * Drives password recovery in two user steps: the send command asks the register-account manager
 * to send a verify code to RegistInfo, and the submit command runs local field checks, then the
 * server's check of the code, then the password change. Both commands report by putting a status
 * name into RecoverStatus, which raises change notification for the view. The manager is fetched
 * once from AppManager when the page is built. RecoverAsync hands VerifyCode and RegistInfo to the
 * server's check, so the code from the send step is what submit needs.
 */
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RecoverPassword
{
    /// <summary>
    /// The recover-password window's page: a verify code is sent to the account's e-mail (phone in the Chinese UI, as
    /// the registration chooses), the server checks it, then takes the new password. Closing it (ClosedRequest)
    /// closes the window.
    /// </summary>
    public class RecoverPasswordPageViewModel : BasePageViewModel, IRecoverPasswordPageViewModel
    {
        private readonly IRegisterAccountManager _registerAccountManager;
        private string _recoverStatus;

        public RecoverPasswordPageViewModel()
        {
            // IsByEmail and IsByPhone read this manager's category on every get and raise no
            // change notification, so a binding sees a new category only when it reads them again.
            _registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            SendVerifyCommand = new ButtonCommand(OnSendVerifyCode, "GetVerifyCode");
            SubmitCommand = new ButtonCommand(OnSubmit, "Commit");
        }

        public bool IsByEmail => _registerAccountManager.CurrentRegistCategory == CurrentRegistCategory.Email;

        public bool IsByPhone => !IsByEmail;

        public string AccountName { get; set; }

        /// <summary>
        /// The account's e-mail address or phone number.
        /// </summary>
        public string RegistInfo { get; set; }

        public string VerifyCode { get; set; }

        public string Password { get; set; }

        public string ConfirmPassword { get; set; }

        public string RecoverStatus
        {
            get => _recoverStatus;
            // Only the two commands set this, always with an enum value's name, such as
            // "MissAccount" or "SendVerifyCodeFail".
            private set
            {
                _recoverStatus = value;
                OnPropertyChanged(() => RecoverStatus);
            }
        }

        public ButtonCommand SendVerifyCommand { get; }

        public ButtonCommand SubmitCommand { get; }

        private async void OnSendVerifyCode(object o)
        {
            // An empty or null RegistInfo skips the server and counts as RegistFail, which the
            // next line turns into SendVerifyCodeFail.
            var status = string.IsNullOrEmpty(RegistInfo) ? RegistAccountStatus.RegistFail : await _registerAccountManager.SendVerifyCodeAsync(RegistInfo);
            // Either success value maps to SendVerifyCode; any other status maps to
            // SendVerifyCodeFail.
            RecoverStatus = (status == RegistAccountStatus.SendVerifyCodeSuccess || status == RegistAccountStatus.SendEmailSuccess
                ? RecoverPasswordStatus.SendVerifyCode : RecoverPasswordStatus.SendVerifyCodeFail).ToString();
        }

        private async void OnSubmit(object o)
        {
            var status = await RecoverAsync();
            // The status is shown whatever the outcome; only Success closes the page and shows the
            // "AlterPasswordSuccess" hint.
            RecoverStatus = status.ToString();
            if (status == RecoverPasswordStatus.Success)
            {
                OnClosedRequest();
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("AlterPasswordSuccess");
            }
        }

        /// <summary>
        /// The first missing field or mismatch, else the server's check of the code and then its answer to the new
        /// password.
        /// </summary>
        public async Task<RecoverPasswordStatus> RecoverAsync()
        {
            // Checks run in this order and the first failure wins: with AccountName "bob",
            // VerifyCode null and unequal passwords, the result is MissVerifyCode. Only
            // AccountName rejects whitespace; the other fields reject just null or empty.
            if (string.IsNullOrWhiteSpace(AccountName)) return RecoverPasswordStatus.MissAccount;
            if (string.IsNullOrEmpty(VerifyCode)) return RecoverPasswordStatus.MissVerifyCode;
            if (string.IsNullOrEmpty(Password)) return RecoverPasswordStatus.MissPassword;
            if (string.IsNullOrEmpty(ConfirmPassword)) return RecoverPasswordStatus.MissPasswordAgain;
            if (Password != ConfirmPassword) return RecoverPasswordStatus.PasswordNotEqual;

            // The name is trimmed here and again for RecoverPassword; the code and RegistInfo go
            // as typed.
            var check = await _registerAccountManager.CheckVerifyCodeAsync(AccountName.Trim(), VerifyCode, RegistInfo);
            if (check != RegistAccountStatus.VerifyCodeIsAvailable)
            {
                return RecoverPasswordStatus.VerifyResetCodeFail;
            }
            // RecoverPassword is reached only after VerifyCodeIsAvailable, and its status is
            // returned unchanged.
            return await _registerAccountManager.RecoverPassword(AccountName.Trim(), Password);
        }
    }
}
