using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// The login page: account name and password (filled from the last login's profile), the
    /// remember-password and auto-login choices, and the login command. The login manager's
    /// result becomes Status; a successful login closes the page.
    /// </summary>
    public class LoginPageViewModel : ModalPageViewModel, ILoginPageViewModel
    {
        public enum LoginProccessStatus
        {
            None,
            LoginSuccess,
            UpgradeSuccess,
            LoginServiceFail,
            Unknown,
            NotFoundUser,
            InvalidateAccountOrPassword,
            UserNotActivate,
            UserNotUpgrade,
            InvalidateLicense,
            MaxLoginAccount,
            UpgradeFailed,
            LoginWarning,
            VersionNotSupport,
        }

        private readonly ILoginManager _loginManager;
        private readonly IPlatformManager _platformManager;
        private string _accountName;
        private string _password;
        private bool _isRememberPassword;
        private bool _isAutoLogin;
        private LoginProccessStatus _status;

        /// <summary>
        /// The program's start arguments (single-login mode), kept for the login view.
        /// </summary>
        public string[] StartArgs { get; }

        public string AccountName
        {
            get { return _accountName; }
            set
            {
                if (_accountName != value)
                {
                    _accountName = value;
                    OnPropertyChanged(() => AccountName);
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
                    OnPropertyChanged(() => Password);
                }
            }
        }

        public bool IsRememberPassword
        {
            get { return _isRememberPassword; }
            set
            {
                if (_isRememberPassword != value)
                {
                    _isRememberPassword = value;
                    OnPropertyChanged(() => IsRememberPassword);
                }
            }
        }

        public bool IsAutoLogin
        {
            get { return _isAutoLogin; }
            set
            {
                if (_isAutoLogin != value)
                {
                    _isAutoLogin = value;
                    OnPropertyChanged(() => IsAutoLogin);
                }
            }
        }

        public LoginProccessStatus Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => Status);
                }
            }
        }

        public ButtonCommand LoginCommand { get; }

        public LoginPageViewModel(string[] startArgs = null)
        {
            StartArgs = startArgs;
            _loginManager = AppManager.Instance.GetManager<ILoginManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            LoginCommand = new ButtonCommand(OnLogin, "Login");

            var profile = AppManager.Instance.GetManager<ILocalDataManager>().ProfileOfLastLogin;
            if (profile != null)
            {
                AccountName = profile.AccountName;
                IsRememberPassword = profile.IsRememberPassword;
                IsAutoLogin = profile.AutoLogin;
                if (profile.IsRememberPassword)
                {
                    Password = profile.AccountPassord;
                }
            }

            _loginManager.Login += OnLoginResult;
        }

        public override void Dispose()
        {
            _loginManager.Login -= OnLoginResult;
            base.Dispose();
        }

        /// <summary>
        /// An empty name or password is refused here; otherwise the login runs and its result
        /// arrives through the login manager's Login event.
        /// </summary>
        private async void OnLogin(object o)
        {
            if (IsBusy)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(AccountName) || string.IsNullOrEmpty(Password))
            {
                Status = LoginProccessStatus.InvalidateAccountOrPassword;
                return;
            }

            Status = LoginProccessStatus.None;
            IsBusy = true;
            try
            {
                await _loginManager.LoginAsync(0, AccountName.Trim(), Password, _platformManager.LoginSource, IsRememberPassword, IsAutoLogin);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnLoginResult(object sender, LoginArgs e)
        {
            Status = ToProccessStatus(e.LoginStatus, e.IsOffLine);
            if (Status == LoginProccessStatus.LoginSuccess)
            {
                _platformManager.MainDispatcher.Invoke(OnClosedRequest);
            }
        }

        private static LoginProccessStatus ToProccessStatus(LoginStatus loginStatus, bool isOffLine)
        {
            if (isOffLine)
            {
                return LoginProccessStatus.LoginSuccess;
            }
            switch (loginStatus)
            {
                case LoginStatus.Success:
                    return LoginProccessStatus.LoginSuccess;
                case LoginStatus.WrongAccount:
                    return LoginProccessStatus.NotFoundUser;
                case LoginStatus.WrongPassword:
                    return LoginProccessStatus.InvalidateAccountOrPassword;
                case LoginStatus.ApplyInfoNotConfirm:
                    return LoginProccessStatus.UserNotActivate;
                case LoginStatus.MaxVisitor:
                    return LoginProccessStatus.MaxLoginAccount;
                case LoginStatus.DuplicateLogin:
                    return LoginProccessStatus.LoginWarning;
                case LoginStatus.ReconnectionFailed:
                    return LoginProccessStatus.LoginServiceFail;
                default:
                    return LoginProccessStatus.Unknown;
            }
        }
    }
}
