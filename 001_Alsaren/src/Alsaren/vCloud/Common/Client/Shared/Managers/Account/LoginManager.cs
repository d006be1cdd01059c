/*
 * Runs account and visitor logins on a background task and logs off asynchronously through the
 * client manager, saving or removing the local account profile and tracking whether a session is
 * logged in. Every login attempt, successful or not, ends by storing its LoginArgs and raising
 * Login. Logoff always clears Logined and LoginArgs and raises Logoff, even after an exception.
 * Exceptions from the client login and logout calls are logged, and the status stays Unknown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Account
{
    internal class LoginManager : ClientManager, ILoginManager
    {
        /// <summary>
        /// Runs AccountLogin on a thread-pool thread, so Login is raised from that thread rather
        /// than the caller's.
        /// </summary>
        public async Task LoginAsync(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false)
        {
            await Task.Run(() =>
            {
                AccountLogin(processId, accountName, password, loginSource, rememberPassword, autoLogin, isOffine);
            });
        }

        private void AccountLogin(int processId, string accountName, string password, LoginSource loginSource, bool rememberPassword = true, bool autoLogin = true, bool isOffine = false)
        {
            // Stays Unknown if client.Login throws.
            var status = LoginStatus.Unknown;
            var client = AppManager.Instance.GetManager<IvCloudClientManager>();

            try
            {
                status = client.Login(accountName, password, loginSource, isOffine);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Login exception:{ex}");
            }

            if (isOffine || status == LoginStatus.Success)
            {
                // Offline, a WrongPassword status skips saving the profile and leaves the
                // session signed out.
                if (!isOffine || status != LoginStatus.WrongPassword)
                {
                    var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                    var profileConfig = localDataManager.AccountProfileConfig;
                    // Offline, the id comes from local data instead of the client's account.
                    var accountId = isOffine ? localDataManager.AccountId :  client.Account.AccountId;
                    // Computed before AddOrUpate, so the profile being saved does not count; true
                    // when no saved profile has this id or there is no profile item, e.g. profiles
                    // for ids a and b with accountId c gives true.
                    IsFirstLogin = profileConfig.AccountProfileItem?.Profiles.All(p => p.AccountId != accountId) ?? true;
                    profileConfig.AddOrUpate(processId, accountId, accountName, password, rememberPassword, autoLogin);
                    localDataManager.Store(profileConfig);

                    Logined = true;
                    // An account login clears visitor mode, so LogOffAsync later takes the account
                    // logout path.
                    AppManager.Instance.GetManager<IAccountManager>().IsVisitor = false;
                }
            }

            Logger.WriteLineInfo($"LoinInfo - account:{accountName}, isOffine:{isOffine}, status:{status}");
            // Raised for every outcome, including failure, so listeners must check the status in
            // LoginArgs.
            OnAccountLogin(new LoginArgs(isOffine, status));
        }

        public event EventHandler<LoginArgs> Login;
        public event EventHandler<LogOffArgs> Logoff;

        public bool Logined { get; private set; }

        public bool IsFirstLogin { get; private set; }

        public async Task<LogoffStatus> LogOffAsync(bool removeProfile = false)
        {
            var result = LogoffStatus.Unknown;

            try
            {
                var clientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
                var accountMgr = AppManager.Instance.GetManager<IAccountManager>();
          
                // Visitor sessions use the visitor logout call, and their profile is always
                // removed below.
                if (accountMgr.IsVisitor)
                {
                    result = await clientManager.VisitorLogoutAsync();
                }
                else
                {
                    result = await clientManager.LogoutAsync(true);
                }

            
                // Removes the profile stored under the local account id.
                if (removeProfile || accountMgr.IsVisitor)
                {
                    var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                    RemoveAccountProfile(localDataManager.AccountId);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Logoff exception:{ex}");
            }
            finally
            {
                // Inside finally, so a failed logout still marks the session logged off and
                // notifies listeners; result stays Unknown if the client call threw.
                Logined = false;
                OnAccountLogoff(new LogOffArgs(result));
            }
            return result;
        }

        /// <summary>
        /// Does nothing when there is no profile config; otherwise removes the entry and stores the
        /// config.
        /// </summary>
        public void RemoveAccountProfile(string accountId)
        {
            var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            var profileConfig = localDataManager.AccountProfileConfig;
            if (profileConfig != null)
            {
                profileConfig.Remove(accountId);
                localDataManager.Store(profileConfig);
            }                                     
        }

        /// <summary>
        /// Visitor login with empty credentials. On success it saves a profile with process id 0,
        /// no password and neither remember nor auto-login, then marks the session as a visitor.
        /// Login is raised with offline false for every outcome.
        /// </summary>
        public async Task VisitorLoginAsync(LoginSource loginSource)
        {
            await Task.Run(() =>
            {
                var status = LoginStatus.Unknown;
                var client = AppManager.Instance.GetManager<IvCloudClientManager>();

                try
                {                                                                                              
                    status = client.VisitorLogin(loginSource, "", "");
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Visitor Login exception:{ex}");
                }

                if (status == LoginStatus.Success)
                {
                    var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                    var profileConfig = localDataManager.AccountProfileConfig;
                    var accountId = client.Account.AccountId;
                    profileConfig.AddOrUpate(0, accountId, "", "", false, false);
                    localDataManager.Store(profileConfig);

                    Logined = true;
                    AppManager.Instance.GetManager<IAccountManager>().IsVisitor = true;
                }
                OnAccountLogin(new LoginArgs(false, status));
            });
        }

        /// <summary>
        /// Arguments of the latest login attempt; null before any login and after logoff.
        /// </summary>
        public LoginArgs LoginArgs { get; private set; }

        protected virtual void OnAccountLogin(LoginArgs loginArgs)
        {
            LoginArgs = loginArgs;
            Login?.Invoke(this, loginArgs);
        }

        private void OnAccountLogoff(LogOffArgs logOffArgs)
        {
            // Cleared before Logoff is raised, so handlers already see no current login.
            LoginArgs = null;
            Logoff?.Invoke(this, logOffArgs);
        }
    }
}
