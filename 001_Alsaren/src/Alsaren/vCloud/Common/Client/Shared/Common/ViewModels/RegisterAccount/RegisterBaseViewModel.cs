/*
 * Shared base for the registration tabs. It holds the account form fields, the send-code and
 * submit commands, and a status string shown after each attempt. Subclasses supply the actual send
 * and register calls and decide when buttons are enabled through overridable hooks, which every
 * form field setter invokes. Command handlers catch errors so the status always ends up set, and a
 * successful registration is reported to the register account manager with the entered account
 * name and password. A background countdown, stopped by a ManualResetEvent, disables the send
 * button between code requests.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.RegisterAccount
{
    internal abstract class RegisterBaseViewModel : TabItemViewModel
    {
        protected readonly IRegisterAccountManager RegisterAccountManager;

        private string _verifyCode;
        private string _accountName;
        private string _password;
        private string _confirmPassword;
        private string _registStatus;
        /// <summary>
        /// Created unsignaled. The countdown loop sets it when time runs out, which ends the loop,
        /// and CountDownSendButton resets it before each new countdown.
        /// </summary>
        private readonly ManualResetEvent _closeEvent = new ManualResetEvent(false);
        private string _sendButtonContent;
        private bool _sendVerifyCodeEnable;
        private bool _isForeign;

        #region Public Properties

        /// <summary>
        /// Unlike the other fields, this raises no property change.
        /// </summary>
        public bool IsForeign
        {
            get { return _isForeign; }
            set
            {
                if (_isForeign != value)
                {
                    _isForeign = value;
                }
            }
        }

        /// <summary>
        /// Each form field setter notifies and then calls OnSubmitCommandIsEnable, so the subclass
        /// can recompute whether submit is enabled.
        /// </summary>
        public string VerifyCode
        {
            get { return _verifyCode; }
            set
            {
                if (_verifyCode != value)
                {
                    _verifyCode = value;
                    OnPropertyChanged("VerifyCode");
                    OnSubmitCommandIsEnable();
                }
            }
        }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                if (_accountName != value)
                {
                    _accountName = value;
                    OnPropertyChanged("AccountName");
                    OnSubmitCommandIsEnable();
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                    OnSubmitCommandIsEnable();
                }
            }
        }

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set
            {
                if (_confirmPassword != value)
                {
                    _confirmPassword = value;
                    OnPropertyChanged("ConfirmPassword");
                    OnSubmitCommandIsEnable();
                }
            }
        }

        public bool SendVerifyCodeEnable
        {
            get { return _sendVerifyCodeEnable; }
            set
            {
                if (_sendVerifyCodeEnable != value)
                {
                    _sendVerifyCodeEnable = value;
                    OnPropertyChanged("SendVerifyCodeEnable");
                }
            }
        }

        public string RegistStatus
        {
            get { return _registStatus; }
            set
            {
                if (_registStatus != value)
                {
                    _registStatus = value;
                    OnPropertyChanged("RegistStatus");
                }
            }
        }

        public ButtonCommand SendVerifyCommand { get; }

        public ButtonCommand SubmitCommand { get; }

        public string SendButtonContent
        {
            get { return _sendButtonContent; }
            set
            {
                if (_sendButtonContent != value)
                {
                    _sendButtonContent = value;
                    OnPropertyChanged("SendButtonContent");
                }
            }
        }
        #endregion
        protected RegisterBaseViewModel() : base(string.Empty)
        {
            RegisterAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();
            SendVerifyCommand = new ButtonCommand(OnSendVerifyCode, string.Empty, CanSendVerifyCommanExecuted);
            SendButtonContent = TranslateHelper.Translate("GetVerifyCode");
            // Submit starts disabled and stays so until a subclass hook enables it.
            SubmitCommand = new ButtonCommand(OnRegisterAccount, "")
            {
                IsEnabled = false,
                Description = "Register"       
            };
        }
        protected abstract bool CanSendVerifyCommanExecuted(object arg);

        private async void OnRegisterAccount(object o)
        {
            // ConnectFail is the status reported when Register throws. The finally block always
            // publishes the status name, and only RegistSuccessful triggers the success
            // notification.
            var status = RegistAccountStatus.ConnectFail;
            try
            {
                status = await Register();
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnRegisterAccount error:{exception}");
            }
            finally
            {
                RegistStatus = status.ToString();
                if (status == RegistAccountStatus.RegistSuccessful)
                {
                    ExecuteAfterRegistSuccess();
                }
            }
        }

        private async void OnSendVerifyCode(object o)
        {
            // Same pattern as registration: a thrown error is logged and shown as ConnectFail.
            var status = RegistAccountStatus.ConnectFail;
            try
            {    
                status = await SendVerifyCode();        
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"OnSendVerifyCode error:{exception}");
            }
            finally
            {
                RegistStatus = status.ToString();
            }
        }
        /// <summary>
        /// Callers do not await this, so the countdown runs alongside the send request. The button
        /// is re-enabled only when the timer returns 0.
        /// </summary>
        protected async void CountDownSendButton(int interval = 60)
        {
            SendVerifyCommand.IsEnabled = false;
            _closeEvent.Reset();
            var res = await CountDownTimer(interval);
            if (res == 0)
            {
                SendVerifyCommand.IsEnabled = true;
                SendButtonContent = TranslateHelper.Translate("GetVerifyCode");
            }
        }

        private Task<int> CountDownTimer(int interval)
        {
            // Runs on a thread-pool thread, so SendButtonContent changes are raised off the
            // calling thread. With interval 60, each one-second wait times out and the label shows
            // 59 down to 0. On the 61st second interval is 0 and the event is set, so the next
            // WaitOne returns at once and 0 is returned about 61 seconds after the start.
            return Task.Run(() =>
            {
                while (!_closeEvent.WaitOne(TimeSpan.FromSeconds(1)))
                {
                    if (interval > 0)
                    {
                        SendButtonContent = string.Format(TranslateHelper.Translate("RetryAfterSeconds"),
                            --interval);
                    }
                    else
                    {
                        _closeEvent.Set();
                    }
                }
                return interval;
            });

        }
        protected virtual async Task<RegistAccountStatus> SendVerifyCode()
        {
            return
              await new Task<RegistAccountStatus>(() =>
              {
                  return RegistAccountStatus.ConnectFail;
              });
        }

        protected virtual async Task<RegistAccountStatus> Register()
        {
            return
                await new Task<RegistAccountStatus>(() =>
                {
                    return RegistAccountStatus.ConnectFail;
                });
        }

        /// <summary>
        /// Hands the manager the entered account name and password of the newly registered account.
        /// </summary>
        private void ExecuteAfterRegistSuccess()
        {
            RegisterAccountManager.OnRegisterSuccessful(new CurrentRegisterAccount(AccountName, Password));
        }

        /// <summary>
        /// Checks run in order and the first failure wins: account non-blank and at most 20
        /// characters, password non-blank and 6 to 20 characters, then password equal to the
        /// confirmation. For example, a 5-character password returns PasswordIsInvalid even if the
        /// confirmation differs. Lengths are measured on the raw strings, including any spaces.
        /// </summary>
        protected RegistAccountStatus ProCheck()
        {
            if (string.IsNullOrWhiteSpace(_accountName))
            {
                return RegistAccountStatus.AccountIsEmpty;
            }

            if (_accountName.Length > 20)
            {
                return RegistAccountStatus.AccountLengthExceedsLimit;
            }

            if (string.IsNullOrWhiteSpace(_password))
            {
                return RegistAccountStatus.PasswordIsEmpty;
            }

            if (_password.Length < 6 || _password.Length > 20)
            {
                return RegistAccountStatus.PasswordIsInvalid;
            }

            if (_password != _confirmPassword)
            {
                return RegistAccountStatus.ConfirmPasswordNotMatch;
            }
            return RegistAccountStatus.RegistInfoIsAvailabe;
        }

        /// <summary>
        /// Empty by default; subclasses override it to enable or disable submit after any form
        /// field changes.
        /// </summary>
        protected virtual void OnSubmitCommandIsEnable()
        {

        }

        /// <summary>
        /// Empty by default; subclasses override it to update SendVerifyCodeEnable.
        /// </summary>
        protected virtual void OnSendVerifyCodeEnableChange()
        {

        }

        /// <summary>
        /// Each assignment goes through its setter, so every field that changes raises a
        /// notification and re-runs the submit-enable hook.
        /// </summary>
        protected void Clear()
        {
            VerifyCode = string.Empty;
            AccountName = string.Empty;
            Password = string.Empty;
            ConfirmPassword = string.Empty;
        }
    }
}
