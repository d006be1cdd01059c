/*
 * Changes the account password. The new password and its confirmation are checked locally first.
 * The account manager is then asked to make the change, and its result is mapped either to a
 * translated ErrorText or, on success, to a hint, a page-close request and the optional callback.
 * The parameterless constructor serves a plain change. The other constructor only stores the
 * callback.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Account.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    internal class AlterPasswordViewModel : BasePageViewModel, IAlterPasswordPageViewModel
    {
        private readonly IAccountManager _accountManager;

        private string _originalPassword;
        private string _newPassword;
        private string _confirmNewPassword;
        private string _errorText;
        /// <summary>
        /// Optional callback, null when the parameterless constructor is used, and run only after a
        /// successful change.
        /// </summary>
        private readonly Action _changed;

        /// <summary>
        /// 初始化
        /// </summary>
        public AlterPasswordViewModel()
        {
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            // OnConfirmExecute runs whenever this command fires and ignores its argument.
            ConfirmCommand = new ButtonCommand(OnConfirmExecute, "Submit");
        }

        /// <summary>
        /// The page a log-on opens: once the password is changed, <paramref name="changed"/> runs
        /// (the first log-on goes on to its security questions). The page reads the same whether
        /// or not <paramref name="isFirstLogin"/> is set.
        /// </summary>
        public AlterPasswordViewModel(Action changed, bool isFirstLogin) : this()
        {
            _changed = changed;
        }

        public string OriginalPassword
        {
            get { return _originalPassword; }
            set
            {
                if (_originalPassword == value) return;
                _originalPassword = value; OnPropertyChanged("OriginalPassword");
            }
        }

        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                if (_newPassword == value) return;
                _newPassword = value; OnPropertyChanged("NewPassword");
            }
        }

        public string ConfirmNewPassword
        {
            get { return _confirmNewPassword; }
            set
            {
                if (_confirmNewPassword == value) return;
                _confirmNewPassword = value; OnPropertyChanged("ConfirmNewPassword");
            }
        }

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                if (_errorText == value) return;
                _errorText = value; OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// 确认按钮Command
        /// </summary>
        public global::System.Windows.Input.ICommand ConfirmCommand { get; }

        /// <summary>
        /// 确认
        /// </summary>
        private async void OnConfirmExecute(object o)
        {
            // Checks run in a fixed order: missing fields, then length, then match. The first
            // failure sets ErrorText and stops. OriginalPassword is not checked here and is passed
            // on as it is, even if null.
            if (string.IsNullOrEmpty(_newPassword) ||
                string.IsNullOrEmpty(_confirmNewPassword))
            {
                ErrorText = TranslateHelper.Translate("PasswordIsNull");
                return;
            }
            // Length is counted in characters, and 6 to 20 is accepted inclusively: "abcde" (5)
            // fails, "abcdef" (6) passes, and a 21-character password fails.
            if (_newPassword.Length < 6 || _newPassword.Length > 20)
            {
                ErrorText = TranslateHelper.Translate("NewPasswordFormatError");
                return;
            }
            // String.Equals is ordinal and case-sensitive, so "Abc123" and "abc123" count as
            // different.
            if (!String.Equals(_newPassword, _confirmNewPassword))
            {
                ErrorText = TranslateHelper.Translate("PasswordIsNotEqual");
                return;
            }

            try
            {
                var result =
                    await _accountManager.ChangeAccountPasswordAsync(_originalPassword, _newPassword);

                switch (result)
                {
                    case ChangePasswordResult.Success:

                        AppManager.Instance.GetManager<IUIManager>()
                            .ShowHintMessage("AlterPasswordSuccess");

                        // The close request is made before the callback, so whatever the callback
                        // opens comes after this page asks to close.
                        OnClosedRequest();
                        _changed?.Invoke();

                        break;
                    case ChangePasswordResult.WrongOriginalPassword:

                        ErrorText = TranslateHelper.Translate("OriginalPasswordError");
                        break;
                    case ChangePasswordResult.Fail:

                        ErrorText = TranslateHelper.Translate("AlterPasswordFail");
                        break;
                    // A result value not listed here leaves ErrorText as it was.
                    case ChangePasswordResult.Unknown:
                        ErrorText = TranslateHelper.Translate("AlterPasswordError");
                        break;
                }
            }
            catch(Exception ex)
            {
                // The method is async void, so this catch is where failures of the manager call
                // end. They are logged and shown with the same text as an Unknown result.
                Alsaren.IUS.Common.Log.Logger.WriteLineError($"change password error:{ex}");

                ErrorText = TranslateHelper.Translate("AlterPasswordError");
            }
        }
    }
}
