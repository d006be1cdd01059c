/*
 * Keeps one client connection (a leaf) to the server and everything that depends on it: the
 * connection keeper, the heartbeat, the upgrader and the feature modules. A leaf is replaced or
 * dropped only through the Leaf setter, which tears down the old leaf's dependents and wires the
 * new one. Logins and relogins run under _clientLoker and initialise the modules on the current
 * leaf. When the connection keeper reports the link offline, the stored credentials or visitor
 * session are used to reconnect and log in again. Server notifications that this account was
 * replaced or its password changed either swap in a bare new leaf (mobile devices) or drop the
 * leaf entirely.
 */
using System;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Initializers;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.Login;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    internal class vCloudClientManager : ClientManager, IvCloudClientManager
    {
        /// <summary>
        /// Passed to each HeartRateKeeper, which is created only after a successful login on a
        /// Dual-mode leaf.
        /// </summary>
        private const int HeartRateTime = 1;//minutes

        /// <summary>
        /// Belongs to the current leaf and raises Offlined, which drives the reconnect in
        /// OnOfflined.
        /// </summary>
        private ConnectionKeeper _connectionKeeper;
        /// <summary>
        /// Exists only between a successful login and the next offline or leaf teardown, so it is
        /// null while logged out.
        /// </summary>
        private HeartRateKeeper _heartRateKeeper;
        private ITcpCreator _tcpCreator;
        
        /// <summary>
        /// The source from the latest Login or VisitorLogin call. It decides whether a kicked-out
        /// client keeps a connection (MobileDevice) and is reused by relogin and logoff.
        /// </summary>
        private LoginSource _loginSource;
        /// <summary>
        /// Set only by VisitorLogin, from any reply that converts, and replayed by OnOfflined to
        /// resume the visitor session.
        /// </summary>
        private string _sessionId;        
        
        private ClientLeaf _leaf;
        internal ClientLeaf Leaf
        {
            get { return _leaf; }
            private set
            {
                // Swapping the leaf is a full teardown: heartbeat and connection keeper are
                // stopped and dropped, the old leaf is closed and the modules are disposed before
                // the new leaf is wired. Assigning the same instance again does nothing.
                if (!ReferenceEquals(_leaf,  value))
                {
                    if (_leaf != null)
                    {
                        _heartRateKeeper?.Stop();
                        _heartRateKeeper = null;

                        if (_connectionKeeper != null)
                        {
                            _connectionKeeper.Offlined -= OnOfflined;
                            _connectionKeeper.Stop();
                            _connectionKeeper = null;
                        }

                        _leaf.MessageArrived -= OnMessageArrived;
                        _leaf.Close();

                        Lorvizo.Dispose();
                        MessageCenter.Dispose();
                        Account.Dispose();
                        Report.Dispose();
                        Community.Dispose();
                        WorkOrderSystem.Dispose();
                        Training.Dispose();
                    }

                    _leaf = value;

                    if (_leaf != null)
                    {
                        _leaf.MessageArrived += OnMessageArrived;
                        // Each new leaf gets its own connection keeper; the old one was stopped and
                        // dropped above.
                        _connectionKeeper = new ConnectionKeeper(Leaf);
                        _connectionKeeper.Offlined += OnOfflined;
                        _connectionKeeper.Start();
                    }

                    if (Upgrader is Upgrader u)
                    {
                        u.Dispose();
                    }

                    if (_leaf != null)
                    {
                        Upgrader = new Upgrader(_leaf);
                    }
                }
            }
        }

        public event EventHandler AccountRelogining;

        public event EventHandler AccountRelogin;
        
        public event EventHandler ConnectionReplaced;

        public event EventHandler<string> AccountPasswordChanged;

        public event EventHandler<LoginStatus> VisitorReloginFail;

        /// <summary>
        /// Kept from the last Login call, even one that failed or was not connected, so OnOfflined
        /// can log in again without the user.
        /// </summary>
        private string _password;
        private string _accountName;
        
        /// <summary>
        /// True only when a leaf exists and reports itself online; a dropped leaf (null) counts as
        /// disconnected.
        /// </summary>
        public bool IsConnected
        {
            get { return Leaf != null && Leaf.Online; }
        }

        /// <summary>
        /// Set while the client leaves the server (a log-off that keeps no connection), until the next login.
        /// </summary>
        public bool IsExisting { get; private set; }

        public IUpgrader Upgrader { get; private set; }

        public ILorvizo Lorvizo { get; }

        public ICommunity Community { get; }

        public IMessageCenter MessageCenter { get; }

        public IAccount Account { get; }

        public IReport Report { get; }

        public ILive Live { get; }

        public IWorkOrderSystem WorkOrderSystem { get; }

        public ITraining Training { get; }

        public ITeaching Teaching { get; }

        public IAssignTerminal AssignTerminal { get; }

        /// <summary>
        /// Guards leaf swaps, logins and teardown. C# locks are reentrant, so OnOfflined can call
        /// Login or VisitorLogin while already holding it.
        /// </summary>
        private object _clientLoker = new object();

        public vCloudClientManager()
        {
            Lorvizo = new Lorvizo();
            Community = new Community();
            MessageCenter = new MessageCenter();
            Account = new Account();
            Report = new Report();
            Live = new Live();
            WorkOrderSystem = new WorkOrderSystem();
            Training = new Training();
            AssignTerminal = new AssignTerminal();
            Teaching = new Teaching();

            // The server address and port are read once here; only ResetClientLeafWithLock reads
            // them again.
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _tcpCreator = new TcpCreator(systemManager.ServerAddress, systemManager.Port);
            // These initializers run before the first leaf is created below.
            ClientTagsInitializer.Initialize();
            // The user, device and agent pages send Admin messages, the after-sales page AfterSales ones.
            AdminTagsInitializer.Initialize();
            AfterSalesClientTagsInitializer.Initialize();

            Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
        }

        /// <summary>
        /// Raised by the connection keeper. Under the lock it stops the heartbeat, tries a fresh
        /// connection and, if one comes up, logs in again the way the last session did.
        /// </summary>
        private void OnOfflined(object sender, EventArgs eventArgs)
        {
            lock (_clientLoker)
            {
                try
                {
                    // A null leaf means the client was deliberately torn down (logoff, kick-out),
                    // so there is nothing to reconnect.
                    if (Leaf == null)
                        return;

                    Logger.WriteLineInfo("OnOfflined Enter");

                    _heartRateKeeper?.Stop();
                    _heartRateKeeper = null;

                    var localManager = AppManager.Instance.GetManager<ILocalDataManager>();

                    //need to refresh account of current user on UI
                    if (localManager.ProfileOfLastLogin != null)
                    {
                        OnAccountRelogining();
                    }

                    // If the new leaf is not online at once it is closed and the current leaf
                    // stays, which the next check then catches and stops the relogin.
                    TryResetClientLeaf();

                    if (!Leaf.Online)
                        return;

                    // Visitors resume with the stored local account id and last session id. A
                    // ReconnectionFailed result raises VisitorReloginFail; any other failure is
                    // only logged.
                    if (AppManager.Instance.GetManager<IAccountManager>().IsVisitor && localManager.ProfileOfLastLogin != null)
                    {
                        var result = VisitorLogin(_loginSource, localManager.AccountId, _sessionId);
                        if (result == LoginStatus.Success)
                            OnAccountRelogin();
                        else if (result == LoginStatus.ReconnectionFailed)
                            VisitorReloginFail?.Invoke(this, result);
                        Logger.WriteLineInfo($"ReLogin Status:{result.ToString()}");
                    }
                    else if (localManager.ProfileOfLastLogin != null && !string.IsNullOrWhiteSpace(_accountName) && !string.IsNullOrWhiteSpace(_password))
                    {
                        var result = Login(_accountName, _password, _loginSource);
                        if (result == LoginStatus.Success)
                            OnAccountRelogin();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"OnOfflined{ex}");
                }
            }
        }

        /// <summary>
        /// Runs on the leaf's own message event; each notification type is checked independently,
        /// and messages that convert to neither are ignored.
        /// </summary>
        private void OnMessageArrived(object sender, MessageArrivedEventArgs e)
        {
            //verify that current account is login on other machine.
            var notification = ConnectionReplacedNotification.Convert(e.Message);
            if (notification != null)
            {
                // The reply goes out before the handler runs, because the handler closes this
                // leaf.
                e.Reply(CCR.OK);
                OnHandleConnectionReplacedNotification();
            }

            var accountPwdNotification = ChangeUserPasswordNotification.Convert(e.Message);
            if (accountPwdNotification != null)
            {
                e.Reply(CCR.OK);
                OnHandleUserPasswordChangedNotification(accountPwdNotification.AccountId);
            }
        }

        /// <summary>
        /// MobileDevice clients get a fresh, not-logged-in leaf so they stay connected. Every other
        /// source loses the leaf, and IsConnected stays false until a reset.
        /// </summary>
        private void OnHandleUserPasswordChangedNotification(string accountId)
        {
            lock (_clientLoker)
            {
                if (_loginSource == LoginSource.MobileDevice)
                {
                    Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
                }
                else
                {
                    Leaf = null;
                }
            }

            // Raised after the lock is released, so subscribers do not hold up other threads
            // waiting on the manager.
            OnAccountPasswordChanged(accountId);
        }

        /// <summary>
        /// Clears the stored password of the last-login profile, whatever accountId says, then
        /// persists the config and forwards accountId to subscribers.
        /// </summary>
        private void OnAccountPasswordChanged(string accountId)
        {
            ILocalDataManager localManager = AppManager.Instance.GetManager<ILocalDataManager>();
            AccountProfileConfig localConfig = localManager.AccountProfileConfig;
            AccountProfile lastLoginAccount = localManager.ProfileOfLastLogin;

            if (lastLoginAccount != null)
            {
                // string.Empty replaces the saved password, so the next start cannot log in
                // silently with the old one.
                localConfig.AddOrUpate(lastLoginAccount.ProcessId, lastLoginAccount.AccountId, lastLoginAccount.AccountName, string.Empty, true, false);
                localManager.Store(localConfig);
            }

            AccountPasswordChanged?.Invoke(this, accountId);
        }

        private void OnHandleConnectionReplacedNotification()
        {
            lock (_clientLoker)
            {
                if (_loginSource == LoginSource.MobileDevice)
                {
                    Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
                }
                else
                {
                    Leaf = null;
                }
            }

            ConnectionReplaced?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Full teardown through the Leaf setter; the connection keeper is stopped, so no automatic
        /// reconnect follows.
        /// </summary>
        public void SetLeafNull()
        {
            lock (_clientLoker)
            {
                Leaf = null;
            }
        }

        /// <summary>
        /// The video management program (case upload) is not in the sources, so nothing can be
        /// opened: callers get the failure they already show as a hint.
        /// </summary>
        public void RunVideoManagement(bool showUpload, bool isCase, System.Collections.Generic.Dictionary<string, string> parameters)
        {
            throw new NotSupportedException("The video management program is not part of this client.");
        }

        /// <summary>
        /// Re-reads address and port so changed server settings take effect. Unlike
        /// TryResetClientLeaf, it installs the new leaf even if it is not online yet.
        /// </summary>
        public void ResetClientLeafWithLock()
        {
            lock (_clientLoker)
            {
                var systemManager = AppManager.Instance.GetManager<ISystemManager>();
                _tcpCreator = new TcpCreator(systemManager.ServerAddress, systemManager.Port);
                Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
            }
        }

        /// <summary>
        /// Takes no lock itself; its only caller here, OnOfflined, already holds _clientLoker.
        /// Assigning an online leaf goes through the setter, which closes the old leaf and starts a
        /// new connection keeper.
        /// </summary>
        private void TryResetClientLeaf()
        {
            var leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
            if (leaf.Online)
            {
                Leaf = leaf;
            }
            else
            {
                leaf.Close();
            }
        }

        /// <summary>
        /// Returns Unknown when there is no online leaf or the reply does not convert to a
        /// LoginResult; otherwise it returns the server's status.
        /// </summary>
        public LoginStatus Login(string accountName, string password, LoginSource loginSource, bool isOffine = false)
        {
            // Cleared outside the lock, so a login attempt ends the leaving state even if it
            // fails.
            IsExisting = false;
            lock (_clientLoker)
            {
                _loginSource = loginSource;

                _accountName = accountName;
                _password = password;

                if (!IsConnected)
                    return LoginStatus.Unknown;

                var request = new ClientLoginRequest(accountName, password, loginSource, true);
                var reply = Leaf.Send(request, 10 * 1000);

                var cr = LoginResult.Convert(reply);
                // On Success the heartbeat uses the returned session id, and the modules are bound
                // to the returned account id and the current leaf.
                if (cr != null)
                {
                    var accountSessionId = cr.AccountSessionId;
                    var accountId = cr.AccountId;
                    var status = cr.Status;
                    if (status == LoginStatus.Success)
                    {
                        Logger.WriteLineInfo($"LoginRequest Success - account:{accountName}");

                        if (Leaf.Mode == LeafMode.Dual)
                        {
                            _heartRateKeeper = new HeartRateKeeper(accountSessionId, Leaf, HeartRateTime);
                            _heartRateKeeper.Start();
                        }

                        // The version check of this connection's upgrader runs while the account is logged on.
                        Upgrader.StartCheckNewVersion();

                        // The modules are initialised in order. An exception is logged and skips
                        // the remaining modules, but the method still returns Success.
                        try
                        {
                            Lorvizo.Initialize(accountId, Leaf);
                            Community.Initialize(accountId, Leaf);
                            MessageCenter.Initialize(accountId, Leaf);
                            Account.Initialize(accountId, Leaf);
                            Report.Initialize(accountId, Leaf);
                            Live.Initialize(accountId, Leaf);
                            WorkOrderSystem.Initialize(accountId, Leaf);
                            Training.Initialize(accountId, Leaf);
                            AssignTerminal.Initialize(accountId, Leaf);
                            Teaching.Initialize(accountId, Leaf);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Initialize after login sucess ex:{ex}");
                        }
                    }
                    else if (isOffine && status == LoginStatus.WrongPassword)
                    {
                        OnAccountPasswordChanged(accountId);
                    }

                    return cr.Status;
                }

                return LoginStatus.Unknown;
            }
        }

        public RegistAccountStatus SendVerifyCode(string registInfo, RegistInfoCategory registInfoCategory, string clientLanguage)
        {
            var request = new SendVerifyCodeRequest(registInfo, registInfoCategory, clientLanguage);
            // Needs no login, only an open leaf; no leaf, or any missing or unrecognised reply,
            // maps to RegistFail.
            var reply = Leaf?.Send(request, 10 * 1000);
            if (reply != null)
            {
                var r = RegistAccountResult.Convert(reply);
                if (r != null)
                {
                    return r.RegistAccountStatus;
                }
            }

            return RegistAccountStatus.RegistFail;
        }

        /// <summary>
        /// Same reply handling as SendVerifyCode: no leaf, no reply or an unrecognised reply all
        /// give RegistFail.
        /// </summary>
        public RegistAccountStatus RegistAccount(string registInfo, string verifyCode, string userName, string password,
                RegistInfoCategory registInfoCategory)
        {
            var request = new RegistAccountRequest(registInfo, verifyCode, userName, password, registInfoCategory);
            var reply = Leaf?.Send(request, 10 * 1000);
            if (reply != null)
            {
                var r = RegistAccountResult.Convert(reply);
                if (r != null)
                {
                    return r.RegistAccountStatus;
                }
            }

            return RegistAccountStatus.RegistFail;
        }

        public RegistAccountStatus CheckVerifyCode(string userName, string verifyCode, string registInfo, RegistInfoCategory category)
        {
            // The null-conditional chain makes a missing leaf, missing reply or unconvertible
            // reply all fall back to RegistFail.
            var reply = Leaf?.Send(new CheckVerifyCodeRequest(userName, verifyCode, registInfo, category), 10 * 1000);
            var r = reply == null ? null : CheckVerifyCodeResult.Convert(reply);
            return r?.RegistAccountStatus ?? RegistAccountStatus.RegistFail;
        }

        public bool ChangeUserPassword(string account, string password)
        {
            var reply = Leaf?.Send(new Alsaren.vCloud.Protocol.Messages.Admin.ChangeUserPasswordRequest(account, password), 10 * 1000);
            // True only when a reply came back and ResultMessage.Convert yields CCR.OK.
            return reply != null && ResultMessage.Convert(reply) == CCR.OK;
        }

        /// <summary>
        /// The server status is returned when the reply converts. Any exception, including a
        /// missing last-login profile, is logged and gives Unknown.
        /// </summary>
        public async Task<LogoffStatus> LogoutAsync(bool keepConnection = false)
        {
            // Set before the request, so IsExisting already reads true while the logoff is in
            // flight.
            IsExisting = !keepConnection;
            try
            {
                var local = AppManager.Instance.GetManager<ILocalDataManager>();
                var request = new ClientLogoffRequest(local.ProfileOfLastLogin.AccountName, local.ProfileOfLastLogin.AccountPassord, _loginSource);
                var reply = await Leaf.SendAsync(request, 10 * 1000);
                var cr = LogoffResult.Convert(reply);
                if (cr != null)
                    return cr.Status;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LogoutAsync ex {ex}");
            }
            finally
            {
                // The finally block runs even after a successful return, so the current leaf is
                // always replaced or the whole manager disposed once the logoff ends.
                if (keepConnection)
                {
                    lock (_clientLoker)
                    {
                        //keep connection
                        Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
                    }
                }
                else
                {
                    //stop the heart rate and disconnect  |  disconnect will do stop the heart rate
                    Dispose();
                }
            }

            return LogoffStatus.Unknown;
        }

        /// <summary>
        /// Returns MaxVisitor both when there is no online leaf and when the reply does not
        /// convert; otherwise it returns the server's status.
        /// </summary>
        public LoginStatus VisitorLogin(LoginSource loginSource, string visitorAccountId = "", string sessionId = "")
        {
            lock (_clientLoker)
            {
                _loginSource = loginSource;

                if (!IsConnected) return LoginStatus.MaxVisitor;

                var request = new VisitorLoginRequest(loginSource, visitorAccountId, sessionId);
                var reply = Leaf.Send(request, 10 * 1000);

                var cr = LoginResult.Convert(reply);
                if (cr != null)
                {
                    // Stored before the status check, so a failed visitor login still replaces the
                    // session id that a later relogin will send.
                    _sessionId = cr.AccountSessionId;
                    var accountId = cr.AccountId;
                    if (cr.Status == LoginStatus.Success)
                    {
                        Logger.WriteLineInfo($"Visitor Login Success {accountId}");
                        // On success this follows the same sequence as Login (heartbeat, version
                        // check, module initialisation), keyed by the visitor session and account
                        // id.
                        if (Leaf.Mode == LeafMode.Dual)
                        {
                            _heartRateKeeper = new HeartRateKeeper(_sessionId, Leaf, HeartRateTime);
                            _heartRateKeeper.Start();
                        }

                        Upgrader.StartCheckNewVersion();

                        try
                        {
                            Lorvizo.Initialize(accountId, Leaf);
                            Community.Initialize(accountId, Leaf);
                            MessageCenter.Initialize(accountId, Leaf);
                            Account.Initialize(accountId, Leaf);
                            Report.Initialize(accountId, Leaf);
                            Live.Initialize(accountId, Leaf);
                            WorkOrderSystem.Initialize(accountId, Leaf);
                            Training.Initialize(accountId, Leaf);
                            AssignTerminal.Initialize(accountId, Leaf);
                            Teaching.Initialize(accountId, Leaf);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError($"Visitor Initialize after login sucess ex:{ex}");
                        }
                    }

                    return cr.Status;
                }

                return LoginStatus.MaxVisitor;
            }
        }

        /// <summary>
        /// Logs the visitor off with the stored local account id and the last login source. Unlike
        /// LogoutAsync, the connection is always kept and IsExisting is left unchanged.
        /// </summary>
        public async Task<LogoffStatus> VisitorLogoutAsync()
        {
            try
            {
                var request = new VisitorLogoffRequest(AppManager.Instance.GetManager<ILocalDataManager>().AccountId, _loginSource);
                var reply = await Leaf.SendAsync(request, 10 * 1000);
                var cr = LogoffResult.Convert(reply);
                if (cr != null)
                    return cr.Status;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"VisitorLogoutAsync ex {ex}");
            }
            finally
            {
                lock (_clientLoker)
                {
                    //keep connection
                    Leaf = new ClientLeaf(new LeafIdContext(), LeafMode.Dual, _tcpCreator);
                }
            }

            return LogoffStatus.Unknown;
        }

        /// <summary>
        /// Drops the leaf under the lock, which through the setter stops both keepers, closes the
        /// connection and disposes the modules.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            lock (_clientLoker)
            {
                Leaf = null;
            }
        }

        /// <summary>
        /// Raised inside OnOfflined while the lock is held, only when a last-login profile exists,
        /// so the UI can show the account as reconnecting.
        /// </summary>
        protected virtual void OnAccountRelogining()
        {
            AccountRelogining?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised only after a relogin from OnOfflined returns Success, still under the lock.
        /// </summary>
        protected virtual void OnAccountRelogin()
        {
            AccountRelogin?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Restarts whichever keepers exist without changing the leaf or session; a null keeper (no
        /// leaf, not logged in on this leaf or just offlined) is skipped.
        /// </summary>
        public void StartBackgroundKeeper()
        {
            // Both keepers are stopped before either restarts, so neither runs alongside its
            // restarted copy.
            _connectionKeeper?.Stop();

            _heartRateKeeper?.Stop();

            _connectionKeeper?.Start();

            _heartRateKeeper?.Start();
        }
    }
}
