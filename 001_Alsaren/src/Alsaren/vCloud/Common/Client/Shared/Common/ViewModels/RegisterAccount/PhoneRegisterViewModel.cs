/*
 * Phone-number variant of the registration tab, in which the phone number drives the send-code and
 * submit button states. Sending a code validates the number, starts the base class countdown and
 * calls the register account manager. Registering validates the phone, the code and the shared
 * account fields in order, and only then calls the manager. IsBusy is raised around each network
 * call and cleared even on failure.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount
{
    internal class PhoneRegisterViewModel : RegisterBaseViewModel
    {
        private string _phoneNumber;

        /// <summary>
        /// Besides notifying, each change re-evaluates the send-code flag, the send command's
        /// can-execute state and the submit button.
        /// </summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                if (_phoneNumber != value)
                {
                    _phoneNumber = value;
                    OnPropertyChanged(() => PhoneNumber);
                    OnSendVerifyCodeEnableChange();

                    SendVerifyCommand.OnCanExecuteChanged();
                    OnSubmitCommandIsEnable();
                }
            }
        }

        #region Public Methods

        /// <summary>
        /// Emptiness is checked before format, so a blank number reports PhoneNumberIsEmpty rather
        /// than PhoneNumberIsInvalid.
        /// </summary>
        public RegistAccountStatus CheckPhoneNnmber()
        {
            if (string.IsNullOrWhiteSpace(_phoneNumber))
            {
                return RegistAccountStatus.PhoneNumberIsEmpty;
            }

            if (!Validator.IsMobile(_phoneNumber))
            {
                return RegistAccountStatus.PhoneNumberIsInvalid;
            }
            return RegistAccountStatus.PhoneNumberIsAvailable;
        }

        public async Task<RegistAccountStatus> SendPhoneVerifyCode()
        {
            return await RegisterAccountManager.SendVerifyCodeAsync(_phoneNumber);
        }

        /// <summary>
        /// Returns the first failing check without touching the network: phone number, then a
        /// non-blank verify code, then ProCheck's account and password rules. Only a fully valid
        /// form reaches RegistAccountAsync.
        /// </summary>
        public async Task<RegistAccountStatus> RegistMobileAccount()
        {
            var status = CheckPhoneNnmber();
            if (status != RegistAccountStatus.PhoneNumberIsAvailable)
            {
                return status;
            }

            if (string.IsNullOrWhiteSpace(VerifyCode))
            {
                return RegistAccountStatus.VerifyCodeIsInvalid;
            }

            var procheck = ProCheck();
            if (procheck != RegistAccountStatus.RegistInfoIsAvailabe)
            {
                return procheck;
            }

            return await RegisterAccountManager.RegistAccountAsync(PhoneNumber,
                                                              VerifyCode,
                                                              AccountName,
                                                              Password);
        }
        #endregion

        #region Override Methods
        protected override bool CanSendVerifyCommanExecuted(object arg)
        {
            // Only emptiness is tested here. A whitespace-only number can still execute the
            // command, and CheckPhoneNnmber then rejects it.
            return !string.IsNullOrEmpty(PhoneNumber);
        }

        protected override async Task<RegistAccountStatus> SendVerifyCode()
        {
            var status = CheckPhoneNnmber();
            if (status == RegistAccountStatus.PhoneNumberIsAvailable)
            {
                // The countdown starts before the request and is not awaited. The send button
                // therefore stays disabled for the whole countdown even if sending fails.
                CountDownSendButton();
                try
                {
                    IsBusy = true;
                    status = await SendPhoneVerifyCode();
                }
                finally
                {
                    IsBusy = false;
                }
            }

            return status;
        }

        protected override void OnSubmitCommandIsEnable()
        {
            // Enables submit only when all five fields are non-empty. Their validity is not
            // checked here; RegistMobileAccount checks it on submit.
            if (string.IsNullOrEmpty(PhoneNumber) || string.IsNullOrEmpty(VerifyCode) || string.IsNullOrEmpty(AccountName) ||
               string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword))
            {
                if (SubmitCommand.IsEnabled)
                {
                    SubmitCommand.IsEnabled = false;
                }
            }
            else
            {
                SubmitCommand.IsEnabled = true;
            }
        }

        protected override void OnSendVerifyCodeEnableChange()
        {
            if (!string.IsNullOrEmpty(PhoneNumber))
            {
                SendVerifyCodeEnable = true;
            }
            else
            {
                SendVerifyCodeEnable = false;
            }
        }
        protected override async Task<RegistAccountStatus> Register()
        {
            var status = RegistAccountStatus.RegistFail;
            try
            {
                IsBusy = true;
                // An exception here skips the return but still clears IsBusy. The base class
                // OnRegisterAccount catches it, logs it and reports ConnectFail.
                status = await RegistMobileAccount();
            }
            finally
            {
                IsBusy = false;
            }
            return status;
        }

        #endregion
    }
}
