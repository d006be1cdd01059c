using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Account.ViewModels
{
    /// <summary>
    /// Written from its caller (ServerSettingView): the server tab, holding the server setting and
    /// the fixed network setting.
    /// </summary>
    public class ServerSettingTabItemViewModel : TabItemViewModel
    {
        public ServerSettingTabItemViewModel(string description) : base(description)
        {
        }

        public ServerSettingPageViewModel ServerSetting { get; } = new ServerSettingPageViewModel();

        public FixNetworkPageViewModel FixNetwork { get; } = new FixNetworkPageViewModel();
    }

    /// <summary>
    /// The server setting page (IServerSettingPageViewModel): the address of the server the client
    /// connects to.
    /// </summary>
    public class ServerSettingPageViewModel : BasePageViewModel, IServerSettingPageViewModel
    {
        private string _serverAddress;

        public string ServerAddress
        {
            get => _serverAddress;
            set
            {
                if (_serverAddress == value) return;
                _serverAddress = value;
                OnPropertyChanged(() => ServerAddress);
            }
        }

        /// <summary>
        /// Shows the server the client is set to connect to.
        /// </summary>
        public void InitDefaultServer()
        {
            ServerAddress = AppManager.Instance.GetManager<ISystemManager>().ServerAddress;
        }
    }
}
