using System;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The live terminals window (LiveTerminalsWindow) a chat's Live button opens, on the cloud server stand-in: open,
    /// it lists the account's terminals, online ones first; once closed, the live manager's changes no longer reach it,
    /// and opened again it lists them anew.
    /// </summary>
    public class LiveTerminalsListTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Terminals = { "off", "on" } } },
            new[] { Terminal("off", false, 3), Terminal("on", true, 1), Terminal("new", true, 2) });
        private readonly CloudClientRun _doctor;

        public LiveTerminalsListTests()
        {
            _doctor = new CloudClientRun(_server, "doctor", "secret");
        }

        public void Dispose()
        {
            _doctor.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void TheOpenWindowListsOnlineTerminalsFirstAndStopsFollowingWhenClosed()
        {
            // The account's terminals reach the live manager once the main page has loaded the account's details.
            var live = AppManager.Instance.GetManager<ILiveUSManager>();
            Assert.True(_doctor.Until(() => live.Terminals?.Count == 2));
            _doctor.Ui(() => new ChatMoreFeatureViewModel("chat-1").LiveCommand.Execute(null));
            var page = _doctor.WaitShown<IChooseTerminalPageViewModel, ChooseTerminalPageViewModel>();

            // The window is loaded (LiveTerminalsWindow.OnLoaded).
            _doctor.Ui(page.InitTerminals);
            Assert.Equal(new[] { "on", "off" }, Ids(page));

            // Closed (OnClosed); then the account is given a third terminal, and the live manager takes it in.
            _doctor.Ui(page.UnInitTerminals);
            _server.Server.Data.Accounts.Single().Terminals.Add("new");
            Assert.True(live.RefreshTerminalsAsync(string.Empty).Result);
            Assert.Equal(new[] { "on", "off" }, Ids(page));

            // Opened again.
            _doctor.Ui(page.InitTerminals);
            Assert.Equal(new[] { "new", "on", "off" }, Ids(page));
        }

        private string[] Ids(ChooseTerminalPageViewModel page)
        {
            string[] ids = null;
            _doctor.Ui(() => ids = page.Terminals.Select(t => t.Id).ToArray());
            return ids;
        }

        private static Terminal Terminal(string id, bool online, int day)
        {
            return new Terminal { Id = id, Name = id, Online = online, SupportLive = true, CreateTime = new DateTime(2024, 1, day) };
        }
    }
}
