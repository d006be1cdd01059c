using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Account;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 注册新用户
    /// </summary>
    public interface IRegisterAccountManager : IClientManager
    {
        /// <summary>
        /// 当前要注册的账户类型
        /// true: 邮箱
        /// false: 手机
        /// </summary>
        CurrentRegistCategory CurrentRegistCategory { get; set; }

        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="registInfo"></param>
        /// <returns></returns>
        Task<RegistAccountStatus> SendVerifyCodeAsync(string registInfo);

        /// <summary>
        /// 注册该账户信息
        /// </summary>
        /// <param name="registInfo">邮箱或者手机号</param>
        /// <param name="verifyCode"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        Task<RegistAccountStatus> RegistAccountAsync(string registInfo, string verifyCode, string userName, string password);

        /// <summary>
        /// 监听用户注册成功后的事件
        /// </summary>
        event EventHandler<CurrentRegisterAccount> RegisterSuccessful;

        /// <summary>
        /// Raises RegisterSuccessful with the given account; implementers call it once registration
        /// succeeds so subscribers see one place of notification.
        /// </summary>
        void OnRegisterSuccessful(CurrentRegisterAccount account);

        /// <summary>
        /// Sets a new password for the account once its secret question was answered on this client or its verify
        /// code was checked (CheckVerifyCodeAsync).
        /// </summary>
        Task<RecoverPasswordStatus> RecoverPassword(string accountName, string password);

        /// <summary>
        /// A password recovery's check of the code sent to the account's phone or e-mail; an available code lets
        /// RecoverPassword set the account's password.
        /// </summary>
        Task<RegistAccountStatus> CheckVerifyCodeAsync(string accountName, string verifyCode, string registInfo);
    }
}
