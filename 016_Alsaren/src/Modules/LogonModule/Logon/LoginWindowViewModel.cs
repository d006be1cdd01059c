/*
 * View model for the login dialog, built on the modal submit and cancel flow of its base class.
 * The constructor pre-fills the last logged-in user's name from the user repository and, if that
 * user has auto-login set, starts a timer that logs them in unless the user edits the name or
 * types a password first. Edits to UserName keep a prefix-match suggestion list in step with the
 * repository's users. Submitting checks the name and then the password against the repository, and
 * only a full success reaches the base submit. Closing is split in two: a flag is raised at once,
 * and the base close runs later on the main dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.SystemServices;
using Alsaren.Services.SystemServices.UserManage;
using System.Collections.Generic;

namespace Alsaren.Modules.LogonModule.Logon
{
    public class LoginWindowViewModel : ModalUiViewModel
    {
        /// <summary>
        /// Source of the known users, name checks and logon calls used by every validation path
        /// below.
        /// </summary>
        private readonly UserRepository _userRepository;

        #region Backing field

        private bool _isPasswordCorrect;
        private bool _isUserNameValid;
        private string _userName;
        private bool _closeRequesting;
        /// <summary>
        /// Non-null only when auto-login was started; Stop leaves it set but disabled, which is why
        /// OnSubmit also checks IsEnabled.
        /// </summary>
        private DispatcherTimer _autoLoginTimer;
        #endregion

        public LoginWindowViewModel()
        {
            PartiallyMatchedNames = new ObservableCollection<string>();
            // Both flags start true so no error shows before the user has entered anything.
            _isUserNameValid = true;
            _isPasswordCorrect = true;

            var systemSettingsManger = ServiceManager.Instance.GetService<ISystemSettingManager>();
            if (systemSettingsManger != null)
            {
                _userRepository = systemSettingsManger.UserRepository;

                var user = _userRepository.LastLoginUser;
                // The backing field is set directly, so the setter's timer and suggestion logic
                // does not run for the pre-filled name.
                _userName = user.UserName;
                _password = new SecureString();

                if (user.IsAutoLogin)
                {
                    // Field initializers run before the constructor body, so _autoLoginTimespan
                    // already holds 5 here, and AutoLogin fires after 5 seconds.
                    _autoLoginTimer = DispatcherTimerHelper.StartNewWithHandle(AutoLogin, TimeSpan.FromSeconds(_autoLoginTimespan), DispatcherPriority.Background);
                }
            }

            var uiService=ServiceManager.Instance.GetService<IUiService>();
            if(uiService!=null)
            {
                // The event is raised for windows in general, so the handler checks that the
                // destroyed window belongs to this view model.
                ServiceManager.Instance.GetService<IUiService>().WindowDestroyed += OnLoginWindowDestroyed;
            }

            ConfirmUserName = new Command("ConfirmUserName", OnConfirmUserName);
            ConfirmPassword = new Command("ConfirmPassword", OnConfirmPassword);
            
            var licenseManager = ServiceManager.Instance.GetService<ILicenseManager>();
            DemoLicenseAvailable = licenseManager.DemoMode;
            
            if (DemoLicenseAvailable)
            {
                DemoInfo = "Demo mode";
            }
        }

        private SecureString _password;

        public bool IsPasswordCorrect
        {
            get { return _isPasswordCorrect; }
            private set
            {
                _isPasswordCorrect = value;
                RaisePropertyChanged(() => IsPasswordCorrect);
            }
        }

        public bool IsUserNameValid
        {
            get { return _isUserNameValid; }
            private set
            {
                _isUserNameValid = value;
                RaisePropertyChanged(() => IsUserNameValid);
            }
        }

        public ObservableCollection<string> PartiallyMatchedNames
        {
            get;
            private set;
        }

        /// <summary>
        /// A null or empty selection leaves the current name untouched, so clearing the list's
        /// selection does not wipe the typed name.
        /// </summary>
        public string SelectedUserName
        {
            get { return _userName; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    UserName = value;
                }                
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                // Any edit clears a previous invalid-name error.
                IsUserNameValid = true;

                // The timer stops only when the text really changes, so re-setting the same
                // pre-filled name keeps auto-login pending.
                if (_autoLoginTimer != null && _userName != value)
                {
                    _autoLoginTimer.Stop();
                }

                _userName = value != null ? value.Trim() : null;
                this.RaisePropertyChanged("UserName");
                
                // An exact match is tested against the untrimmed value, while the suggestion list
                // is cleared later on the main dispatcher.
                if (string.IsNullOrEmpty(_userName) || _userRepository.AvailableUsers.Any(p => p.UserName == value))
                {
                    //Clear the suggestion list
                    ServiceManager.MainDispatcher.BeginInvoke(new Action(() => PartiallyMatchedNames.Clear()));
                    return;
                }

                List<string> matchedUserNames = new List<string>();
                
                foreach (var user in _userRepository.AvailableUsers)
                {
                    var name = user.UserName;

                    // The prefix test ignores case, but the exact test below does not: with users
                    // "Admin" and "Anna", "a" suggests both, while "Anna " trims to "Anna" and
                    // returns with the list unchanged.
                    if (name.StartsWith(_userName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (string.Equals(name, _userName))
                        {
                            return;
                        }
                        matchedUserNames.Add(user.UserName);
                    }
                }

                // Only the difference is applied, so entries that still match stay in place; going
                // from "a" to "ad" removes "Anna" and adds nothing.
                var toRemove = PartiallyMatchedNames.Where(p => !matchedUserNames.Contains(p)).ToList();
                var toAdd = matchedUserNames.    Where(p => !PartiallyMatchedNames.Contains(p)).ToList();

                foreach (var name in toRemove)
                {
                    PartiallyMatchedNames.Remove(name);
                }

                PartiallyMatchedNames.AddRange(toAdd);

            }
        }

        public bool DemoLicenseAvailable
        { get; private set; }

        public string DemoInfo { get; private set; }

        public Command ConfirmUserName { get; private set; }

        public Command ConfirmPassword { get; private set; }


        public bool CloseRequesting
        {
            get { return _closeRequesting; }
            private set
            {
                // A change is raised only on a real transition, so repeated close calls notify the
                // view once.
                if (_closeRequesting == value)
                {
                    return;
                }

                _closeRequesting = value;
                RaisePropertyChanged(() => CloseRequesting);
            }
        }

        public SecureString Password
        {
            get { return _password; }
            set
            {
                // This is a reference comparison, so assigning a new SecureString with the same
                // content still counts as a change.
                if (_password == value)
                {
                    return;
                }

                _password = value;
                // Any new password clears a previous wrong-password error.
                IsPasswordCorrect = true;

                //Cancel auto login when input password
                if (_autoLoginTimer != null && _password != null && _password.Length > 0)
                {
                    _autoLoginTimer.Stop();
                }
            }
        }
        private double _autoLoginTimespan = 5;


        void AutoLogin()
        {
            // Clearing the handle first means later name or password edits and OnSubmit no longer
            // see a pending auto-login.
            _autoLoginTimer = null;

            // Auto-login goes ahead only if the field still holds the last user's exact name,
            // compared case-sensitively.
            if (_userRepository.LastLoginUser != null && string.Equals(_userRepository.LastLoginUser.UserName, this.UserName))
            {
                _userRepository.AutoLogon(this.UserName);
                // The base submit is called directly, skipping this class's name and password
                // checks.
                base.OnSubmit(null);
            }
        }

        private void OnLoginWindowDestroyed(object sender, WindowEventArgs e)
        {
            if (e.Window != null && e.Window.ViewModel == this)
            {
                var uiService = ServiceManager.Instance.GetService<IUiService>();
                if(uiService!=null)
                {
                    uiService.WindowDestroyed -= OnLoginWindowDestroyed;
                    // Unsubscribing drops the service's reference to this view model before the
                    // logged-on flag is set.
                    uiService.IsLogon = true;
                }
            }
        }

        protected override void OnClosed()
        {
            // The flag is raised at once so bindings can react, while the real close is queued at
            // Input priority and runs after the current dispatcher work.
            CloseRequesting = true;
            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Input, new Action(InvokeCloserequest));
        }

        private void InvokeCloserequest()
        {

            base.OnClosed();
        }
        protected override void OnSubmit(object obj)
        {

            // While the timer is still running, submitting logs in at once instead of waiting for
            // the tick.
            if (_autoLoginTimer != null && _autoLoginTimer.IsEnabled)
            {
                AutoLogin();
                return;
            }

            // If the name is invalid, the password is not checked and IsPasswordCorrect keeps its
            // earlier value.
            IsUserNameValid = _userRepository.IsUserNameValid(UserName);
            if (IsUserNameValid)
            {
                // A null password counts as wrong without calling the repository.
                IsPasswordCorrect = Password != null && _userRepository.Logon(UserName, Password);
                if (IsPasswordCorrect)
                {
                    base.OnSubmit(obj);
                }                            
            }            
        }

        protected override void OnCancel(object obj)
        {
            // AutoLogon is passed null before the base cancel runs, where AutoLogin passes the
            // user's name.
            _userRepository.AutoLogon(null);
            base.OnCancel(obj);
        }

        #region Support Command Event
        private void OnConfirmUserName(object obj)
        {
            var focusargs = obj as KeyboardFocusChangedEventArgs;
            if (focusargs != null)
            {
                // A move of focus into a ScrollViewer is ignored, so the suggestions are neither
                // validated nor cleared at that point.
                if (focusargs.NewFocus is ScrollViewer) return;
            }
            IsUserNameValid = _userRepository.IsUserNameValid(UserName);
            PartiallyMatchedNames.Clear();
        }

        private void OnConfirmPassword(object obj)
        {
            var keyArgs = obj as KeyEventArgs;

            // Only the Return key submits; other keys, and arguments that are not key events, do
            // nothing.
            if (keyArgs != null && keyArgs.Key == Key.Return)
            {
                OnSubmit(null);
            }

        }
        #endregion
    }
}
