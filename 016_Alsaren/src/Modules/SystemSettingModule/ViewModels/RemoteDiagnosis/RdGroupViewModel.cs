/*
 * Edits the list of remote diagnosis servers and tests a connection to one. Servers are persisted
 * in two hidden strings: DefaultServerConfig for the default entry and ServersConfig for the rest.
 * Each record holds seven comma-separated fields, and records are joined by ';'.
 * LoadServersConfiguration parses them into ServerChoices, selecting a server copies its fields
 * into the editor, and Add clears the editor for a new entry. UpdateServersConfiguartion adds that
 * entry when complete, otherwise falls back to the default server, and rewrites ServersConfig
 * through SynchServersConfigValue.
 */
using System;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Network;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.RemoteDiagnosis;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.RemoteDiagnosis
{
    public class RdGroupViewModel : NetworkServiceGroupViewModel
    {
        public const string GroupTitle = "RdGroup";

        public const string RdServers = "RdServers";
        public const string RdDefaultServer = "RdDefaultServer";
        public const string RdServerName = "RdServerName";
        public const string RdHost = "RdHost";
        public const string RdPort = "RdPort";
        public const string RdFolder = "RdFolder";
        public const string RdAccount = "RdAccount";
        public const string RdPassword = "RdPassword";

        /// <summary>
        /// Written to the log in place of the real password in the trace and test lines.
        /// </summary>
        private const string MaskedPassword = "******";

        public RdServerChoicesViewModel ServerChoices { get; private set; }

        public SingleStringViewModel ServersConfig { get; private set; }
        public SingleStringViewModel DefaultServerConfig { get; private set; }

        public SingleStringViewModel ServerName { get; private set; }
        public SingleStringViewModel Host { get; private set; }
        public SingleStringViewModel Account { get; private set; }
        public SingleStringViewModel Password { get; private set; }

        public ButtonCommand AddCommand { get; private set; }
        public ButtonCommand RemoveCommand { get; private set; }

        public RdGroupViewModel()
            : base(GroupTitle)
        {
            // Replaces the base list with this group's items in display order, then inserts
            // ServerChoices at position 0 so the server picker comes first. Port and TestCommand
            // are inherited members assigned in Initialize.
            Parameters.Clear();
            Parameters.Add(ServersConfig);
            Parameters.Add(DefaultServerConfig);
            Parameters.Add(ServerName);
            Parameters.Add(Host);
            Parameters.Add(Port);
            Parameters.Add(Account);
            Parameters.Add(Password);
            Parameters.Add(TestCommand);
            Parameters.Insert(0, ServerChoices);
        }

        /// <summary>
        /// Creates every item, including the inherited Port and TestCommand. Both config strings
        /// are hidden because they only carry persisted data. The selection handler is attached
        /// here so that later selections fill the editor.
        /// </summary>
        protected override void Initialize()
        {
            DefaultServerConfig = new SingleStringViewModel(RdDefaultServer, 1024, false) { IsVisible = false };
            ServerChoices = new RdServerChoicesViewModel("ServerChoices");
            ServerChoices.SelectedServerChanged += OnSelectedServerChanged;

            ServersConfig = new SingleStringViewModel(RdServers, 1024, false) { IsVisible = false };
            ServerName = new SingleStringViewModel(RdServerName, 1024, false);
            Host = new SingleStringViewModel(RdHost, 1024, false);
            Port = new PortViewModel(RdPort);
            Account = new SingleStringViewModel(RdAccount, 1024, false);
            Password = new SingleStringViewModel(RdPassword, 1024, false);
            TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute, true);

            AddCommand = new ButtonCommand("Add", OnAddCommandExecute);
            RemoveCommand = new ButtonCommand("Remove", OnRemoveCommandExecute);
        }

        /// <summary>
        /// Fields are hidden for the default server and shown for others. Selection disables the
        /// name field, and SynchServersConfigValue tells servers apart by name. Only MaskedPassword
        /// appears in the trace lines.
        /// </summary>
        private void OnSelectedServerChanged(object sender, EventArgs e)
        {
            RdServerViewModel selectedServer = ((RdServerChoicesViewModel) sender).SelectedServer;
            if (selectedServer != null)
            {
                // Trace
                Logger.ForceWriteLine("Trace: Previous RdServer config is [ Name:{0}, Host:{1}, Port:{2}, Account:{3}, Password:{4}]", ServerName.Value, Host.Value, Port.Value, Account.Value, MaskedPassword);

                ServerName.IsVisible = !selectedServer.IsDefault;
                ServerName.IsEnabled = false;
                Host.IsVisible = !selectedServer.IsDefault;
                Port.IsVisible = !selectedServer.IsDefault;
                Account.IsVisible = !selectedServer.IsDefault;
                Password.IsVisible = !selectedServer.IsDefault;

                ServerName.Value = selectedServer.ServerName;
                Host.Value = selectedServer.ServerIP;
                Port.Value = selectedServer.ServerPort;
                Account.Value = selectedServer.ServerAccount;
                Password.Value = selectedServer.ServerPwd;

                // Trace
                Logger.ForceWriteLine("Trace: Current RdServer config is [ Name:{0}, Host:{1}, Port:{2}, Account:{3}, Password:{4}]", ServerName.Value, Host.Value, Port.Value, Account.Value, MaskedPassword);
            }
        }

        /// <summary>
        /// Record layout is name, host, port, account, password, IsDefault, IsSelected, for example
        /// "A,h,21,u,p,False,True". The last two fields go through bool.Parse, which accepts the
        /// True/False text that SynchServersConfigValue writes. A record without exactly seven
        /// fields is skipped, so no field may contain ',' or ';'.
        /// </summary>
        public void LoadServersConfiguration()
        {
            var defaultServer = new RdServerViewModel("Server");
            string[] defaultServerPara = DefaultServerConfig.Value.Split(',');
            if(defaultServerPara.Length == 7)
            {
                defaultServer.ServerName = defaultServerPara[0];
                defaultServer.ServerIP = defaultServerPara[1];
                defaultServer.ServerPort = defaultServerPara[2];
                defaultServer.ServerAccount = defaultServerPara[3];
                defaultServer.ServerPwd = defaultServerPara[4];
                defaultServer.IsDefault = bool.Parse(defaultServerPara[5]);
                defaultServer.IsSelected = bool.Parse(defaultServerPara[6]);
                ServerChoices.AddServer(defaultServer);
            }

            // Records are split on ';', and empty pieces, such as those from a doubled or trailing
            // separator, are skipped.
            if(ServersConfig.Value != null)
            {
                string[] servers = ServersConfig.Value.Split(';');
                foreach(var server in servers)
                {
                    if(string.IsNullOrEmpty(server))
                    {
                        continue;
                    }
                    var srv = new RdServerViewModel("Server");
                    string[] srvPara = server.Split(',');
                    if (srvPara.Length == 7)
                    {
                        srv.ServerName = srvPara[0];
                        srv.ServerIP = srvPara[1];
                        srv.ServerPort = srvPara[2];
                        srv.ServerAccount = srvPara[3];
                        srv.ServerPwd = srvPara[4];
                        srv.IsDefault = bool.Parse(srvPara[5]);
                        srv.IsSelected = bool.Parse(srvPara[6]);
                        ServerChoices.AddServer(srv);
                    }
                }
            }
        }

        /// <summary>
        /// Only opens a blank, editable form; nothing is added until UpdateServersConfiguartion
        /// finds all five fields filled.
        /// </summary>
        private void OnAddCommandExecute(object obj)
        {
            ServerName.IsVisible = true;
            ServerName.IsEnabled = true;
            Host.IsVisible = true;
            Port.IsVisible = true;
            Account.IsVisible = true;
            Password.IsVisible = true;

            ServerName.Value = string.Empty;
            Host.Value = string.Empty;
            Port.Value = string.Empty;
            Account.Value = string.Empty;
            Password.Value = string.Empty;
        }

        /// <summary>
        /// The command parameter must be the server to remove, and anything else is ignored. The
        /// config string is rebuilt right away.
        /// </summary>
        private void OnRemoveCommandExecute(object obj)
        {
            RdServerViewModel server = obj as RdServerViewModel;
            if (server != null)
            {
                ServerChoices.RemoveServer(server);
                SynchServersConfigValue();
            }
        }

        /// <summary>
        /// The edited entry is added as a new, selected, non-default server when the form is
        /// visible and all five fields are filled. An incomplete form with a non-default selection
        /// falls back to the default server, if one exists. An incomplete form with the default
        /// selected gets back its name, host and port, a blank account and password, and a hidden
        /// form. The config string is rebuilt in every case.
        /// </summary>
        public void UpdateServersConfiguartion()
        {
            if (ServerName.IsVisible && !string.IsNullOrEmpty(ServerName.Value)
                && !string.IsNullOrEmpty(Host.Value) && !string.IsNullOrEmpty(Port.Value)
                && !string.IsNullOrEmpty(Account.Value) && !string.IsNullOrEmpty(Password.Value))
            {
                var newServer = new RdServerViewModel("Server");
                newServer.ServerName = ServerName.Value;
                newServer.ServerIP = Host.Value;
                newServer.ServerPort = Port.Value;
                newServer.ServerAccount = Account.Value;
                newServer.ServerPwd = Password.Value;
                newServer.IsDefault = false;
                newServer.IsSelected = true;
                ServerChoices.AddServer(newServer);
            }

            bool allParaExist = !string.IsNullOrEmpty(ServerName.Value) && !string.IsNullOrEmpty(Host.Value)
                                          && !string.IsNullOrEmpty(Port.Value)
                                          && !string.IsNullOrEmpty(Account.Value) && !string.IsNullOrEmpty(Password.Value);
            if (!allParaExist)
            {
                if (!ServerChoices.SelectedServer.IsDefault)
                {
                    var defaultServer = ServerChoices.Servers.FirstOrDefault(x => x.IsDefault);
                    if(defaultServer != null)
                    {
                        ServerChoices.SelectedServer = defaultServer;
                    }
                }
                else
                {
                    ServerName.Value = ServerChoices.SelectedServer.ServerName;
                    Host.Value = ServerChoices.SelectedServer.ServerIP;
                    Port.Value = ServerChoices.SelectedServer.ServerPort;
                    Account.Value = string.Empty;
                    Password.Value = string.Empty;

                    ServerName.IsVisible = false;
                    Host.IsVisible = false;
                    Port.IsVisible = false;
                    Account.IsVisible = false;
                    Password.IsVisible = false;
                }
            }

            SynchServersConfigValue();
        }

        /// <summary>
        /// Rebuilds ServersConfig from the non-default servers only, since the default entry lives
        /// in DefaultServerConfig. Any server whose name differs from the selected one loses
        /// IsSelected before being written. Example: with A selected and carrying IsSelected true
        /// and B also flagged, B is cleared and the result is "A,…,True;B,…,False" once the
        /// trailing ';' is trimmed.
        /// </summary>
        private void SynchServersConfigValue()
        {
            ServersConfig.Value = string.Empty;
            var unDefaultServers = ServerChoices.Servers.Where(x => !x.IsDefault).ToList();
            foreach(var server in unDefaultServers)
            {
                if(server.ServerName != ServerChoices.SelectedServer.ServerName)
                {
                    if(server.IsSelected)
                    {
                        server.IsSelected = false;
                    }
                }
                string srvStr = string.Format("{0},{1},{2},{3},{4},{5},{6};", server.ServerName, server.ServerIP, 
                    server.ServerPort, server.ServerAccount, server.ServerPwd, server.IsDefault, server.IsSelected);
                ServersConfig.Value += srvStr;
            }

            ServersConfig.Value = ServersConfig.Value.TrimEnd(';');
        }

        /// <summary>
        /// Copies host, port, account and password into the manager's Rd*Test parameters. An empty
        /// account or password takes the license manager's DongleId, and falls back to a fixed
        /// literal if still empty. The result comes from setting RdEnableTest to true: an exception
        /// or a false read-back gives false. The finally block resets RdEnableTest to false on
        /// every path.
        /// </summary>
        protected override bool TestConnection()
        {
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var dongleManager = ServiceManager.Instance.GetService<ILicenseManager>();

            StringParameter hostParameter = systemSettingManager.Parameters.GetItem<StringParameter>("RdHostTest");
            StringParameter portParameter = systemSettingManager.Parameters.GetItem<StringParameter>("RdPortTest");
            StringParameter accountParameter = systemSettingManager.Parameters.GetItem<StringParameter>("RdAccountTest");
            StringParameter passwordParameter = systemSettingManager.Parameters.GetItem<StringParameter>("RdPasswordTest");

            BoolParameter enableParameter = systemSettingManager.Parameters.GetItem<BoolParameter>("RdEnableTest");

            hostParameter.Value = Host.Value;
            portParameter.Value = Port.Value;
            accountParameter.Value = Account.Value;
            passwordParameter.Value = Password.Value;

            if (string.IsNullOrEmpty(accountParameter.Value))
            {
                accountParameter.Value = dongleManager != null ? dongleManager.DongleId : string.Empty;
            }
            if (string.IsNullOrEmpty(passwordParameter.Value))
            {
                passwordParameter.Value = dongleManager != null ? dongleManager.DongleId : string.Empty;
            }

            if(string.IsNullOrEmpty(accountParameter.Value))
            {
                accountParameter.Value = "test";
            }
            if (string.IsNullOrEmpty(passwordParameter.Value))
            {
                passwordParameter.Value = "test";
            }

            Logger.ForceWriteLine("RdServer Connection Test. Account:{0},Password:{1}", accountParameter.Value, MaskedPassword);
            try
            {
                enableParameter.Value = true;
                if (enableParameter.Value == false)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                enableParameter.Value = false;
            }
            return true;
        }
    }
}
