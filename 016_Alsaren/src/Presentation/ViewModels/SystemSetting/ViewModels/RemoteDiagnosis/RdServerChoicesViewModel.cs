/*
 * Keeps the list of remote diagnosis servers and the current selection, with a default server as
 * the fallback. AddServer either inserts a new name or merges into an entry with the same name,
 * ignoring case. RemoveServer moves the selection to the default when the selected entry goes.
 * Each assignment to SelectedServer keeps IsSelected flags in step and raises
 * SelectedServerChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.MessageService;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.RemoteDiagnosis
{
    public class RdServerChoicesViewModel : ChoicesViewModel
    {
        /// <summary>
        /// Created once in the constructor and never replaced; callers mutate it only through
        /// AddServer and RemoveServer.
        /// </summary>
        private readonly ObservableCollection<RdServerViewModel> _servers;
        private RdServerViewModel _selectedServer;
        public event EventHandler SelectedServerChanged;
        public ObservableCollection<RdServerViewModel> Servers
        {
            get { return _servers; }
        }
        public RdServerViewModel SelectedServer
        {
            // Until something is assigned, the first default server is returned. First throws
            // InvalidOperationException if no server is marked default.
            get { return  _selectedServer??Servers.First(x => x.IsDefault);}
            set
            {
                if (_selectedServer != value)
                {
                    // The previous choice is unflagged unless it is a default server, so a default
                    // entry can stay IsSelected alongside a new choice.
                    if (_selectedServer!=null && !_selectedServer.IsDefault)
                    {
                        _selectedServer.IsSelected = false;
                    }
                    _selectedServer = value;
                    if (_selectedServer != null )
                        _selectedServer.IsSelected = true;
                    RaisePropertyChanged(() => SelectedServer);
                }
                // Raised on every assignment, even when the value is unchanged, while the property
                // change fires only on a real change.
                OnSelectedServerChanged();
            }
        }

        public RdServerChoicesViewModel(string name)
            : base(name, false)
        {
            _servers=new ObservableCollection<RdServerViewModel>();
        }
        public void AddServer(RdServerViewModel server)
        {
            // Names are compared in lower case, so "Srv1" and "SRV1" count as the same server; a
            // null ServerName on either side throws.
            var existingServer = _servers.FirstOrDefault(x => x.ServerName.ToLower() == server.ServerName.ToLower());
            if (existingServer == null)
            {
                _servers.Add(server);
                if (server.IsSelected)
                {
                    SelectedServer = server;
                }
                return;
            }
            // A non-default server whose name matches the default is refused. The warning is
            // shown, and whether or not it is cancelled, the existing entry is left untouched.
            if (existingServer.IsDefault && !server.IsDefault)
            {
                var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                if (messageBoxService != null)
                {
                    var result = messageBoxService.ShowMessageBox(
                            "Warning",
                            "RdServerNameSameDefault",
                            MessageBoxButtonEnum.OK);
                    if (result == MessageBoxResultExtend.Cancel)
                        return;
                }
            }
            else
            {
                // Any other name match overwrites the stored entry field by field, including the
                // name's casing and the default flag. The stored object keeps its identity in the
                // list.
                existingServer.ServerName = server.ServerName;
                existingServer.ServerIP = server.ServerIP;
                existingServer.ServerPort = server.ServerPort;
                existingServer.ServerAccount = server.ServerAccount;
                existingServer.ServerPwd = server.ServerPwd;
                existingServer.IsDefault = server.IsDefault;
                existingServer.IsSelected = server.IsSelected;
                if (server.IsSelected)
                {
                    SelectedServer = existingServer;
                }
            }
        }

        public void RemoveServer(RdServerViewModel server)
        {
            // Unlike AddServer, this match is case-sensitive.
            var existingServer = _servers.FirstOrDefault(x => x.ServerName == server.ServerName);
            if (existingServer != null)
            {
                // The flag is read before removal. If the removed server was selected and no
                // default remains, SelectedServer keeps pointing at the removed object.
                bool result = existingServer.IsSelected;
                _servers.Remove(existingServer);
                if (result)
                {
                    var defaultServer = _servers.FirstOrDefault(x => x.IsDefault);
                    if (defaultServer != null)
                        SelectedServer = defaultServer;
                }
            }
        }

        private void OnSelectedServerChanged()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = SelectedServerChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
