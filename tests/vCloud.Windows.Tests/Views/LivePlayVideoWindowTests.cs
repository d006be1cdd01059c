using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The terminal's live window (Live/PlayVideoWindow over the LivePageViewModel a terminal of the Live page opens),
    /// on the cloud server stand-in: its first player is the opened terminal's, live (F1 exports its links) once the
    /// server gives that terminal's address; closing the page lets the player and the live manager go.
    /// </summary>
    public class LivePlayVideoWindowTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Live" }, Terminals = { "t1" } } },
            new[] { new Terminal { Id = "t1", Name = "Terminal 1", Online = true, SupportLive = true, LiveUrl = "rtmp://t1" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void OpenedTerminalsPlayerGoesLiveWithItsAddressesAndIsLetGoOnClose()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var terminals = doctor.WaitShown<ITerminalsPageViewModel, TerminalsPageViewModel>();
                TerminalViewModel terminal = null;
                Assert.True(doctor.Until(() => (terminal = terminals.Terminals.SingleOrDefault()) != null));
                doctor.Ui(() => terminal.PlayVideoCommand.Execute(null));
                var page = doctor.WaitShown<ITerminalVideoPageViewModel, LivePageViewModel>();
                var player = page.LiveArea.LivePlayers.Single();
                var live = AppManager.Instance.GetManager<ILiveUSManager>();

                Assert.Equal("t1", player.Terminal.Id);
                Assert.True(doctor.Until(() => player.IsLive));
                Assert.Equal(new[] { "rtmp://t1" }, live.GetUrlFromRequest(string.Empty, "t1"));

                doctor.Ui(() => page.CloseCommand.Execute(null));
                Assert.True(doctor.Until(() => !player.IsLive && string.IsNullOrEmpty(live.PlayingTerminalId)));
            }
        }
    }
}
