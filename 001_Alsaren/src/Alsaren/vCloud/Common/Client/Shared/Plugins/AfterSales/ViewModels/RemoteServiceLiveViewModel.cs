using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.AfterSales.ViewModels
{
    /// <summary>
    /// Page of a terminal's live picture in remote service; closing it lets the terminal's player go.
    /// </summary>
    public class RemoteServiceLiveViewModel : BasePageViewModel, IRemoteServiceLiveViewModel
    {
        public RemoteServiceLiveViewModel(TerminalInfo terminal)
        {
            TerminalPlayer = new TerminalPlayerViewModel(terminal);
        }

        public TerminalPlayerViewModel TerminalPlayer { get; }

        protected override void DoDispose()
        {
            TerminalPlayer.Dispose();
            base.DoDispose();
        }
    }
}
