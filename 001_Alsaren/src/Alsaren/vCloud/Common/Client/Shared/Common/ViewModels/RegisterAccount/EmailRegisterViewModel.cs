/*
 * Registers an account by e-mail. The address setter keeps the send flag, the send command and the
 * submit command's enabled state in step; SendVerifyCode validates the address locally before
 * asking the manager to send a code, and Register wraps RegistEmailAccount in IsBusy. The base
 * class supplies the commands, ProCheck, the manager and CountDownSendButton, and calls the
 * overrides here. RegistEmailAccount returns the first failing status in the order address, code,
 * shared rules, then the server's answer.
 */
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount
{
    /// <summary>
    /// E-mail tab of the registration page; adds e-mail checks and the send-code flow on top of the
    /// shared account and password rules.
    /// </summary>
    internal class EmailRegisterViewModel : RegisterBaseViewModel
    {
        private string _emailAddress;

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                // Setting the same text raises nothing and leaves every enabled state as it was.
                if (_emailAddress != value)
                {
                    _emailAddress = value;
                    OnPropertyChanged(() => EmailAddress);
                    // All three updates depend on EmailAddress being non-empty, so each must run
                    // after the field is stored.
                    OnSendVerifyCodeEnableChange();

                    SendVerifyCommand.OnCanExecuteChanged();
                    OnSubmitCommandIsEnable();
                }
            }
        }

        public RegistAccountStatus CheckEmailAddress()
        {
            // Whitespace counts as empty here, while the enable checks use IsNullOrEmpty, so "  "
            // enables the send button but gives EmailAddressIsEmpty.
            if (string.IsNullOrWhiteSpace(_emailAddress))
            {
                return RegistAccountStatus.EmailAddressIsEmpty;
            }

            if (!Validator.IsEmail(_emailAddress))
            {
                return RegistAccountStatus.EmailAddressIsInvalid;
            }
            return RegistAccountStatus.EmailAddressIsAvailable;
        }

        /// <summary>
        /// Checks the address, the code, then account and password rules; the server is asked
        /// only when every local check passes.
        /// </summary>
        public async Task<RegistAccountStatus> RegistEmailAccount()
        {
            var status = CheckEmailAddress();
            if (status != RegistAccountStatus.EmailAddressIsAvailable)
            {
                return status;
            }

            // A whitespace-only code is rejected before the shared account and password rules run.
            if (string.IsNullOrWhiteSpace(VerifyCode))
            {
                return RegistAccountStatus.VerifyCodeIsInvalid;
            }

            var procheck = ProCheck();
            // RegistInfoIsAvailabe, spelled as it stands, is ProCheck's only passing value.
            if (procheck != RegistAccountStatus.RegistInfoIsAvailabe)
            {
                return procheck;
            }

            // The address goes to the server untrimmed, as typed.
            return await RegisterAccountManager.RegistAccountAsync(EmailAddress, VerifyCode, AccountName, Password);
        }

        protected override bool CanSendVerifyCommanExecuted(object arg)
        {
            return !string.IsNullOrEmpty(EmailAddress);
        }

        protected override async Task<RegistAccountStatus> SendVerifyCode()
        {
            var status = CheckEmailAddress();
            if (status == RegistAccountStatus.EmailAddressIsAvailable)
            {
                // The countdown starts only once the address passes, and before the send, so a
                // failed send still counts down.
                CountDownSendButton();
                try
                {
                    // The finally clears IsBusy even when the send throws; the exception still
                    // reaches the caller.
                    IsBusy = true;
                    status = await RegisterAccountManager.SendVerifyCodeAsync(_emailAddress);
                }
                finally
                {
                    IsBusy = false;
                }
            }

            // An invalid address returns its check status without contacting the manager.
            return status;
        }

        protected override void OnSubmitCommandIsEnable()
        {
            // Submit needs all five fields non-empty; content checks wait for RegistEmailAccount.
            SubmitCommand.IsEnabled = !(string.IsNullOrEmpty(EmailAddress) || string.IsNullOrEmpty(VerifyCode) ||
                string.IsNullOrEmpty(AccountName) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword));
        }

        protected override void OnSendVerifyCodeEnableChange()
        {
            SendVerifyCodeEnable = !string.IsNullOrEmpty(EmailAddress);
        }

        protected override async Task<RegistAccountStatus> Register()
        {
            try
            {
                // IsBusy stays true across the local checks as well as the server call.
                IsBusy = true;
                return await RegistEmailAccount();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
