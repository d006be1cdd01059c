/*
 * One remote diagnosis server entry: name, IP, port, account and password, all kept as strings,
 * plus default and selected flags. Every setter raises a property change only when the value
 * actually differs. RdServerChoicesViewModel identifies entries by ServerName, uses IsDefault for
 * its fallback and overwrite rules, and drives IsSelected.
 */
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.SystemSettingModule.ViewModels;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.RemoteDiagnosis
{
    public class RdServerViewModel : ItemViewModelBase
    {
        private string _serverName;
        private string _serverIP;
        private string _serverPort;
        private string _serverAccount;
        private string _serverPwd;

        private bool _isDefault;
        private bool _isSelected;

        /// <summary>
        /// Serves as the entry's identity in RdServerChoicesViewModel. Adding matches it ignoring
        /// case; removing matches it exactly.
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
            set
            {
                if (_serverName != value)
                {
                    _serverName = value;
                    RaisePropertyChanged(() => ServerName);
                }
            }
        }

        /// <summary>
        /// Stored as given; no address format is checked in this class.
        /// </summary>
        public string ServerIP
        {
            get { return _serverIP; }
            set
            {
                if (_serverIP != value)
                {
                    _serverIP = value;
                    RaisePropertyChanged(() => ServerIP);
                }
            }
        }

        /// <summary>
        /// Kept as text, so no numeric range check happens here.
        /// </summary>
        public string ServerPort
        {
            get { return _serverPort; }
            set
            {
                if (_serverPort != value)
                {
                    _serverPort = value;
                    RaisePropertyChanged(() => ServerPort);
                }
            }
        }

        public string ServerAccount
        {
            get { return _serverAccount; }
            set
            {
                if (_serverAccount != value)
                {
                    _serverAccount = value;
                    RaisePropertyChanged(() => ServerAccount);
                }
            }
        }

        public string ServerPwd
        {
            get { return _serverPwd; }
            set
            {
                if (_serverPwd != value)
                {
                    _serverPwd = value;
                    RaisePropertyChanged(() => ServerPwd);
                }
            }
        }

        /// <summary>
        /// RdServerChoicesViewModel falls back to the first entry with this set and refuses
        /// non-default entries named like it.
        /// </summary>
        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    RaisePropertyChanged(() => IsDefault);
                }
            }
        }

        /// <summary>
        /// For a new entry, AddServer makes it the current selection when this is true on arrival.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public RdServerViewModel(string name)
            : base(name)
        {

        }

        public override string ToString()
        {
            return string.Format(
                "Name:{0},IP:{1},Port:{2},Account:{3},Pwd:{4},IsDefault:{5},IsSelected:{6};", ServerName,
                ServerIP, ServerPort, ServerAccount, ServerPwd, IsDefault, IsSelected);
        }
    }
}
