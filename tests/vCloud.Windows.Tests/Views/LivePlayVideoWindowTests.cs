using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The terminal's live window (Live/PlayVideoWindow over the LivePageViewModel a terminal opens): its first
    /// player is the opened terminal's, live (F1 exports its links) once the manager raises that terminal's
    /// addresses; closing the page lets the manager go.
    /// </summary>
    public class LivePlayVideoWindowTests : IDisposable
    {
        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void OpenedTerminalsPlayerGoesLiveWithItsAddressesAndIsLetGoOnClose()
        {
            EventHandler<IEnumerable<UrlNotification>> liveUrlActived = null;
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Answer("LivePlayManager", new LivePlayerManager()).Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Object);
            AppManager.Instance.RegisterManager<IScreenStatusManager>(new InterfaceDouble<IScreenStatusManager>().Object);
            AppManager.Instance.RegisterManager<ILiveUSManager>(new InterfaceDouble<ILiveUSManager>()
                .Answer("add_LiveUrlActived", args => { liveUrlActived += (EventHandler<IEnumerable<UrlNotification>>)args[0]; return null; })
                .Answer("remove_LiveUrlActived", args => { liveUrlActived -= (EventHandler<IEnumerable<UrlNotification>>)args[0]; return null; })
                .Answer("CloseTerminalVideoAsync", Task.CompletedTask).Object);

            var page = new LivePageViewModel("t1", "Terminal 1");
            var player = page.LiveArea.LivePlayers.Single();
            Assert.Equal("t1", player.Terminal.Id);

            liveUrlActived(this, new[] { new UrlNotification { Id = "t2", LiveUrl = "rtmp://t2", Description = ChannelDescription.CameraChannel } });
            Assert.False(player.IsLive);
            liveUrlActived(this, new[] { new UrlNotification { Id = "t1", LiveUrl = "rtmp://t1", Description = ChannelDescription.CameraChannel } });
            Assert.True(player.IsLive);

            page.Dispose();
            Assert.Null(liveUrlActived);
            Assert.False(player.IsLive);
        }
    }
}
