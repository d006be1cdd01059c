/*
 * Runs the live-video flow against a cloud server seeded by the _server field, with the doctor as
 * a full client run driven through its UI helpers and the nurse as a bare client manager logged on
 * beside it. The first test goes in order: open the terminal, wait for it to go live, share it,
 * let the friend replay it, then close. Each step waits on the previous step's visible result. The
 * second test checks that the nurse alone is refused the terminal. xUnit creates a new instance of
 * this class for each test, so each test gets its own server, which Dispose releases.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.LiveUS.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Account = vCloud.Server.Account;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The terminal's live window (Live/PlayVideoWindow over the LivePageViewModel a terminal of the Live page opens),
    /// on the cloud server stand-in: its first player is the opened terminal's, live (F1 exports its links) once the
    /// server gives that terminal's address; its Share (the selected terminal's ShareVideoCommand) sends the live to the
    /// friend chosen, who then opens it and gets its address; closing the page lets the player and the live manager go.
    /// </summary>
    public class LivePlayVideoWindowTests : IDisposable
    {
        /// <summary>
        /// Only the doctor has the Live feature and terminal t1. The two accounts list each other
        /// as friends. t1's LiveUrl is the address that both the export check and the nurse's
        /// replay expect.
        /// </summary>
        private readonly CloudServerRun _server = new CloudServerRun(
            new[]
            {
                new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Live" }, Terminals = { "t1" }, Friends = { "acc-2" } },
                new Account { Id = "acc-2", Name = "nurse", Password = "pass", Friends = { "acc-1" } }
            },
            new[] { new Terminal { Id = "t1", Name = "Terminal 1", Online = true, SupportLive = true, LiveUrl = "rtmp://t1" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void OpenedTerminalsPlayerGoesLiveWithItsAddressesIsSharedToAFriendAndIsLetGoOnClose()
        {
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            using (var nurse = new ClientManager())
            {
                var terminals = doctor.WaitShown<ITerminalsPageViewModel, TerminalsPageViewModel>();
                TerminalViewModel terminal = null;
                // Until polls the condition, and the assignment inside it keeps the terminal once
                // the list holds exactly one.
                Assert.True(doctor.Until(() => (terminal = terminals.Terminals.SingleOrDefault()) != null));
                doctor.Ui(() => terminal.PlayVideoCommand.Execute(null));
                var page = doctor.WaitShown<ITerminalVideoPageViewModel, LivePageViewModel>();
                var player = page.LiveArea.LivePlayers.Single();
                var live = AppManager.Instance.GetManager<ILiveUSManager>();

                Assert.Equal("t1", player.Terminal.Id);
                Assert.True(doctor.Until(() => player.IsLive));
                Assert.Equal(new[] { "rtmp://t1" }, live.GetUrlFromRequest(string.Empty, "t1"));

                Assert.Equal(LoginStatus.Success, nurse.Login("nurse", "pass", LoginSource.PersonalComputer));
                // One queue gathers chat contents and opened live addresses in order of arrival.
                // The first item taken is the share message, and the second is the address from
                // the replay. Both handlers are attached before the share so neither item is
                // missed.
                var arrived = new BlockingCollection<string>();
                nurse.MessageCenter.ChatMessagesArrived += (s, e) => { foreach (var m in e) arrived.Add(m.Content); };
                nurse.Live.VideoOpend += (s, e) => { foreach (var u in e) arrived.Add(u.LiveUrl); };
                // Waiting for contact addresses keeps the share page from opening with an empty
                // list, where Addresses.Single() would throw.
                Assert.True(doctor.Until(() => AppManager.Instance.GetManager<IContactsManager>().ContactsAddresses.Any()));
                doctor.Ui(() => page.SelectedTerminal.ShareVideoCommand.Execute(null));
                var share = doctor.WaitShown<IShareTerminalsPageViewModel, ShareTerminalsPageViewModel>();
                doctor.Ui(() =>
                {
                    ((UserAddressViewModel)share.Addresses.Single()).Checked = true;
                    share.SendShareCommand.Execute(null);
                });
                // TryTake waits at most 10000 ms and returns false if nothing has arrived by then.
                Assert.True(arrived.TryTake(out var message, 10000));
                Assert.True(LiveMessageParameter.TryParseContent(message, out var shared));
                // The first ':'-separated part of the parsed content is passed where the second
                // test passes "t1".
                Assert.True(nurse.Live.PlayLiveVideoAsync(shared.Split(':')[0], LoginSource.PersonalComputer).Result);
                Assert.True(arrived.TryTake(out var url, 10000));
                Assert.Equal("rtmp://t1", url);

                doctor.Ui(() => page.CloseCommand.Execute(null));
                // Closing completes later, so this polls until the player is off and the live
                // manager has no playing terminal.
                Assert.True(doctor.Until(() => !player.IsLive && string.IsNullOrEmpty(live.PlayingTerminalId)));
            }
        }

        [Fact]
        public void OpeningATerminalNotAssignedNorSharedIsRefused()
        {
            using (new CloudClientRun(_server, "doctor", "secret"))
            using (var nurse = new ClientManager())
            {
                Assert.Equal(LoginStatus.Success, nurse.Login("nurse", "pass", LoginSource.PersonalComputer));

                // The nurse is a friend, but t1 is neither hers nor shared with her in this test,
                // so the call yields false.
                Assert.False(nurse.Live.PlayLiveVideoAsync("t1", LoginSource.PersonalComputer).Result);
            }
        }
    }
}
