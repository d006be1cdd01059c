using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Entry point to the cloud session; feature properties such as Lorvizo and Report are
    /// reached through it once logged in.
    /// </summary>
    public interface IvCloudClientManager : IClientManager
    {
        /// <summary>
        /// 账户重连中事件
        /// </summary>
        event EventHandler AccountRelogining;

        /// <summary>
        /// 账户重连成功事件
        /// </summary>
        event EventHandler AccountRelogin;

        /// <summary>
        /// 连接被挤掉事件
        /// </summary>
        event EventHandler ConnectionReplaced;

        /// <summary>
        /// 账户修改密码成功之后触发
        /// </summary>
        event EventHandler<string> AccountPasswordChanged;

        /// <summary>
        /// 游客登录自动重连失败时会通知前端再次挑回登录界面（登录失败）
        /// </summary>
        event EventHandler<LoginStatus> VisitorReloginFail;

        /// <summary>
        /// 判断是否是某个连接状态
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Whether the client is leaving the server (logging off without keeping the connection).
        /// </summary>
        bool IsExisting { get; }

        /// <summary>
        /// 软件更新管理
        /// </summary>
        IUpgrader Upgrader { get; }

        /// <summary>
        /// 通知管理
        /// </summary>
        IMessageCenter MessageCenter { get; }

        /// <summary>
        /// 检查记录
        /// </summary>
        ILorvizo Lorvizo { get; }

        /// <summary>
        /// 社区
        /// </summary>
        ICommunity Community { get; }

        /// <summary>
        /// 账户
        /// </summary>
        IAccount Account { get; }

        /// <summary>
        /// 报告
        /// </summary>
        IReport Report { get; }

        /// <summary>
        /// 直播
        /// </summary>
        ILive Live { get; }

        /// <summary>
        /// 检查终端
        /// </summary>
        IAssignTerminal AssignTerminal { get; }

        /// <summary>
        /// 工单管理
        /// </summary>
        IWorkOrderSystem WorkOrderSystem { get; }

        /// <summary>
        /// 培训课
        /// </summary>
        ITraining Training { get; }

        /// <summary>
        /// 教学课
        /// </summary>
        ITeaching Teaching { get; }

        /// <summary>
        /// Drops the connection to the server (after it was replaced by a login elsewhere).
        /// </summary>
        void SetLeafNull();

        /// <summary>
        /// Opens the video management program's case upload with the case fields a page hands
        /// over (the two flags as the case-sharing page passes them).
        /// </summary>
        void RunVideoManagement(bool showUpload, bool isCase, System.Collections.Generic.Dictionary<string, string> parameters);

        /// <summary>
        /// Connects anew to the server the settings now name (after the default server changed).
        /// </summary>
        void ResetClientLeafWithLock();

        /// <summary>
        /// 登陆
        /// </summary>
        /// <returns></returns>
        LoginStatus Login(string accountName, string password, LoginSource loginSource, bool isOffine = false);

        /// <summary>
        /// 退出
        /// </summary>
        /// <returns></returns>
        Task<LogoffStatus> LogoutAsync(bool keepConnection = false);

        /// <summary>
        /// 发送验证码，验证码将通过邮箱或者手机号传递
        /// </summary>
        /// <param name="registInfo"></param>
        /// <param name="registInfoCategory">true:邮箱；false:手机</param>
        /// <param name="clientLanguage"></param>
        /// <returns></returns>
        RegistAccountStatus SendVerifyCode(string registInfo, RegistInfoCategory registInfoCategory, string clientLanguage);

        /// <summary>
        /// 使用邮箱或者手机号注册账户
        /// </summary>
        /// <param name="registInfo"></param>
        /// <param name="password"></param>
        /// <param name="verifyCode"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        RegistAccountStatus RegistAccount(string registInfo, string verifyCode,
            string userName, string password, RegistInfoCategory category);

        /// <summary>
        /// A password recovery's check of the code sent to the account's phone or e-mail.
        /// </summary>
        RegistAccountStatus CheckVerifyCode(string userName, string verifyCode, string registInfo, RegistInfoCategory category);

        /// <summary>
        /// Sets the account's password (a recovery's last step); true when the server took it.
        /// </summary>
        bool ChangeUserPassword(string account, string password);

        /// <summary>
        /// 启动vCloudClientManager的守护线程
        /// </summary>
        /// <exception cref="InvalidOperationException">ID!=none的客户端无法启动守护线程</exception>
        void StartBackgroundKeeper();

        /// <summary>
        /// 异步以匿名游客账号进行登录（缺省模式）
        /// </summary>
        /// <returns></returns>
        LoginStatus VisitorLogin(LoginSource loginSource, string visitorAccountId = "", string sessionId = "");

        /// <summary>
        /// 异步匿名游客账号退出登录
        /// </summary>
        /// <returns></returns>
        Task<LogoffStatus> VisitorLogoutAsync();
    }
}
