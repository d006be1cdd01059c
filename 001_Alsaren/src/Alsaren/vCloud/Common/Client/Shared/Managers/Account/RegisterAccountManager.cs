/*
 * Wraps the shared cloud client's account calls (sending a verification code, checking it,
 * registering and changing a password) so each returns a status value instead of throwing. Each
 * call first checks the connection and gives a failure status at once when disconnected. Otherwise
 * the blocking client call runs on a thread-pool task, or inline for RegistAccount, and any
 * exception is logged and turned into UnKnown or UpdateFail. The registration category is chosen
 * in the constructor from the UI language and can be changed through CurrentRegistCategory; it is
 * read afresh on every request. Callers announce a finished registration through
 * OnRegisterSuccessful, which raises RegisterSuccessful.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;
using System;
using System.Threading.Tasks;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Account
{
    public class RegisterAccountManager : ClientManager, IRegisterAccountManager
    {
        /// <summary>
        /// Resolved once in the constructor from AppManager; every method here goes through it,
        /// starting with its IsConnected check.
        /// </summary>
        private readonly IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Cast by number to RegistInfoCategory on each request, so the two enums' member values
        /// must line up one for one.
        /// </summary>
        private CurrentRegistCategory _currentRegistCategory;

        /// <summary>
        /// 注册成功委托
        /// </summary>
        public event EventHandler<CurrentRegisterAccount> RegisterSuccessful;

        /// <summary>
        /// Changing this between SendVerifyCodeAsync and CheckVerifyCodeAsync or RegistAccountAsync
        /// sends the later request under a different category than the code was sent for.
        /// </summary>
        public CurrentRegistCategory CurrentRegistCategory
        {
            get => _currentRegistCategory;
            set
            {
                if (_currentRegistCategory != value)
                {
                    _currentRegistCategory = value;
                }
            }
        }

        /// <summary>
        /// Sets the account's new password on the server (ChangeUserPasswordRequest); the server takes it after this
        /// connection's code check or from an administrator, else the recovery answers UpdateFail.
        /// </summary>
        public Task<RecoverPasswordStatus> RecoverPassword(string accountName, string password)
        {
            // Disconnected: returns an already completed task without calling the client.
            if (!_vCloudClientManager.IsConnected)
            {
                return Task.FromResult(RecoverPasswordStatus.UpdateFail);
            }

            // ChangeUserPassword blocks and returns a bool; running it on the thread pool lets the
            // caller await it.
            return Task.Run(() =>
            {
                try
                {
                    return _vCloudClientManager.ChangeUserPassword(accountName, password) ? RecoverPasswordStatus.Success : RecoverPasswordStatus.UpdateFail;
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"RecoverPassword error:{e}");
                }

                // Reached only when the call threw, so an exception and a false result both
                // surface as UpdateFail.
                return RecoverPasswordStatus.UpdateFail;
            });
        }

        /// <summary>
        /// A password recovery's check of the code sent to the account's phone or e-mail (of the current category).
        /// </summary>
        public Task<RegistAccountStatus> CheckVerifyCodeAsync(string accountName, string verifyCode, string registInfo)
        {
            // Disconnection gives ConnectFail, while an exception during the call gives UnKnown.
            if (!_vCloudClientManager.IsConnected)
            {
                return Task.FromResult(RegistAccountStatus.ConnectFail);
            }

            return Task.Run(() =>
            {
                try
                {
                    return _vCloudClientManager.CheckVerifyCode(accountName, verifyCode, registInfo, (RegistInfoCategory)_currentRegistCategory);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"CheckVerifyCode error:{e}");
                }

                return RegistAccountStatus.UnKnown;
            });
        }

        public RegisterAccountManager()
        {
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            // Any language other than "Chinese" selects the Email (foreign) category, including an empty
            // or unrecognised one.
            CurrentRegistCategory = TranslateHelper.CurrentLanguage != "Chinese" ? CurrentRegistCategory.Email : CurrentRegistCategory.Mobile;
        }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="registInfo"></param>
        /// <returns></returns>
        public Task<RegistAccountStatus> SendVerifyCodeAsync(string registInfo)
        {
            if (!_vCloudClientManager.IsConnected)
            {
                // Task.Run queues the constant on the thread pool; the awaited result is still
                // ConnectFail without any client call.
                return Task.Run(() => RegistAccountStatus.ConnectFail);
            }

            return Task.Run(() =>
            {
                try
                {
                    // The current UI language travels with the request together with the category.
                    return _vCloudClientManager.SendVerifyCode(registInfo, (RegistInfoCategory)_currentRegistCategory,
                        TranslateHelper.CurrentLanguage);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"SendVerifyCode error:{e}");
                }

                return RegistAccountStatus.UnKnown;
            });
        }

        /// <summary>
        /// 注册帐号
        /// </summary>
        /// <param name="registInfo"></param>
        /// <param name="verifyCode"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public Task<RegistAccountStatus> RegistAccountAsync(string registInfo, string verifyCode, string userName,
            string password)
        {
            if (!_vCloudClientManager.IsConnected)
            {
                return Task.Run(() => RegistAccountStatus.ConnectFail);
            }

            // Same client call as RegistAccount, moved to a pool thread so the caller can await
            // it.
            return Task.Run(() =>
            {
                try
                {
                    return _vCloudClientManager.RegistAccount(registInfo, verifyCode, userName, password,
                        (RegistInfoCategory)_currentRegistCategory);
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"RegistAccount error:{e}");
                }

                return RegistAccountStatus.UnKnown;
            });
        }

        /// <summary>
        /// 注册帐号
        /// </summary>
        /// <param name="registInfo"></param>
        /// <param name="verifyCode"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName,
            string password)
        {
            // Same checks and results as RegistAccountAsync, but the server round trip blocks the
            // calling thread.
            if (!_vCloudClientManager.IsConnected)
            {
                return RegistAccountStatus.ConnectFail;
            }

            try
            {
                return _vCloudClientManager.RegistAccount(registInfo, verifyCode, userName, password,
                    (RegistInfoCategory)_currentRegistCategory);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"RegistAccount error:{e}");
            }

            return RegistAccountStatus.UnKnown;
        }

        /// <summary>
        /// 注册成功
        /// </summary>
        /// <param name="account"></param>
        public void OnRegisterSuccessful(CurrentRegisterAccount account)
        {
            // Raised with a null sender; the null-conditional skips the call when nobody
            // subscribed, and handlers run synchronously on the caller's thread.
            RegisterSuccessful?.Invoke(null, account);
        }
    }
}
