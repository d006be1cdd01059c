/*
 * Edits the file server folder and its optional credentials, backed by four system setting
 * parameters. The constructor looks up the parameters and fills the editors through
 * UpdateServerPath. Activation reloads the editors and starts watching network availability, which
 * enables or disables the Test button. Save copies the editor values into the parameters and
 * CheckValueIfChanged compares the two; both treat user name and password as relevant only while
 * authentication is checked.
 */
namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using System;
    using System.Net.NetworkInformation;

    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Services.SystemServices.ManagedNetwork;
    using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
    using Alsaren.Infrastructure;
    public class ServerPathGroupViewModel : GroupViewModel
    {
        public const string ParameterKeyServer = "Server";
        public const string ParameterKeyFold = "ServerPath";
        public const string ParameterIsAuthentication = "IsAuthentication";
        public const string ParameterUserName = "ServerUser";
        public const string ParameterPassword = "ServerPwd";

        /// <summary>
        /// This field holds the folder parameter, read from the entry keyed by ParameterKeyFold.
        /// </summary>
        private readonly StringParameter _paraServer;
        private readonly BoolParameter _paraIsAuthen;
        private readonly StringParameter _paraUser;
        private readonly StringParameter _paraPwd;

        public ButtonCommand TestPath { get; private set; }

        public SingleStringViewModel Folder { get; private set; }

        public BoolViewModel IsAuthentication { get; private set; }
        public SingleStringViewModel UserName { get; private set; }
        public SingleStringViewModel Password { get; private set; }

        public ServerPathGroupViewModel(string name)
            :base(name)
        {
            // These are lookups by key, and each as cast yields null if an entry has a different
            // parameter type.
            _paraServer = SystemSettingManager.Parameters[ParameterKeyFold] as StringParameter;
            _paraIsAuthen = SystemSettingManager.Parameters[ParameterIsAuthentication] as BoolParameter;
            _paraUser = SystemSettingManager.Parameters[ParameterUserName] as StringParameter;
            _paraPwd = SystemSettingManager.Parameters[ParameterPassword] as StringParameter;

            // The Test button starts enabled only if a network is available at construction time.
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            TestPath = new ButtonCommand("Test", OnTestPathExecuted)
            {
                Description = "Test",
                IsEnabled = isNetworkAvailable
            };

            Folder = new SingleStringViewModel(ParameterKeyFold,1024);
            IsAuthentication = new BoolViewModel(ParameterIsAuthentication);
            UserName = new SingleStringViewModel(ParameterUserName, 1024);
            Password = new SingleStringViewModel(ParameterPassword, 1024);

            // Toggling authentication shows or hides the credential editors and clears them when
            // it is switched off.
            IsAuthentication.IsCheckedChanged += IsAuthenticationOnIsCheckedChanged;
            UpdateServerPath();
        }

        public bool Save()
        {
            _paraServer.Value = Folder.Value;
            _paraIsAuthen.Value = IsAuthentication.IsChecked;

            // With authentication off, the stored user name and password are left as they were
            // rather than cleared.
            if (IsAuthentication.IsChecked)
            {
                _paraUser.Value = UserName.Value;
                _paraPwd.Value = Password.Value;
            }
            // The method reports success on every path that returns normally.
            return true;
        }

        public bool CheckValueIfChanged()
        {
            // The folder text is compared with the parameter's string form, so any text
            // difference, including case or trailing spaces, counts as a change.
            if (_paraServer.GetAsString() != Folder.Value || _paraIsAuthen.Value != IsAuthentication.IsChecked)
            {
                return true;
            }
            // Credential differences count only while authentication is checked and are ignored
            // otherwise.
            if (IsAuthentication.IsChecked)
            {
                if (_paraUser.Value != UserName.Value || _paraPwd.Value != Password.Value)
                {
                    return true;
                }
            }
            return false;
        }

        private void IsAuthenticationOnIsCheckedChanged(object sender, EventArgs eventArgs)
        {
            UserName.IsVisible = IsAuthentication.IsChecked;
            Password.IsVisible = IsAuthentication.IsChecked;

            if (!IsAuthentication.IsChecked)
            {
                // Clearing the editors means that re-checking authentication starts with empty
                // fields rather than the earlier input.
                UserName.UpdateValue(string.Empty);
                Password.UpdateValue(string.Empty);
            }
        }

        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                // The handler is attached only while the group is active and is removed on
                // deactivation.
                NetworkChange.NetworkAvailabilityChanged+=OnNetworkAvailableChanged;
                UpdateServerPath();
                // Called directly so the Test button reflects any availability change that
                // happened while the group was inactive.
                OnNetworkAvailableChanged(null,EventArgs.Empty);
            }
            else
            {
                NetworkChange.NetworkAvailabilityChanged-=OnNetworkAvailableChanged;
            }
        }

        private void UpdateServerPath()
        {
            Folder.UpdateValue(_paraServer.GetAsString());
            // The checkbox index is taken from the parameter's Index.
            IsAuthentication.UpdateValue(_paraIsAuthen.GetAsString(), _paraIsAuthen.Index);

            // Visibility uses the parameter's Value and treats a missing parameter as no
            // authentication.
            bool isAuthentication = _paraIsAuthen != null && _paraIsAuthen.Value;
            UserName.IsVisible = isAuthentication;
            Password.IsVisible = isAuthentication;

            // Credentials are loaded only when authentication is on; otherwise the editors keep
            // their current text.
            if(isAuthentication)
            {
                UserName.UpdateValue(_paraUser.GetAsString());
                Password.UpdateValue(_paraPwd.GetAsString());
            }
        }

        private void OnTestPathExecuted(object para)
        {
            // Tests the values currently in the editors, not the saved parameters.
            ServerTest.DoRunAction(Folder.Value, IsAuthentication.IsChecked, UserName.Value, Password.Value);
        }

        private void OnNetworkAvailableChanged(object sender,EventArgs eventArgs)
        {
            // NetworkAvailabilityChanged is raised on a thread other than the UI thread. The
            // button update is therefore queued on the main dispatcher with BeginInvoke, which
            // returns without waiting.
            ServiceManager.MainDispatcher.BeginInvoke(new Action(UpdateServerPathStatus));
        }

        private void UpdateServerPathStatus()
        {
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            TestPath.IsEnabled = isNetworkAvailable;
        }
    }
}
